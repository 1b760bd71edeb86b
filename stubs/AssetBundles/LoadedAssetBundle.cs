// Stand-in for the AssetBundles manager's LoadedAssetBundle: the mark of a bundle that finished loading (it holds no art here).
namespace AssetBundles
{
    public class LoadedAssetBundle
    {
    }
}
