using System.Collections.Generic;
using UnityEngine;

/// Component that contains all NGUI atlases that should be load on first loading screen
public class LoadAtlases : MonoBehaviour
{
	public List<UIAtlas> referenceAtlases;
	public bool discover = true;	// If true, HD or SD is determined automatically.
	public bool loadHD = true;		// Enable if want give a HD resources : Atlas - DynamicLocalization - FoldersPath.txts
	
	private void Awake()
	{
		BindReferenceAtlases();
	}

	/// Bind simple atlas (reference) to new prepare atlas (SD, HD)
	public void BindReferenceAtlases()
	{			
		// With discover on, the inspector value of loadHD is overwritten.
		if(discover){
			loadHD = IsHd();		//Determines if we are HD or SD.
		}

		string atlasType = getAtlasTypeString(loadHD);
		
		foreach (UIAtlas referenceAtlas in referenceAtlases)
		{
			// Tries the preferred quality, then the other. If both fail, two errors are logged and
			// replacement keeps its earlier value.
			bool success = bindAtlas(referenceAtlas, atlasType);
			
			//if we couldn't bind
			if (!success){
				// logic is to attempt to load-- if failed, load opposite
				bindAtlas(referenceAtlas, getAtlasTypeString(!loadHD));	//load opposite
			}
		}
	}
	
	/// Clear all binds
	public void ClearReferenceAtlases()
	{
		foreach (UIAtlas referenceAtlas in referenceAtlases)
		{
			referenceAtlas.replacement = null;
		}
	}
	
	//Simple helper method.
	private string getAtlasTypeString(bool isHd){		
		return isHd ? "HD" : "SD";
	}
	
	/// Try to bind an atlas given type.
	private bool bindAtlas(UIAtlas referenceAtlas, string atlasType)
	{
		//Build the path.
		string atlasToLoadPath = buildAtlasToLoadPath(referenceAtlas, atlasType);
		
		// Load the prefab that should contains reference atlas component
		GameObject obj = Resources.Load<GameObject>(atlasToLoadPath);
		if (obj != null)
		{
			referenceAtlas.replacement = obj.GetComponent<UIAtlas>();
		}
		else
		{
			Debug.LogError(string.Format("Can't find atlas: {0} ", atlasToLoadPath));
			return false;
		}
		return true;
	}
	
	private string buildAtlasToLoadPath(UIAtlas refereenceAtlas, string atlasType){
		string[] names = refereenceAtlas.name.Split('_');
		// The name must contain '_'. "CartoonIcons_Atlas" with HD gives
		// "Atlases/CartoonIcons-HD_Atlas". Text after a second underscore is dropped, and a name
		// without one throws.
		return string.Format("Atlases/{0}-{1}_{2}", names[0], atlasType, names[1]);	// CartoonIcons-HD_Atlas
	}

	/// Determines if currently loading an HD atlas.
	private bool IsHd() {
		return true;
	}
}
