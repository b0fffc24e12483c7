// Stand-in for Master Audio (DarkTonic.MasterAudio): sound groups and playlists keep their state and volumes, nothing sounds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static float PlaylistMasterVolume { get; set; } = 1;
        public static float MasterVolumeLevel { get; set; } = 1;
        public static string LastSoundPlayed { get; private set; }

        public static void PlaySound(string soundGroupName)
        {
            if (MasterVolumeLevel > 0) LastSoundPlayed = soundGroupName;
        }

        public static void PauseAllPlaylists() { foreach (var c in PlaylistController.All) c.PausePlaylist(); }

        public static void ResumeAllPlaylists() { foreach (var c in PlaylistController.All) c.ResumePlaylist(); }

        /// <summary>
        /// An unknown controller name makes a new controller here. In Master Audio, InstanceByName
        /// finds none and an error is logged instead.
        /// </summary>
        public static void ChangePlaylistByName(string controllerName, string playlistName)
        {
            PlaylistController.InstanceByName(controllerName).StartPlaylist(playlistName);
        }
    }

    // One controller plays one playlist at a time; the start may place them in the scene, else they are made on first use.
    public class PlaylistController : MonoBehaviour
    {
        internal static readonly List<PlaylistController> All = new List<PlaylistController>();
        public string playlistName;
        public bool isPlaying, isPaused;
        float volume = 1, fadeFrom, fadeTo, fadeTime, fadeLength;
        Action fadeDone;

        public float PlaylistVolume { get { return volume; } set { volume = value; fadeLength = 0; } }

        void Awake() { All.Add(this); }

        void OnDestroy() { All.Remove(this); }

        public static PlaylistController InstanceByName(string name)
        {
            var c = All.Find(x => x.name == name);
            return c != null ? c : new GameObject(name).AddComponent<PlaylistController>();
        }

        public void StartPlaylist(string name)
        {
            playlistName = name;
            isPlaying = true;
            isPaused = false;
        }

        public void PausePlaylist() { if (isPlaying) isPaused = true; }

        public bool ResumePlaylist()
        {
            if (!isPlaying || !isPaused) return false;
            isPaused = false;
            return true;
        }

        public void FadeToVolume(float target, float seconds) { FadeToVolume(target, seconds, null); }

        public void FadeToVolume(float target, float seconds, Action done)
        {
            fadeFrom = volume; fadeTo = target; fadeTime = 0; fadeLength = seconds; fadeDone = done;
            if (seconds <= 0) Finish();
        }

        void Update()
        {
            if (fadeLength <= 0) return;
            fadeTime += Time.deltaTime;
            volume = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeLength);
            if (fadeTime >= fadeLength) Finish();
        }

        void Finish()
        {
            volume = fadeTo; fadeLength = 0;
            var d = fadeDone; fadeDone = null;
            if (d != null) d();
        }
    }
}
