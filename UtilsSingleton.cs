/*
 * Keeps one instance reachable through Get, and Awake destroys the game object of any later copy.
 * The first instance logs both version strings, then clears the click timer and sets the debug
 * flag. ProposeClick accepts at most one click per delay window, measured in real time. Log joins
 * its arguments with commas into a short static list of debug lines that skips an immediate
 * repeat.
 */
using System.Collections.Generic;
using UnityEngine;

public class UtilsSingleton : MonoBehaviour {
    private static UtilsSingleton instance;

    public bool extraResources = false;            // Extra resources
    public bool loadWipCards = false;                // Load wip cards
    
    /// <summary>
    /// -1 means no click accepted yet, so the first ProposeClick with a non-null object passes.
    /// </summary>
    private float lastClickTime = -1;                // Use for ProposeClick
    public float  MINIMUM_CLICK_DELAY = 0.35f;        // Use for ProposeClick

    public string GAME_VERSION = "1.0.0";
    public string PROTOCOLE_VERSION = "V1";



    public bool debug = true;
    public bool showVersion = true;
    public float debugVerticalOffset = 190f;
    private float debugWidth = 200f;



    static List<string> mDebugLines = new List<string>();
    public static int maxDebugLinsNumer = 5;

    public static UtilsSingleton Get {
        get {
            return instance;
        }
    }

    void Awake() {
        if (instance == null) {
            instance = this;
            Debug.Log("GAME_VERSION: " + GAME_VERSION);
            Debug.Log("PROTOCOLE_VERSION: " + PROTOCOLE_VERSION);
            Reset();
        } else {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
        }
    }

    private void Reset() {
        lastClickTime = -1;
        // Replaces any inspector value of debug with whether this is a debug build.
        debug = Debug.isDebugBuild;
    }

    public bool ProposeClick(GameObject go) {
        if (go == null) {
            return false;
        }

        bool res = false;
        float now = Time.realtimeSinceStartup;

        // A refused click leaves lastClickTime unchanged. With a delay of 0.35 and the last click
        // at 2.0, a click at 2.3 is refused and one at 2.35 is accepted.
        if (lastClickTime == -1 || (lastClickTime + MINIMUM_CLICK_DELAY) <= now) {
            res = true;
            lastClickTime = now;
        }
        return res;
    }

    static void LogString(string text) {
        if (Application.isPlaying) {
            if (mDebugLines.Count > 0 && mDebugLines[mDebugLines.Count - 1] == text) {
                return; // Avoid repeating
            }

            // The count is checked before Add, so the list peaks at maxDebugLinsNumer + 1 lines;
            // with 5, it holds 6.
            if (mDebugLines.Count > maxDebugLinsNumer) {
                mDebugLines.RemoveAt(0);
            }
            mDebugLines.Add(text);
        } else {
            // Outside play mode the text goes to the Unity console and is not kept in the list.
            Debug.Log(text);
        }
    }

    public static void Log(params object[] objs) {
        string text = string.Empty;
        for (int i = 0; i < objs.Length; ++i) {
            if (i == 0) {
                // ToString is called on each element, so a null argument throws, and calling with
                // no arguments records an empty line.
                text += objs[i].ToString();
            } else {
                text += ", " + objs[i].ToString();
            }
        }
        LogString(text);
    }

}
