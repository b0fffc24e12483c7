using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Note this class was modified from NGUI Localization, allowing dynamic loading and searching of language files.
 * NGUI creates a UIRoot broadcast, and this class listens for it.  Thus any UILabel with id based localization, does not modify for this setup.
 * Some UILocalizations might, using this method.  These included more complex types.
 * */
[AddComponentMenu("NGUI/Ex/Internal/DynamicLocalization")]
public class DynamicLocalization : MonoBehaviour
{
	public delegate void OnLocalizeHandler( DynamicLocalization loc );

	static DynamicLocalization mInstance;

	public string startingLanguage = "English";
	public TextAsset[] languages;
	string mLanguage;
	

	Dictionary<string, string> mDictionary = new Dictionary<string,string>();

	Dictionary<string, Dictionary<string, string>> mDynamicDictionary = new Dictionary<string, Dictionary<string,string>>();

	public static event OnLocalizeHandler onLocalize;

	/// <summary>
	/// Finds an existing component first; otherwise it creates one that persists across scene
	/// loads.
	/// </summary>
	public static DynamicLocalization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(DynamicLocalization)) as DynamicLocalization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_DynamicLocalization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<DynamicLocalization>();
				}
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Get or set the current language.  Postpopulated from starting language value, or stored player prefs.  Must pass a valid language to load.
	/// </summary>
	public string currentLanguage
	{
		get
		{
			return mLanguage;
		}
		set
		{
			if (mLanguage != value)
			{
				// startingLanguage is overwritten on every change attempt, including ones that
				// fail to load.
				startingLanguage = value;
				if (!string.IsNullOrEmpty(value))
				{
					// Load the asset within the declared list
					if (languages != null)
					{
						// Listed assets take precedence over Resources, and matching is by asset
						// name.
						for (int i = 0, imax = languages.Length; i < imax; ++i)
						{
							TextAsset asset = languages[i];
							if (asset != null && asset.name == value)
							{
								Load(asset);
								return;
							}
						}
					}

                    // Attempt to load from the projects resources folder
                    var lang = Resources.Load<TextAsset>(value);
					if (lang != null) {
						Load(lang);
						return;
					}
				}
				// A null, empty or unknown language clears the active strings and the saved
				// choice. mLanguage keeps its previous value, so Get then returns keys.
				mDictionary.Clear();
				PlayerPrefs.DeleteKey("Language");
			}
		}
	}

	#region MONO

	/// <summary>
	/// Awake and load starting language.  It is set to Polish on a Polish system, otherwise English.  The player prefs value will contain the last loaded language.
	/// </summary>
	void Awake ()
	{
		if (mInstance == null) {
			mInstance = this;
			DontDestroyOnLoad(gameObject);
			// System language only sets the default; a saved "Language" pref overrides it.
			if(Application.systemLanguage.ToString()=="Polish")
			{
				startingLanguage = "Polish";
			}
			else
			{
				startingLanguage = "English";
			}
			currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
			// If neither the saved nor the default language loaded, the first listed asset is
			// used.
			if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0)
				currentLanguage = languages[0].name;
			UnityEngine.Debug.Log("Starting Language: " + startingLanguage);
			UnityEngine.Debug.Log("Current Language: " + currentLanguage);
		} else {
			Destroy(gameObject);
		}
	}

	void OnEnable ( ) { if (mInstance == null) mInstance = this; }
	/// <summary>
	/// Clearing the instance lets the next access find or create a new one.
	/// </summary>
	void OnDestroy ( ) { if (mInstance == this) mInstance = null; }

	#endregion

	void Load (TextAsset asset)
	{
		mLanguage = asset.name;
		// Persisted so the next Awake restores this language.
		PlayerPrefs.SetString("Language", mLanguage);
		ByteReader reader = new ByteReader(asset);
		mDictionary = reader.ReadDictionary();
		
		var lang = getDictionary(mLanguage);
		if (lang != null && lang.Count > 0) {
			// File entries come first in the merge, so on a duplicate key the file value wins.
			// Dynamic strings only fill keys the file lacks.
			mDictionary = mDictionary.Concat(lang).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
		}
		
		Submit();
	}

	/// <summary>
	/// Try and get a value from a localization key from the language file.
	/// </summary>
	public string Get ( string key )
	{
		string val;
		// A missing or empty key returns the key itself, so untranslated text shows its key.
		return (string.IsNullOrEmpty(key) || !mDictionary.TryGetValue(key, out val)) ? key : val;
	}

	/// <summary>
	/// Try and get a value from a localization key from the language file static method.
	/// </summary>
	static public string Localize (string key) { return (instance != null) ? instance.Get(key) : key; }

	#region DYNAMIC LOCALIZATION

	// on demand calls to set language files.
	
	/// <summary>
	/// Gets the entire dictionary of strings for a given language.
	/// </summary>
	/// <returns>
	/// The dictionary.
	/// </returns>
	/// <param name='lang'>
	/// Lang (language) ex: Spanish.
	/// </param>
	private Dictionary<string, string> getDictionary (string lang) {
		Dictionary<string, string> temp = null;
		if (mDynamicDictionary.TryGetValue(lang, out temp)) {
			return temp;
		}
		return null;
	}
	
	/// <summary>
	/// Adds a string to a specific language.  Does check for current language, if so adds to the running dictionary as well.
	/// </summary>
	/// <param name='lang'>
	/// Language to update.
	/// </param>
	/// <param name='key'>
	/// Lookup key.  This is the string to look for in the data.
	/// </param>
	/// <param name='val'>
	/// The value to return for a key.
	/// </param>
	public void Add(string lang, string key, string val) {
		
		var temp = getDictionary(lang);
		if (temp == null) {
			temp = new Dictionary<string, string>();
			mDynamicDictionary.Add(lang, temp);
		}

		// The first value added for a key in a language wins; later adds are ignored.
		if (temp.ContainsKey(key)) {
			return;
		}

		temp.Add(key, val);

		// Strings for the active language take effect at once, but listeners hear nothing until
		// Submit is called.
		if (lang == mLanguage && !mDictionary.ContainsKey(key)) {
			mDictionary.Add(key, val);
		}
	}

	public void Submit()
	{
		UIRoot.Broadcast("OnLocalize", this);
		if (onLocalize != null) onLocalize(this);
	}
	
	/// <summary>
	/// Rests the languages by reloading the base files.  Drops all changes occured from dynamic loads.
	/// </summary>
	public void Rest()
	{
		// Dynamic strings are dropped for every language. The current language is reloaded only if
		// it is in the languages array.
		mDynamicDictionary.Clear();
		
		for (int i = 0, imax = languages.Length; i < imax; ++i)
		{
			TextAsset asset = languages[i];
			if (asset != null && asset.name == mLanguage)
			{
				Load(asset);
				return;
			}
		}
	}

	#endregion
}
