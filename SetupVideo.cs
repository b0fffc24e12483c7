/*
 * Plays a tutorial video in one of three ways. With nativeMobile set, iOS goes to PlayNative and
 * Android opens an external video. Every other case renders an .ogv file on a mobile movie texture
 * alongside a separately loaded audio clip and optional subtitles. Play stores a completion
 * callback that trigerDone runs once; the non-texture paths reach it at once, and the texture path
 * reaches it from onClose after playback. DisplayVideo pauses the music playlists, loads the clip
 * in a coroutine and starts both streams at the end of a frame, while Update mirrors position and
 * pause state on the controls.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System;

[RequireComponent(typeof(AudioSource))]
public class SetupVideo : MonoBehaviour
{
    public GameObject video;
    public GameObject toggleControlsCollider;
    public GameObject controls;
    public UIToggle playPauseButton;
    public UISlider progress;
    public UILabel timeLabel;
    public MMT.MobileMovieTexture movieTexture;

    public bool nativeMobile;

    bool initDone = false;
    SrtSubtitles srtSubtitles;
    /// <summary>
    /// Set when the movie ends, so the play button restarts from the beginning and dragging the
    /// slider no longer seeks.
    /// </summary>
    bool movieFinished;

    AudioType audioType;
    string audioExtension;

    System.Action onPlayDone;

    void Awake()
    {
        InitAudioParams();

        srtSubtitles = this.GetComponent<SrtSubtitles>();

        if (video == null)
        {
            video = gameObject;
        }
    }

    public void Reset()
    {
    }

    void Update()
    {
        if (movieTexture != null)
        {
            if (movieTexture.IsPlaying)
            {
                // Shows the position as a fraction of the duration: 30 s into a 120 s movie gives
                // 0.25.
                progress.value = (float)(movieTexture.PlayPosition / movieTexture.Duration);
                timeLabel.text = string.Format("{0} / {1}", Utils.FormatTime(movieTexture.PlayPosition), Utils.FormatTime(movieTexture.Duration));

                playPauseButton.value = !movieTexture.Pause;
            }
            else
            {
                playPauseButton.value = false;
            }
        }
    }

    void OnEnable()
    {
        UIEventListener.Get(toggleControlsCollider).onClick += onToggleControls;
    }

    void OnDisable()
    {
        UIEventListener.Get(toggleControlsCollider).onClick -= onToggleControls;
    }

    IEnumerator LoadClip(string tutorialId, string audioLang, System.Action callback)
    {
        // Builds a streaming-assets URL ending in "Intro-English.ogg" on desktop, or in ".mp3" on
        // mobile, using the extension chosen by InitAudioParams.
        string filePath = "file:///" + Application.streamingAssetsPath + "/" + tutorialId + "-" + audioLang + audioExtension;
        WWW www = new WWW(filePath);

        yield return www;

        // On a load error or a null clip, the coroutine ends without calling callback.
        if (www.error != null)
        {
            Debug.LogWarning(www.error);
            yield break;
        }

        audio.clip = www.GetAudioClip(false, true, audioType);
        if (audio.clip == null)
        {
            Debug.LogWarning("audio clip is null");
            yield break;
        }
        audio.clip.name = tutorialId;

        // Polls every 0.1 s until the clip can play, and only then disposes the request and hands
        // over to the callback.
        while (!audio.clip.isReadyToPlay)
        {
            yield return new WaitForSeconds(0.1f);
        }

        www.Dispose();
        www = null;

        if (callback != null)
        {
            callback();
        }
    }

    public void Play(string tutorialId, System.Action onPlayDone = null, bool subtitles = false)
    {
        // Replaces any callback kept from an earlier call.
        this.onPlayDone = onPlayDone;

        if (nativeMobile && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PlayNative(tutorialId, DynamicLocalization.instance.currentLanguage, subtitles);            
        }
        else if (nativeMobile && Application.platform == RuntimePlatform.Android)
        {
            PlayYoutube(tutorialId, DynamicLocalization.instance.currentLanguage, subtitles);
        }
        else
        {
            DisplayVideo(tutorialId, DynamicLocalization.instance.currentLanguage, DynamicLocalization.instance.currentLanguage, subtitles);            
        }
    }

    void PlayNative(string tutorialId, string lang, bool subtitles = false)
    {
        Debug.LogError("Add implementation for native movie texture");
        trigerDone();
    }

    void PlayYoutube(string tutorialId, string lang, bool subtitles = false)
    {
        string id = DynamicLocalization.Localize("Tutorial" + tutorialId + "Vid");
        // Only a localized id of exactly 11 characters is opened; in either case the callback
        // fires immediately.
        if(id.Length == 11)
        {
            Application.OpenURL("http://www.youtube.com/watch?v=" + id);
        }
        else
        {
            Debug.LogWarning("Youtube vid not defined: " + tutorialId);
        }

        trigerDone();
    }

    void DisplayVideo(string tutorialId, string videoLang, string audioLang, bool subtitles)
    {
        DarkTonic.MasterAudio.MasterAudio.PauseAllPlaylists();

        movieTexture.PlayAutomatically = false;
        movieTexture.LoopCount = 0;
        // Play passes the same language for video and audio, giving a file name such as
        // "Intro-English.ogv".
        movieTexture.Path = tutorialId + "-" + videoLang + ".ogv";
        movieTexture.ScanDuration = true;
        movieTexture.SeekKeyFrame = true;
        movieTexture.onFinished += onFinished;

        progress.value = 0;

        if (subtitles && srtSubtitles != null)
        {
            srtSubtitles.subtitlesAsset = LoadTextAsset("VideoTutorial", tutorialId);
            srtSubtitles.Parse();
        }

        NGUITools.SetActive(video, true);

        // Playback starts only after the audio clip is ready, so picture and sound begin together.
        StartCoroutine(LoadClip(tutorialId, audioLang, delegate() {
            StartCoroutine(StartPlaying());
        }));
    }

    void onFinished(MMT.MobileMovieTexture sender)
    {
        movieFinished = true;
        onClose();
    }

    IEnumerator StartPlaying()
    {
        // Waits until the end of the frame in which the video object was activated before
        // starting.
        yield return new WaitForEndOfFrame();

        Play();
        yield return new WaitForEndOfFrame();
    }

    public void onPlayPause()
    {
        // After the movie has ended, the button restarts both streams from zero instead of
        // toggling pause.
        if (movieFinished)
        {
            movieFinished = false;
            Play();
            return;
        }

        movieTexture.Pause = !movieTexture.Pause;

        if (audio.isPlaying)
        {
            audio.Pause();
        }
        else
        {
            audio.Play();
        }
    }

    void Play()
    {
        movieTexture.Play();
        movieTexture.SetTextures(movieTexture.MovieMaterial[0]);

        audio.time = 0;
        audio.Play();
    }

    void trigerDone()
    {
        if (onPlayDone != null)
        {
            System.Action done = onPlayDone;
            // Cleared before invoking so the callback runs at most once per Play.
            onPlayDone = null;
            done();
        }
    }

    public void onClose()
    {
        audio.Stop();
        audio.clip = null;

        movieTexture.Stop();
        movieTexture.Pause = false;
        movieTexture.RemoveTextures(movieTexture.MovieMaterial[0]);

        NGUITools.SetActive(video, false);

        if (srtSubtitles != null)
        {
            srtSubtitles.Clear();
        }

        // Resumes the playlists paused in DisplayVideo and then runs the stored callback.
        DarkTonic.MasterAudio.MasterAudio.ResumeAllPlaylists();

        trigerDone();
    }

    public void SetVideoProgressTime()
    {
        // Requiring a current touch limits seeking to user input, so Update writing progress.value
        // does not seek; a value of 0.5 on a 120 s movie seeks both streams to 60 s.
        if (UICamera.currentTouch != null && !movieFinished)
        {
            movieTexture.PlayPosition = progress.value * movieTexture.Duration;
            audio.time = (float) movieTexture.PlayPosition;
            timeLabel.text = string.Format("{0} / {1}", Utils.FormatTime(progress.value * movieTexture.Duration), Utils.FormatTime(movieTexture.Duration));
        }
    }

    double playPosition()
    {
        if (movieTexture != null)
        {
            return movieTexture.PlayPosition;
        }
        // A value of -1 marks that there is no movie texture.
        return -1;
    }

    void onToggleControls(GameObject go)
    {
        NGUITools.SetActive(controls, !controls.activeSelf);
    }

    TextAsset LoadTextAsset(string domain, string item)
    {
        TextAsset text = Resources.Load(domain + '/' + item + '-' + DynamicLocalization.instance.currentLanguage, typeof(TextAsset)) as TextAsset;
        if (text == null)
        {
            Debug.LogWarning(string.Format("Could not load resource: {0}", domain + '/' + item + '-' + DynamicLocalization.instance.currentLanguage));
        }

        return text;
    }

    public void InitAudioParams()
    {
        // Mobile platforms load .mp3 clips as MPEG and all others load .ogg clips as Ogg Vorbis;
        // LoadClip builds its path from these values.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                audioType = AudioType.MPEG;
                audioExtension = ".mp3";
                break;

            default:
                audioType = AudioType.OGGVORBIS;
                audioExtension = ".ogg";
                break;
        }
    }
}
