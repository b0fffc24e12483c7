/*
 * Registers each inspector-defined audio theme with the shared AudioThemeManager on Awake, then,
 * if autoPlay is set, starts one theme as the ambient sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioTheme
{
    public string themeName;
    public List<string> clips;
    public int clipCount;
}

public class AudioThemeDefinitions : MonoBehaviour {
	
	public List<AudioTheme> audioThemes;
	public int themeCount;
	public bool autoPlay;
	public string autoPlaySoundTheme;

    private void Awake() 
    {		
		AudioThemeManager atm = AudioThemeManager.Get;

		foreach(AudioTheme t in audioThemes) {
			atm.Register(t);
		}
		
		if (autoPlay && audioThemes.Count > 0) {
			if (string.IsNullOrEmpty(autoPlaySoundTheme)) {
				// An empty name falls back to the first listed theme, so autoPlay still plays
				// something.
				autoPlaySoundTheme = audioThemes[0].themeName;
			}
			atm.changeAmbientSound(autoPlaySoundTheme);
		}
	}
}
