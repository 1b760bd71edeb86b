// Stand-in for UnityEngine.WWW, Caching, AssetBundle, AssetBundleManifest and Hash128 (network stand-in): there is
// no network here, so a request is done at once with an error, nothing is cached and no bundle loads. A local
// (file://) url is read from its file.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal const string NoNetwork = "Cannot connect to destination host (no network here)";

        readonly string requestUrl;
        readonly byte[] data;
        readonly string fault;

        public WWW(string url)
        {
            requestUrl = url;
            if (!url.StartsWith("file://"))
                fault = NoNetwork;
            else
                try
                {
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                catch (IOException e)
                {
                    fault = e.Message;
                }
            if (fault != null)
                Debug.Log("WWW " + url + ": " + fault);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
        {
            return new WWW(url);
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string url
        {
            get { return requestUrl; }
        }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        public string error
        {
            get { return fault; }
        }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        // The image loaded, or as in Unity for data that is not an image: a small blank texture.
        public Texture2D texture
        {
            get
            {
                Texture2D image = new Texture2D(8, 8);
                image.LoadImage(bytes);
                return image;
            }
        }

        public void Dispose()
        {
        }
    }

    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return false;
        }
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            Debug.LogError("AssetBundle.LoadFromMemory: no asset bundle can be read here.");
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            Destroy(this);
        }
    }

    public class AssetBundleManifest : Object
    {
        // The manifest knows no bundle: every hash is the empty one.
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return new Hash128();
        }
    }

    [Serializable]
    public struct Hash128
    {
    }
}
