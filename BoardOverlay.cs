/*
 * Captures a camera's view into a render texture, optionally blurs it, and shows it on a UI
 * texture that fades in with a TweenAlpha. Show sets the shared toggle flag, starts the capture
 * coroutine and starts a resize watcher; Hide clears the flag, re-enables the camera and plays the
 * fade backwards. When a fade finishes while the overlay is shown, the capture camera is disabled,
 * so the still image stands in for live rendering. Resume, focus and resize all rebuild the
 * texture through RecreateRT, and the recreating flag keeps these from overlapping. Start must run
 * first, because it fetches the tween, the collider and the blur material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardOverlay : MonoBehaviour
{
	public Camera captureCamera;

	public UITexture targetTexture;

	public bool lowRes;

	private TweenAlpha tween;

	private bool toggle;

	private RenderTexture rt;

	private Collider overlayCollider;

	public bool blur = true;

	public int iterations = 3;

	public float blurSpread = 0.6f;

	public Shader blurShader;

	private Material blurMaterial;

	private bool recreating;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private void setupRT()
	{
		// lowRes halves each dimension, so a 1920x1080 screen gives a 960x540 texture.
		int divisor = ((!lowRes) ? 1 : 2);
		// The old texture is released only during a rebuild, so a new screen size takes effect;
		// otherwise the existing texture is reused.
		if (recreating && rt != null)
		{
			rt.DiscardContents();
			rt.Release();
			rt = null;
		}
		if (rt == null)
		{
			rt = new RenderTexture(Screen.width / divisor, Screen.height / divisor, 32, RenderTextureFormat.ARGB32);
		}
		// A texture made with the constructor has no GPU resource until Create is called.
		if (!rt.IsCreated())
		{
			rt.Create();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			RecreateRT();
		}
	}

	public void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus)
		{
			RecreateRT();
		}
	}

	private void RecreateRT()
	{
		// Rebuilds only while shown; the recreating flag blocks a second capture until
		// TakeScreenShot clears it.
		if (toggle && !recreating)
		{
			recreating = true;
			StartCoroutine(TakeScreenShot());
		}
	}

	public void Start()
	{
		blurMaterial = CheckShaderAndCreateMaterial(blurShader, blurMaterial);
		overlayCollider = GetComponent<Collider>();
		if (targetTexture == null)
		{
			targetTexture = GetComponent<UITexture>();
		}
		targetTexture.depth = -10;
		tween = GetComponent<TweenAlpha>();
		// The tween fires this after forward and reverse playback alike; the camera is switched
		// off only when shown, so after Hide it stays live.
		EventDelegate.Set(tween.onFinished, delegate
		{
			EventDelegate.Execute(onFinished);
			if (toggle)
			{
				captureCamera.enabled = false;
			}
		});
		setupRT();
	}

	public void Toggle()
	{
		if (toggle)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	public void Show(bool force = false)
	{
		// When already shown and not forced, no new capture is taken, but listeners still receive
		// onFinished so callers waiting on it carry on.
		if (toggle && !force)
		{
			EventDelegate.Execute(onFinished);
			return;
		}
		toggle = true;
		overlayCollider.enabled = true;
		StartCoroutine(TakeScreenShot());
		StartCoroutine(CheckForResize());
	}

	public void Hide()
	{
		if (!toggle)
		{
			EventDelegate.Execute(onFinished);
			return;
		}
		toggle = false;
		overlayCollider.enabled = false;
		// The camera is re-enabled before the fade-out so the live scene is already drawing behind
		// the fading image.
		captureCamera.enabled = true;
		tween.PlayReverse();
	}

	public IEnumerator TakeScreenShot()
	{
		// Captures only after this frame's rendering has finished.
		yield return new WaitForEndOfFrame();
		setupRT();
		captureCamera.targetTexture = rt;
		RenderTexture.active = rt;
		captureCamera.Render();
		applayEfects();
		captureCamera.targetTexture = null;
		RenderTexture.active = null;
		targetTexture.mainTexture = rt;
		tween.PlayForward();
		// Clearing the flag lets a later resume, focus or resize trigger another rebuild.
		recreating = false;
	}

	private IEnumerator CheckForResize()
	{
		int lastWidth = Screen.width;
		int lastHeight = Screen.height;
		bool lastFullScreen = Screen.fullScreen;
		int lastQualityLevel = QualitySettings.GetQualityLevel();
		while (toggle)
		{
			if (lastWidth != Screen.width || lastHeight != Screen.height || lastFullScreen != Screen.fullScreen || lastQualityLevel != QualitySettings.GetQualityLevel())
			{
				// A quality-level change rebuilds after a 0.1 s Invoke delay; size or fullscreen
				// changes alone rebuild immediately.
				if (lastQualityLevel == QualitySettings.GetQualityLevel())
				{
					RecreateRT();
				}
				else
				{
					Invoke("RecreateRT", 0.1f);
				}
				lastWidth = Screen.width;
				lastHeight = Screen.height;
				lastFullScreen = Screen.fullScreen;
				lastQualityLevel = QualitySettings.GetQualityLevel();
			}
			// Polls every 0.1 s, and the loop ends at the first check after Hide clears toggle.
			yield return new WaitForSeconds(0.1f);
		}
	}

	private void OnDestroy()
	{
		toggle = false;
		if (rt != null)
		{
			rt.Release();
			Destroy(rt);
			rt = null;
		}
		if (blurMaterial != null)
		{
			Destroy(blurMaterial);
			blurMaterial = null;
		}
	}

	private void applayEfects()
	{
		if (blur)
		{
			// Source and destination are the same texture; the blur reads it into temporaries
			// first, so rt is overwritten only by the final blit.
			applayBlur(rt, rt);
		}
	}

	private void applayBlur(RenderTexture source, RenderTexture destination)
	{
		// Works at quarter resolution, so a 960x540 capture is blurred at 240x135.
		int width = source.width / 4;
		int height = source.height / 4;
		RenderTexture blurred = RenderTexture.GetTemporary(width, height);
		DownSample4x(source, blurred);
		// Each pass writes into a fresh temporary and releases the previous one, so only one
		// temporary remains, and it is released after the final blit.
		for (int i = 0; i < iterations; i++)
		{
			RenderTexture next = RenderTexture.GetTemporary(width, height, 0);
			FourTapCone(blurred, next, i);
			RenderTexture.ReleaseTemporary(blurred);
			blurred = next;
		}
		destination.DiscardContents();
		Graphics.Blit(blurred, destination);
		RenderTexture.ReleaseTemporary(blurred);
	}

	private void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
	{
		// The tap distance grows with each pass: with a spread of 0.6 and 3 iterations, the
		// offsets are 0.5, 1.1 and 1.7.
		float offset = 0.5f + iteration * blurSpread;
		Graphics.BlitMultiTap(source, dest, blurMaterial, new Vector2(0f - offset, 0f - offset), new Vector2(0f - offset, offset), new Vector2(offset, offset), new Vector2(offset, 0f - offset));
	}

	private void DownSample4x(RenderTexture source, RenderTexture dest)
	{
		float offset = 1f;
		Graphics.BlitMultiTap(source, dest, blurMaterial, new Vector2(0f - offset, 0f - offset), new Vector2(0f - offset, offset), new Vector2(offset, offset), new Vector2(offset, 0f - offset));
	}

	private Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
	{
		// Without a shader, the material is null and this component disables itself.
		if (!s)
		{
			Debug.Log("Missing shader in " + ToString());
			base.enabled = false;
			return null;
		}
		// Reuses the existing material when it was already built from this same supported shader.
		if (s.isSupported && (bool)m2Create && m2Create.shader == s)
		{
			return m2Create;
		}
		if (!s.isSupported)
		{
			NotSupported();
			Debug.Log("The shader " + s.ToString() + " on effect " + ToString() + " is not supported on this platform!");
			return null;
		}
		m2Create = new Material(s);
		m2Create.hideFlags = HideFlags.DontSave;
		if ((bool)m2Create)
		{
			return m2Create;
		}
		return null;
	}

	private void NotSupported()
	{
		base.enabled = false;
	}
}
