// Stand-in for UnityEngine.WWW, Caching, AssetBundle, AssetBundleManifest and Hash128 (network stand-in): there is
// no network here, so a request is done at once with an error, nothing is cached and no bundle loads.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal const string NoNetwork = "Cannot connect to destination host (no network here)";

        readonly string requestUrl;

        public WWW(string url)
        {
            requestUrl = url;
            Debug.Log("WWW " + url + ": " + NoNetwork);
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
            get { return NoNetwork; }
        }

        public byte[] bytes
        {
            get { return new byte[0]; }
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        // As in Unity for data that is not an image: a small blank texture.
        public Texture2D texture
        {
            get { return new Texture2D(8, 8); }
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
