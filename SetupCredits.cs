/*
 * Shows localized credits that roll upward by themselves and loop. Reset prepares the HTML engine
 * and loads the text. OnEnable hooks the close events and starts a delayed measure of the wrap
 * point. After that, Update moves the scroll view each frame unless it is being dragged. The menu
 * button, Escape and an online invite all close the page through OnMenu.
 */
using UnityEngine;
using System.Collections;

public class SetupCredits : MonoBehaviour
{
	public UIButtonDisabler menuButton;
	public UIScrollView scrollView;
	public float scrollSpeed;
	public float resumeTime;
	public NGUIHTML html;
	public Color32 defaultColor;
	
	public event Utils.VoidDelegate onMenu;
	
	private UIEventListener menuButtonListener;
	private UIAnimatedToogle toogle;
	/// <summary>
	/// Zero means the wrap point has not been measured yet, and Update does not scroll until
	/// CalculateRewindPoint sets it.
	/// </summary>
	private float rewindPoint = 0;
	private bool shouldResume = false;
	
	private void Awake()
	{
		menuButtonListener = menuButton.GetComponent<UIEventListener>();
		toogle = GetComponent<UIAnimatedToogle>();
	}
	
	public void Reset()
	{
		// The logger, the NGUI device and the default text colour go onto the static HTML engine
		// before any content is assigned.
		HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
        HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
		HTMLEngine.HtEngine.DefaultColor = HTMLEngine.HtColor.RGBA(defaultColor.r, defaultColor.g, defaultColor.b, defaultColor.a);
		DisplayContent("Credits", "Credits");
	}
	
	private void setupGui()
	{
		this.GetComponent<UIWidget>().Invalidate(true);
	}
	
	IEnumerator CalculateRewindPoint()
	{
		// The 0.3 second wait lets the panel and content bounds settle before they are read.
		yield return new WaitForSeconds(0.3f);
		Vector4 clip = scrollView.panel.finalClipRegion;
		Bounds b = scrollView.bounds;
		
		// The wrap point is the content bottom less half the clip height, so a clip centre below
		// it means the view's top edge has passed the text. For example, bounds min -900 and
		// height 600 give -1200.
		float hy = clip.w * 0.5f;
		
		rewindPoint = b.min.y - hy;
	}
	
	private void Hide()
	{
		toogle.colapse(false);
	}
	
	private void OnEnable()
	{
		menuButtonListener.onClick += OnMenu;
		OnlineGameController.Get.inviteReceived += OnMenu;
		HTMLEngine.NGUI.NGUIFont.LoadNGUIFont += LoadNGUIFont;
		scrollView.onDragStarted += onDragStarted;
		scrollView.onDragFinished += onDragFinished;
		toogle.onFinished += onFinished;
		StartCoroutine(CalculateRewindPoint());
	}
	
	private void OnDisable()
	{
		menuButtonListener.onClick -= OnMenu;
		OnlineGameController.Get.inviteReceived -= OnMenu;
		HTMLEngine.NGUI.NGUIFont.LoadNGUIFont -= LoadNGUIFont;
		scrollView.onDragStarted -= onDragStarted;
		scrollView.onDragFinished -= onDragFinished;
		toogle.onFinished -= onFinished;
	}
	
	private void onFinished(bool isExpand)
	{
		if (isExpand)
			setupGui();
	}
	
	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
			OnMenu();
		
		if (rewindPoint == 0 || scrollView.isDragging)
			return;
		
		Vector4 pos = scrollView.panel.finalClipRegion;
		if (pos.y < rewindPoint)
		{
			// To wrap, reset to the top, then shift down one clip height so the text enters again
			// from below the view.
			scrollView.ResetPosition();
			scrollView.MoveRelative(new Vector3(0, -scrollView.panel.finalClipRegion.w));
		}
		else
			scrollView.MoveRelative(new Vector3(0, RealTime.deltaTime * scrollSpeed));
	}
	
	private void OnMenu(GameObject go)
	{
		OnMenu();
	}
	
	private void OnMenu()
	{
		Hide();
		
		if (onMenu != null)
			onMenu();
	}
	
	/// <summary>
	/// Finds the face by exact name among the reference fonts on Game Root. It returns null when
	/// that object, its LoadFonts component or a matching font is missing.
	/// </summary>
	private static UIFont LoadNGUIFont(string face)
	{
		GameObject go = GameObject.Find("Game Root");
		
		if (go == null)
			return null;
		LoadFonts loadFonts = go.GetComponent<LoadFonts>();
		if (loadFonts == null)
			return null;

		foreach (UIFont font in loadFonts.referenceFonts)
		{
			if (font.name == face)
				return font;
		}

		return null;
	}
	
	private void onDragStarted()
	{
		shouldResume = false;
	}
	
	private void onDragFinished()
	{
		shouldResume = true;
		StartCoroutine(ResumeScrolling());
	}
	
    /// <summary>
    /// After resumeTime, the spring is turned off unless a new drag started in the meantime and
    /// cleared shouldResume.
    /// </summary>
    IEnumerator ResumeScrolling()
    {
        yield return new WaitForSeconds(resumeTime);
		if (shouldResume)
			scrollView.DisableSpring();
    }

	private void DisplayContent(string domain, string item)
	{
		// The path is domain/item-language, e.g. Credits/Credits- followed by the language. If the
		// asset is missing, the page is emptied rather than left showing old text.
		TextAsset t = Resources.Load(domain + "/" + item + "-" + DynamicLocalization.instance.currentLanguage, typeof(TextAsset)) as TextAsset;
		if (!t)
		{
			Debug.LogWarning(string.Format("Could not load resource: {0}", domain + "/" + item + "-" + DynamicLocalization.instance.currentLanguage));
			html.html = string.Empty;
		}
		else
		{
			html.html = t.text;
		}
	}
}
