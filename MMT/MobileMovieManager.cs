/*
 * Keeps a static reference to the live instance and, while enabled, runs a coroutine that fires
 * native plugin event 7 after each rendered frame; disabling stops the coroutine and destroying
 * the object clears the reference.
 */
using System.Collections;
using UnityEngine;

namespace MMT
{
    public class MobileMovieManager : MonoBehaviour
    {

        public static MobileMovieManager Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void OnEnable()
        {
            StartCoroutine("DecodeCoroutine");
        }

        private void OnDisable()
        {
            StopCoroutine("DecodeCoroutine");
        }

        private IEnumerator DecodeCoroutine()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                GL.IssuePluginEvent(7);
            }
        }
    }
}
