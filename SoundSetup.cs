/*
 * Applies saved volumes at startup: general volume to the listener, music and sound effects to
 * MasterAudio, each defaulting to 1 when unset.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class SoundSetup : MonoBehaviour
{
	private void Start()
	{
		AudioListener.volume = PlayerPrefs.GetFloat("GeneralVolume", 1f);
		MasterAudio.PlaylistMasterVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
		MasterAudio.MasterVolumeLevel = PlayerPrefs.GetFloat("SfxVolume", 1f);
	}
}
