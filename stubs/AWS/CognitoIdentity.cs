// Stand-in for the AWS SDK for Unity's Cognito credentials (Amazon.CognitoIdentity; AWS stand-in): each login
// (provider and token) of a pool gets one lasting identity id, kept in identities.json in the table store folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

    public class AmazonCognitoIdentityResult<T>
    {
        public T Response { get; internal set; }
        public Exception Exception { get; internal set; }
    }

    public class CognitoAWSCredentials : AWSCredentials
    {
        readonly string poolId;
        readonly RegionEndpoint region;
        readonly SortedDictionary<string, string> logins = new SortedDictionary<string, string>();
        string identityId;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            poolId = identityPoolId;
            this.region = region;
        }

        public void AddLogin(string providerName, string token)
        {
            logins[providerName] = token;
            identityId = null;
        }

        /// <summary>Forgets the identity id and the logins.</summary>
        public void Clear()
        {
            identityId = null;
            logins.Clear();
        }

        /// <summary>Drops the temporary AWS credentials; the stand-in holds none, and the identity id stays.</summary>
        public void ClearCredentials()
        {
        }

        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback)
        {
            var result = new AmazonCognitoIdentityResult<string>();
            try
            {
                result.Response = identityId = identityId ?? LookUp();
            }
            catch (Exception e)
            {
                result.Exception = e;
            }
            callback(result);
        }

        string LookUp()
        {
            if (logins.Count == 0)
                throw new InvalidOperationException("NotAuthorizedException: Unauthenticated access is not supported for this identity pool.");
            string file = Path.Combine(TableStore.Folder, "identities.json");
            var ids = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
            string key = poolId;
            foreach (KeyValuePair<string, string> login in logins)
                key += " " + login.Key + "=" + login.Value;
            string id;
            if (!ids.TryGetValue(key, out id))
            {
                ids[key] = id = region.SystemName + ":" + Guid.NewGuid();
                File.WriteAllText(file, JsonSerializer.Serialize(ids, new JsonSerializerOptions { WriteIndented = true }));
            }
            return id;
        }
    }
}
