// Stand-in for UnityEngine.Networking.UnityWebRequest and its download handlers (network stand-in): there is no
// network here, so a sent request is done at once with an error and downloads nothing.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string requestUrl;
        readonly DownloadHandler handler;
        bool done;

        UnityWebRequest(string url, DownloadHandler handler)
        {
            requestUrl = url;
            this.handler = handler;
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAssetBundle());
        }

        public string url
        {
            get { return requestUrl; }
        }

        public DownloadHandler downloadHandler
        {
            get { return handler; }
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            // Once sent, every request reports the same error and is never null, whereas Unity
            // gives null for a request that succeeded.
            get { return done ? WWW.NoNetwork : null; }
        }

        public float downloadProgress
        {
            get { return done ? 1f : 0f; }
        }

        public AsyncOperation Send()
        {
            Debug.Log("UnityWebRequest " + requestUrl + ": " + WWW.NoNetwork);
            done = true;
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public void Dispose()
        {
        }
    }

    public class DownloadHandler
    {
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle
        {
            // Always null here; in Unity this is the bundle the request downloaded.
            get { return null; }
        }
    }
}
