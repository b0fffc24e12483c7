using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows for specification of individual sound themes that are blended based on loops.
/// </summary>
public class AudioThemeManager : MonoBehaviour {
	
	//the ambient sounds
	private Dictionary<string, List<string>> ambientSounds = new Dictionary<string, List<string>>();
	
	//the current theme playing
	private List<AudioSource> currentTheame;
	
	private string lastSoundTheme;

	//greater than zero while a theme change or fade is in process, to cause other changeTheme calls to block while this is running
	private int changeingTheme = 0;

    private static AudioThemeManager instance = null;

    private void Awake()
    {
        // Only the first instance survives scene loads; later copies destroy their whole
        // GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        } else {
            Destroy(gameObject);
        }
    } 

    public static AudioThemeManager Get
    {   
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject();
                instance = go.AddComponent<AudioThemeManager>();
                go.name = "Audio Theme Manager";
                if (Main.Get)
                    Main.Get.Register(go);
            }
            return instance;
        }
    }

	public void Register(AudioTheme newTheme)
	{
		List<string> theme;
		// The first registration of a name wins; later ones only log a warning.
		if (!ambientSounds.TryGetValue(newTheme.themeName, out theme)) {
			Debug.Log(string.Format("Register Theme: '{0}'", newTheme.themeName));
			ambientSounds.Add(newTheme.themeName, newTheme.clips);
		}
		else
		{
			Debug.LogWarning(string.Format("Theme: '{0}' alredy registered", newTheme.themeName));
		}
	}
	
	/// <summary>
	/// Changing the current ambient sound list.  Calls a resouce load.
	/// </summary>
	/// <param name='soundTheme'>
	/// Sound theme.  List of clips that are defined in the starScape prefab for the scene.
	/// </param>
	public void changeAmbientSound(string soundTheme) {
		// A repeat request for the same theme is ignored, even while its change is still waiting.
		// The name is kept even when no such theme exists.
		if (lastSoundTheme != soundTheme) {
			lastSoundTheme = soundTheme;
			StartCoroutine(changeAmbientSoundCoroutine(soundTheme));
		}
	}
	
	/// <summary>
	/// Coroutine version of changeAmbientSound that will block if another update occurs.
	/// </summary>
	/// <returns>
	/// The ambient sound coroutine.
	/// </returns>
	/// <param name='soundTheme'>
	/// Sound theme.
	/// </param>
	private IEnumerator changeAmbientSoundCoroutine(string soundTheme) {	
		// The counter also counts running fades, so this waits in 0.1 s steps until the previous
		// crossfade has fully finished.
		while (changeingTheme > 0) {
			yield return new WaitForSeconds(.1f);			
		}
		// The fades started below increment the counter before their first yield, so it stays
		// above zero after the decrement at the end until they finish.
		changeingTheme++;

		List<AudioSource> theme = GetSoundTheme(soundTheme);

		if (theme != null) {
			// New sources start fading in before the old ones fade out, so the themes crossfade.
			// With an unknown theme the current sources still fade out and nothing replaces them.
			ChangeSoundThemePlayStatus(theme, true);
		} else {
			Debug.LogWarning("AudioThemeManager: cannot find theme: " + soundTheme);
		}

		if (currentTheame != null) {
			ChangeSoundThemePlayStatus(currentTheame, false);
		}
		
		currentTheame = theme;
		
		changeingTheme--;
	}
	
	/// <summary>
	/// Loads new sound clips.
	/// </summary>
	/// <returns>
	/// The theme.
	/// </returns>
	/// <param name='theme'>
	/// Theme.
	/// </param>
	private List<AudioSource> LoadTheme(List<string> theme)
	{
		List<AudioSource> newClips = new List<AudioSource>();
		
		foreach(string clip in theme)
		{
			var c = Resources.Load(clip) as AudioClip;
			if (!c)
			{
				Debug.LogWarning("Couldn't load clip: " + clip);
				continue;
			}
			
			// Each clip gets its own looping AudioSource on this GameObject. Clips that fail to
			// load are skipped, so a theme may end up with fewer sources.
			AudioSource newClip = gameObject.AddComponent<AudioSource>();
			newClip.clip = c;
			newClip.playOnAwake = false;
			newClip.loop = true;
			
			newClips.Add(newClip);
		}
		
		return newClips;
	}
	
	/// <summary>
	/// Gets the sound theme audio source components based on the declared ambient sound list. Calls a resource load on the clips get.
	/// </summary>
	/// <returns>
	/// The sound theme.
	/// </returns>
	private List<AudioSource> GetSoundTheme(string soundTheme)
	{
		List<string> theme;
		if (ambientSounds.TryGetValue(soundTheme, out theme))
		{
			return LoadTheme(theme);
		}
		return null;
	}
	
	/// <summary>
	/// Changes the sound theme play state.
	/// </summary>
	/// <param name='theme'>
	/// Theme.
	/// </param>
	/// <param name='isPlay'>
	/// Is play.
	/// </param>
	private void ChangeSoundThemePlayStatus(List<AudioSource> theme, bool isPlay) {
		foreach(AudioSource source in theme) {
			if (!source) {
				continue;
			}
			if(isPlay){
				FadeIn(source);
			} else {
				FadeOut(source);
			}
		}
	}
	
	/// <summary>
	/// Fade out AudioSource
	/// </summary>
	/// <param name="source">
	/// A <see cref="AudioSource"/>
	/// </param>
	private void FadeOut(AudioSource source)
	{
		StartCoroutine(FadeOutSorce(source));
	}
	
	/// <summary>
	/// Fade in AudioSource
	/// </summary>
	/// <param name="source">
	/// A <see cref="AudioSource"/>
	/// </param>
	private void FadeIn(AudioSource source)
	{
		StartCoroutine(FadeInSorce(source));
	}
		
	private IEnumerator FadeOutSorce(AudioSource source) {
		changeingTheme++;
		// Each frame removes about deltaTime of the remaining volume. At 60 fps, going from 1.0 to
		// below 0.1 takes about 137 frames (about 2.3 s). Fading in to 0.9 takes the same.
		while (source.volume > 0.1f) {
		    source.volume = Mathf.Lerp(source.volume, 0.0f, Time.deltaTime);
		    yield return 0;
		}
		source.volume = 0.0f;
		source.Stop();
		// Only the AudioSource component is destroyed, not the manager's GameObject.
		GameObject.Destroy(source);
		changeingTheme--;
	}
	
	private IEnumerator FadeInSorce(AudioSource source) {
		
		changeingTheme++;
		
		source.volume = 0.0f;
		source.Play();
		
		while (source.volume < 0.9f) {
		    source.volume = Mathf.Lerp(source.volume, 1.0f, Time.deltaTime);
		    yield return 0;
		}
		
		source.volume = 1.0f;
		
		changeingTheme--;
	}
}
