// Stand-in for the AWS SDK for Unity's DynamoDB models (Amazon.DynamoDBv2.Model; AWS stand-in): attribute values,
// and the GetItem, PutItem, DeleteItem and Query requests and responses.
using System.Collections.Generic;
using System.IO;

namespace Amazon.DynamoDBv2.Model
{
    public class AttributeValue
    {
        public string S { get; set; }
        public string N { get; set; }
        public List<string> SS { get; set; }
        public List<string> NS { get; set; }
        public MemoryStream B { get; set; }
    }

    public class GetItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Key { get; set; }
        public bool ConsistentRead { get; set; }
    }

    public class GetItemResponse
    {
        /// <summary>Empty, not null, when there is no such item.</summary>
        public Dictionary<string, AttributeValue> Item { get; set; }
    }

    public class PutItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Item { get; set; }
    }

    public class PutItemResponse
    {
    }

    public class DeleteItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Key { get; set; }
    }

    public class DeleteItemResponse
    {
    }

    public class QueryRequest
    {
        public string TableName { get; set; }
        public string IndexName { get; set; }
        public string KeyConditionExpression { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
        public bool ConsistentRead { get; set; }
    }

    public class QueryResponse
    {
        public List<Dictionary<string, AttributeValue>> Items { get; set; }
    }
}
