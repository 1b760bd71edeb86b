// Stand-in for the AWS SDK for Unity's DynamoDB client (Amazon.DynamoDBv2; AWS stand-in) over a working table store:
// one folder per table under AWS_TABLE_STORE (default ./tablestore), one JSON file per item named after its hash key
// (the attribute AWS_TABLE_HASH_KEY, default CID); put, get and delete by key, query by a key condition "A = :v" on
// the table key or through an index. Callbacks are answered at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;

namespace Amazon.DynamoDBv2
{
    public interface IAmazonDynamoDB
    {
        void GetItemAsync(GetItemRequest request, AmazonServiceCallback<GetItemRequest, GetItemResponse> callback);
        void PutItemAsync(PutItemRequest request, AmazonServiceCallback<PutItemRequest, PutItemResponse> callback);
        void DeleteItemAsync(DeleteItemRequest request, AmazonServiceCallback<DeleteItemRequest, DeleteItemResponse> callback);
        void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback);
    }

    public class AmazonDynamoDBClient : IAmazonDynamoDB
    {
        /// <summary>
        /// Credentials and region are ignored here; the real client uses them to sign each request
        /// and send it to that region's endpoint.
        /// </summary>
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void GetItemAsync(GetItemRequest request, AmazonServiceCallback<GetItemRequest, GetItemResponse> callback)
        {
            Answer(callback, () =>
            {
                string file = ItemFile(request.TableName, request.Key);
                return new GetItemResponse
                {
                    Item = File.Exists(file) ? Read(file) : new Dictionary<string, AttributeValue>()
                };
            });
        }

        public void PutItemAsync(PutItemRequest request, AmazonServiceCallback<PutItemRequest, PutItemResponse> callback)
        {
            Answer(callback, () =>
            {
                string hashKey = HashKey;
                AttributeValue key;
                if (request.Item == null || !request.Item.TryGetValue(hashKey, out key))
                    throw new ArgumentException("ValidationException: One or more parameter values were invalid: Missing the key " + hashKey + " in the item");
                string file = ItemFile(request.TableName, new Dictionary<string, AttributeValue> { { hashKey, key } });
                var item = new Dictionary<string, Dictionary<string, object>>();
                foreach (KeyValuePair<string, AttributeValue> kv in request.Item)
                    item[kv.Key] = ToJson(kv.Value);
                File.WriteAllText(file, JsonSerializer.Serialize(item, new JsonSerializerOptions { WriteIndented = true }));
                return new PutItemResponse();
            });
        }

        public void DeleteItemAsync(DeleteItemRequest request, AmazonServiceCallback<DeleteItemRequest, DeleteItemResponse> callback)
        {
            Answer(callback, () =>
            {
                File.Delete(ItemFile(request.TableName, request.Key));
                return new DeleteItemResponse();
            });
        }

        public void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback)
        {
            Answer(callback, () =>
            {
                // Only one equality on one attribute is understood here; the real service also
                // takes a sort-key condition such as BETWEEN or begins_with, which this stub
                // rejects as invalid.
                Match m = Regex.Match(request.KeyConditionExpression ?? "", @"^\s*(\w+)\s*=\s*(:\w+)\s*$");
                AttributeValue wanted = null;
                if (!m.Success || request.ExpressionAttributeValues == null
                    || !request.ExpressionAttributeValues.TryGetValue(m.Groups[2].Value, out wanted))
                    throw new ArgumentException("ValidationException: Invalid KeyConditionExpression: " + request.KeyConditionExpression);
                string name = m.Groups[1].Value;
                // With an index named, this stub accepts any attribute and reads and compares
                // every item in the table folder; the real service takes only that index's own key
                // and rejects an index the table lacks.
                if (request.IndexName == null && name != HashKey)
                    throw new ArgumentException("ValidationException: Query condition missed key schema element: " + HashKey);
                var items = new List<Dictionary<string, AttributeValue>>();
                string[] files = Directory.GetFiles(TableFolder(request.TableName), "*.json");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Dictionary<string, AttributeValue> item = Read(file);
                    AttributeValue value;
                    if (item.TryGetValue(name, out value) && KeyString(value) == KeyString(wanted))
                        items.Add(item);
                }
                return new QueryResponse { Items = items };
            });
        }

        /// <summary>
        /// Errors come back in the result instead of being thrown; the real Unity SDK calls back
        /// after the call has returned, not inside it.
        /// </summary>
        static void Answer<TRequest, TResponse>(AmazonServiceCallback<TRequest, TResponse> callback, Func<TResponse> work)
        {
            var result = new AmazonServiceResult<TRequest, TResponse>();
            try
            {
                result.Response = work();
            }
            catch (Exception e)
            {
                result.Exception = e;
            }
            if (callback != null)
                callback(result);
        }

        static string HashKey
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("AWS_TABLE_HASH_KEY");
                return string.IsNullOrEmpty(name) ? "CID" : name;
            }
        }

        static string TableFolder(string table)
        {
            if (string.IsNullOrEmpty(table))
                throw new ArgumentException("ValidationException: TableName must not be empty");
            string folder = Path.Combine(TableStore.Folder, TableStore.FileName(table));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static string ItemFile(string table, Dictionary<string, AttributeValue> key)
        {
            AttributeValue value;
            string keyString = null;
            // Only a table keyed by a hash key alone fits here: a Key that also holds a sort key
            // is refused, where the real service needs both for such a table.
            if (key != null && key.Count == 1 && key.TryGetValue(HashKey, out value))
                keyString = value.S ?? value.N;
            if (string.IsNullOrEmpty(keyString))
                throw new ArgumentException("ValidationException: The provided key element does not match the schema");
            return Path.Combine(TableFolder(table), TableStore.FileName(keyString) + ".json");
        }

        /// <summary>A key or compared value as text: S or N ("S:" and "N:" kept apart).</summary>
        static string KeyString(AttributeValue value)
        {
            if (value.S != null)
                return "S:" + value.S;
            return value.N != null ? "N:" + value.N : null;
        }

        /// <summary>An attribute as DynamoDB writes it in JSON: {"S": ...}, {"N": ...}, {"SS": [...]}, {"NS": [...]}, {"B": base64}.</summary>
        static Dictionary<string, object> ToJson(AttributeValue value)
        {
            var json = new Dictionary<string, object>();
            if (value.S != null)
                json["S"] = value.S;
            else if (value.N != null)
                json["N"] = value.N;
            else if (value.SS != null)
                json["SS"] = value.SS;
            else if (value.NS != null)
                json["NS"] = value.NS;
            else if (value.B != null)
                json["B"] = Convert.ToBase64String(value.B.ToArray());
            else
                throw new ArgumentException("ValidationException: Supplied AttributeValue is empty, must contain exactly one of the supported datatypes");
            return json;
        }

        static Dictionary<string, AttributeValue> Read(string file)
        {
            var item = new Dictionary<string, AttributeValue>();
            var json = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(file));
            foreach (KeyValuePair<string, Dictionary<string, JsonElement>> kv in json)
            {
                var value = new AttributeValue();
                foreach (KeyValuePair<string, JsonElement> typed in kv.Value)
                {
                    if (typed.Key == "S")
                        value.S = typed.Value.GetString();
                    else if (typed.Key == "N")
                        value.N = typed.Value.GetString();
                    else if (typed.Key == "SS")
                        value.SS = typed.Value.Deserialize<List<string>>();
                    else if (typed.Key == "NS")
                        value.NS = typed.Value.Deserialize<List<string>>();
                    else if (typed.Key == "B")
                        value.B = new MemoryStream(typed.Value.GetBytesFromBase64());
                }
                item[kv.Key] = value;
            }
            return item;
        }
    }
}
