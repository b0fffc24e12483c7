/*
 * Plays a named sound through MasterAudio, skipping null or empty names.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlaySfx : MonoBehaviour {

    public void PlaySound(string sfxName)
    {
        if (!string.IsNullOrEmpty(sfxName))
        {
            MasterAudio.PlaySound(sfxName);
        }
    }

}
