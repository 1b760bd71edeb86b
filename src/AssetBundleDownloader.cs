/*
 * Offers one download interface over two Unity mechanisms. URLs starting with "jar" use the cached
 * WWW loader, which starts on construction; all others use a UnityWebRequest that begins only when
 * Send is called. Each property reads from whichever backend exists. After Dispose releases and
 * clears both, the properties fall back to not done, a null bundle and error, an empty url and
 * zero progress.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


public class AssetBundleDownloader
{
    WWW www = null;
    UnityWebRequest webRequest = null;

    public AssetBundleDownloader(string url, Hash128 version, uint crc)
    {
        if (url.StartsWith("jar"))
        {
            www = WWW.LoadFromCacheOrDownload(url, version, crc);
        }
        else
        {
            webRequest = UnityWebRequest.GetAssetBundle(url, version, crc);
        }
    }

    bool disposed = false;
    public void Dispose() {

        if (www != null) {
            www.Dispose();
            www = null;
        }
        if (webRequest != null) {
            webRequest.Dispose();
            webRequest = null;
        }
    }

    public void Send()
    {
        // On the WWW path this does nothing, because that download is already running.
        if (webRequest != null)
        {
            webRequest.Send();
        }
    }

    public bool isDone
    {
        get
        {
            if (www != null)
            {
                return www.isDone;
            }
            else if (webRequest != null)
            {
                return webRequest.isDone;
            }
            return false;
        }
    }

    public AssetBundle assetBundle
    {
        get
        {
            if (www != null)
            {
                return www.assetBundle;
            }
            else if (webRequest != null)
            {
                // GetAssetBundle attaches a DownloadHandlerAssetBundle, so this cast holds for
                // every request this constructor builds.
                return ((DownloadHandlerAssetBundle)webRequest.downloadHandler).assetBundle;
            }
            return null;
        }
    }

    public string error
    {
        get
        {
            if (www != null)
            {
                return www.error;
            }
            else if (webRequest != null)
            {
                return webRequest.error;
            }
            return null;
        }
    }

    public string url
    {
        get
        {
            if (www != null)
            {
                return www.url;
            }
            else if (webRequest != null)
            {
                return webRequest.url;
            }
            return string.Empty;
        }
    }

    public float downloadProgress
    {
        get
        {
            if (www != null)
            {
                return www.progress;
            }
            else if (webRequest != null)
            {
                return webRequest.downloadProgress;
            }
            return 0.0f;
        }
    }
}
