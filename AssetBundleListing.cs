using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AssetBundleListing : ScriptableObject
{
	public List<AssetBundleEntry> assets;
	public bool gatherDependencies = true;
	public bool compressed = true;

	/// <summary>
	/// This method is used to get a list of objects from this AssetBundleListing for use with BuildPipeline.BuildAssetBundle()
	/// </summary>
	/// <param name="platform">
	/// The platform string to match PlatformAssetPair.platform values, typically this is BundleInfo.CurrentComponentString
	/// </param>
	public List<Object> GetListingForPlatform(string platform)
    {
		// Output keeps one slot per entry, in order; an entry with neither its platform asset nor
		// a "Default" asset yields null.
		return assets.ConvertAll(delegate(AssetBundleEntry x) { 
			var ret = x.GetAssetForPlatform(platform);
			if (!ret)
			{
				// A platform-specific asset always wins over the "Default" one.
				ret = x.GetAssetForPlatform("Default");
			}
			return ret;
		}).ToList();
    }
}

[System.Serializable]
public class AssetBundleEntry
{
	public string name = string.Empty;
	public List<PlatformAssetPair> platformToAsset = new List<PlatformAssetPair>();
	
	public void Add(Object obj, string platform) 
	{
		// The first object added names the entry; later adds keep that name.
		if (name == string.Empty)
		{
			name = obj.name;
		}
		// At most one pair per platform: adding again for a platform replaces its asset.
		var pair = platformToAsset.FirstOrDefault(x => (x.platform ==platform));
		if (pair == null)
		{
			pair = new PlatformAssetPair();
			platformToAsset.Add(pair);
		}
		pair.platform = platform;
		pair.asset = obj;
	}
	
	public Object GetAssetForPlatform(string platform)
    {
        // A null list is recreated so the lookup returns null instead of throwing.
        if (platformToAsset == null)
        {
            platformToAsset = new List<PlatformAssetPair>();
        }
		var pair = platformToAsset.FirstOrDefault(x => (x.platform == platform));
		return pair != null ? pair.asset : null;
	}
}

[System.Serializable]
public class PlatformAssetPair
{
	public string platform;
	public Object asset;
}
