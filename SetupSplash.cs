/*
 * Starts the menu music almost immediately and, after autoSelfDestroyDelay seconds, initializes
 * the main setup, destroys the splash and unloads unused assets.
 */
using UnityEngine;

public class SetupSplash : MonoBehaviour
{
    public float autoSelfDestroyDelay = 5f;
    public float autoPlayMusicDelay = 0.01f;

	void Start ()
    {
        Invoke("SelfDestroy", autoSelfDestroyDelay);
        Invoke("PlayMusic", autoPlayMusicDelay);
	}
	
	void SelfDestroy ()
    {
        SetupMain.Get.Init();
        Destroy(gameObject);

        Resources.UnloadUnusedAssets();
	}

    void PlayMusic()
    {
        PlaylistSwitcher.Get.ChangeTo("Menu");
    }
}
