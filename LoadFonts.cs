using System.Collections.Generic;
using UnityEngine;

/// Component that contains all NGUI fonts that should be load on first loading screen
public class LoadFonts : MonoBehaviour
{
	public List<UIFont> referenceFonts;
	public bool discover = true;	// If true, HD or SD is determined automatically.
	public bool loadHD = true;		// Enable if want give a HD resources : Atlas - DynamicLocalization - FoldersPath.txts
	
	private void Awake()
	{
		BindReferenceFonts();
	}

	/// Bind simple font (reference) to new prepare font (SD, HD)
	public void BindReferenceFonts()
	{			
		// With discover on, the inspector value of loadHD is overwritten.
		if(discover){
			loadHD = IsHd();		//Determines if we are HD or SD.
		}

		string atlasType = getFontTypeString(loadHD);
		
		foreach (UIFont referenceFont in referenceFonts)
		{
			// Tries the preferred quality, then the other. If both fail, two errors are logged and
			// replacement keeps its earlier value.
			bool success = bindFonts(referenceFont, atlasType);
			
			//if we couldn't bind
			if (!success){
				// logic is to attempt to load-- if failed, load opposite
				bindFonts(referenceFont, getFontTypeString(!loadHD));	//load opposite
			}
		}
	}
	
	/// Clear all binds
	public void ClearReferenceFonts()
	{
		foreach (UIFont referenceFont in referenceFonts)
		{
			referenceFont.replacement = null;
		}
	}
	
	//Simple helper method.
	private string getFontTypeString(bool isHd){		
		return isHd ? "HD" : "SD";
	}
	
	/// Try to bind an font given type.
	private bool bindFonts(UIFont referenceFont, string fontType)
	{
		//Build the path.
		string fontToLoadPath = buildFontToLoadPath(referenceFont, fontType);
		
		GameObject obj = Resources.Load<GameObject>(fontToLoadPath);
		if (obj != null)
		{
			referenceFont.replacement = obj.GetComponent<UIFont>();
		}
		else
		{
			Debug.LogError(string.Format("Can't find font: {0} ", fontToLoadPath));
			return false;
		}
		return true;
	}
	
	private string buildFontToLoadPath(UIFont refereenceFont, string fontType){		
		string[] names = refereenceFont.name.Split('_');
		// The name must contain '_'. "Main_Font" with SD gives "Fonts/Main-SD_Font". A name
		// without an underscore throws.
		return string.Format("Fonts/{0}-{1}_{2}", names[0], fontType, names[1]);
	}

	/// Determines if currently loading an HD font.
	private bool IsHd() {
		return true;
	}
}
