// Stand-in for the AWS SDK for Unity's setup (Amazon: RegionEndpoint, UnityInitializer, AWSConfigs; AWS stand-in):
// nothing goes to the network; the services answer from the table store folder AWS_TABLE_STORE (default ./tablestore).
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Amazon
{
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }
    }

    /// <summary>Callbacks are answered at once on the caller's thread, so there is no main-thread dispatcher to attach.</summary>
    public static class UnityInitializer
    {
        public static void AttachToGameObject(GameObject gameObject)
        {
        }
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption
        {
            UnityWebRequest = 1
        }

        public static HttpClientOption HttpClient { get; set; }
    }

    /// <summary>The store folder (read at each use) and safe file names inside it.</summary>
    static class TableStore
    {
        public static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("AWS_TABLE_STORE");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "tablestore" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Letters, digits, '-' and '_' stay; every other byte becomes %XX, so distinct names stay distinct.</summary>
        public static string FileName(string name)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                char c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || c == '-' || c == '_'))
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
