// Stand-in for the AssetBundles manager (the game's copy of Unity's AssetBundleManager): the art is not here, so each asset loads at once as a blank placeholder named after it, and every bundle reports loaded.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        static readonly Dictionary<string, LoadedAssetBundle> loaded = new Dictionary<string, LoadedAssetBundle>();
        static AssetBundleManifest manifest;
        static string baseDownloadingURL = "";

        public static string BaseDownloadingURL
        {
            get { return baseDownloadingURL; }
        }

        /// <summary>Null until Initialize has loaded the manifest.</summary>
        public static AssetBundleManifest AssetBundleManifestObject
        {
            get { return manifest; }
        }

        /// <summary>Bundles read from the player's StreamingAssets folder (under the working folder here).</summary>
        public static void SetSourceAssetBundleDirectory(string relativePath)
        {
            baseDownloadingURL = "file://" + Path.GetFullPath("StreamingAssets") + relativePath;
        }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            baseDownloadingURL = absolutePath.EndsWith("/") ? absolutePath : absolutePath + "/";
        }

        /// <summary>Loads the manifest; the returned operation is already done.</summary>
        public static AssetBundleLoadAssetOperation Initialize()
        {
            manifest = (AssetBundleManifest)Placeholder(typeof(AssetBundleManifest), "AssetBundleManifest");
            return new AssetBundleLoadAssetOperation(manifest);
        }

        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            if (!loaded.ContainsKey(assetBundleName))
                loaded[assetBundleName] = new LoadedAssetBundle();
        }

        /// <summary>Every load finishes at once, so nothing is ever pending.</summary>
        public static float GetProgress()
        {
            return 1f;
        }

        /// <summary>The bundle once LoadAssetBundle (or a load from it) was asked for, else null; there is never an error.</summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            LoadedAssetBundle bundle;
            return loaded.TryGetValue(assetBundleName, out bundle) ? bundle : null;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            LoadAssetBundle(assetBundleName, false);
            return new AssetBundleLoadAssetOperation(Placeholder(type, assetName));
        }

        static Object Placeholder(Type type, string name)
        {
            Object asset = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
