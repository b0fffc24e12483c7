/*
 * Shows a loading screen while the "game" scene loads additively in the background. Load raises
 * the background loading priority, waits one second, starts the load and restores the old priority
 * once it completes. Update fills the progress sprite from the stored operation each frame. When
 * the load is done, Update clears the operation, plays the "Black-Open" animation and removes this
 * object 0.1 s after the animation ends.
 */
using System.Collections;
using UnityEngine;

public class Loader : MonoBehaviour {
    public UISprite progressSprite;

    private AsyncOperation async;

    void Start() {
        if (Application.genuineCheckAvailable && !Application.genuine) {
            Debug.LogError("Genuine check failed.");
            Application.Quit();
        }

        StartCoroutine("Load");
    }

    private void FixResolution(int newWidth, bool fullScreen) {
        float a = Screen.width;
        float b = Screen.height;
        float c = a / b;
        // Keeps the current aspect ratio: on a 1920x1080 screen c is about 1.778, so a newWidth of
        // 1280 gives a height of 720.
        int d = (int)((float)newWidth / c);
        Screen.SetResolution(newWidth, d, fullScreen);
    }

    private IEnumerator Load() {
        ThreadPriority backupPriority = Application.backgroundLoadingPriority;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        yield return new WaitForSeconds(1f);
        async = Application.LoadLevelAdditiveAsync("game");
        yield return async;
        Application.backgroundLoadingPriority = backupPriority;
        yield break;
    }

    private void Update() {
        if (async != null) {
            progressSprite.fillAmount = async.progress;

            if (async.isDone) {
                // Clearing async first stops later frames from starting the transition again.
                async = null;
                PlayTranitionAnimation(delegate {
                    Invoke("Destroy", 0.1f);
                });
            }
        }
    }

    private void PlayTranitionAnimation(System.Action onDone = null) {
        StartCoroutine(AnimationExtensions.PlayWithOptions(animation, "Black-Open", onDone));
    }

    private void Destroy() {
        NGUITools.SetActive(gameObject, false);
        NGUITools.Destroy(gameObject);
    }
}
