/*
 * Switches MasterAudio playlists by name, cross-fading between controllers named
 * "<name>PlaylistController" when the controller changes.
 */
using UnityEngine;

public class PlaylistSwitcher : MonoBehaviour {

    private string currentPlaylistControllerName;

    private static PlaylistSwitcher instance;
    public static PlaylistSwitcher Get {
        get {
            return instance;
        }
    }

    /// <summary>
    /// Keeps the first instance; later ones log a warning and destroy their game object.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Debug.LogWarning("Duplicated singleton: " + instance + " on: " + this);
            Destroy(gameObject);
        }
    }

    public void ChangeTo(string playlistName) {
        var nextPlaylistControllerName = string.Format("{0}PlaylistController", playlistName);
        // The first call and a call on the same controller change playlists directly, without a
        // fade.
        if (string.IsNullOrEmpty(currentPlaylistControllerName) || currentPlaylistControllerName == nextPlaylistControllerName) {
            DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName(nextPlaylistControllerName, playlistName);
        } else {
            Change(DarkTonic.MasterAudio.PlaylistController.InstanceByName(currentPlaylistControllerName), DarkTonic.MasterAudio.PlaylistController.InstanceByName(nextPlaylistControllerName), playlistName);
        }

        currentPlaylistControllerName = nextPlaylistControllerName;
    }

    private void Change(DarkTonic.MasterAudio.PlaylistController src, DarkTonic.MasterAudio.PlaylistController dst, string playlistName) {
        // The source fades out over 0.5 seconds and pauses only once silent, while the target
        // starts at volume 0, resumes or else starts the playlist, and fades in over the same
        // time.
        src.FadeToVolume(0, .5f, delegate {
            src.PausePlaylist();
        });
        dst.PlaylistVolume = 0;
        if (!dst.ResumePlaylist()) {
            dst.StartPlaylist(playlistName);
        }
        dst.FadeToVolume(1, .5f);

    }
}
