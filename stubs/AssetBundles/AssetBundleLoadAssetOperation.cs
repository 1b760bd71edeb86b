// Stand-in for the AssetBundles manager's load operation: yieldable, already done, holding the placeholder asset.
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        readonly Object asset;

        internal AssetBundleLoadAssetOperation(Object asset)
        {
            this.asset = asset;
        }

        public T GetAsset<T>() where T : Object
        {
            return asset as T;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
    }
}
