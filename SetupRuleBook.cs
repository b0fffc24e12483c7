/*
 * Shows a rule book. The first time the panel finishes expanding, setupGui builds one list item
 * per entry in rules, and clicking an item loads a localized text resource into the NGUIHTML view.
 * Reset registers the HTML engine's logger and device and sets its default color and font size.
 * While the component is enabled, the engine's font requests are answered from the fonts on the
 * scene's "Game Root" object, and the menu button, an invite or Escape collapse the panel and
 * raise onMenu.
 */
using UnityEngine;
using HTMLEngine;

public class SetupRuleBook : MonoBehaviour
{
    public event Utils.VoidDelegate onMenu;

    public UIButtonDisabler menuButton;

    public string[] rules;
    public GameObject itemPrefab;
    public UIScrollView itemsScrollView;
    public GameObject grid;

    public NGUIHTML html;

    public Color32 defaultColor;
    public int defaultFontSize;

    bool initDone = false;
    UIEventListener menuButtonListener;
    UIAnimatedToogle toogle;

    void Awake()
    {
        menuButtonListener = menuButton.GetComponent<UIEventListener>();
        toogle = this.GetComponent<UIAnimatedToogle>();
    }

    public void Reset()
    {
        HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
        HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
        HtEngine.DefaultColor = HtColor.RGBA(defaultColor.r, defaultColor.g, defaultColor.b, defaultColor.a);
        HtEngine.DefaultFontSize = defaultFontSize;
    }

    public void setupGui()
    {
        // Items are created only once; later expands just reposition the grid and reset the scroll
        // view.
        if (!initDone)
        {
            for (int i = 0; i < rules.Length; ++i)
            {
                GameObject item = NGUITools.AddChild(grid, itemPrefab);
                // Names are padded to two digits, so index 3 gives "Item-03".
                item.name = string.Format("Item-{0:00}", i);

                UIDynamicLocalize localize = item.GetComponentInChildren<UIDynamicLocalize>();
                if (localize != null)
                {
                    localize.key = "RuleBook" + rules[i];
                }

                UIEventListener listener = UIEventListener.Get(item);
                listener.onClick += OnItem;
                // The rule name is stored on the listener, and OnItem reads it back to choose the
                // resource.
                listener.parameter = rules[i];
            }
            initDone = true;
        }
        grid.GetComponent<UIGrid>().Reposition();
        itemsScrollView.ResetPosition();
    }

    void Hide() { toogle.colapse(false); }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnMenu();
        }
    }

    void OnEnable()
    {
        menuButtonListener.onClick += OnMenu;
        OnlineGameController.Get.inviteReceived += OnMenu;
        // The event is static, so the handler is removed again in OnDisable to stop repeated
        // enables from stacking duplicate subscriptions.
        HTMLEngine.NGUI.NGUIFont.LoadNGUIFont += LoadNGUIFont;
        toogle.onFinished += onFinished;
    }

    void OnDisable()
    {
        menuButtonListener.onClick -= OnMenu;
        OnlineGameController.Get.inviteReceived -= OnMenu;
        HTMLEngine.NGUI.NGUIFont.LoadNGUIFont -= LoadNGUIFont;
        toogle.onFinished -= onFinished;
    }

    void onFinished(bool isExpand)
    {
        if (isExpand)
        {
            setupGui();
        }
    }

    void OnMenu(GameObject go)
    {
        OnMenu();
    }
    void OnMenu()
    {
        Hide();

        if (onMenu != null)
        {
            onMenu();
        }
    }

    public void OnItem(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        string itemName = listener.parameter as string;
        DisplayContent("RuleBook", itemName);
    }

    void DisplayContent(string domain, string item)
    {
        // For rule "Movement" in English this loads "RuleBook/Movement-English"; if the resource
        // is missing, a warning is logged and the view is emptied instead of keeping the previous
        // text.
        TextAsset text = Resources.Load(domain + '/' + item + '-' + DynamicLocalization.instance.currentLanguage, typeof(TextAsset)) as TextAsset;
        if (text == null)
        {
            Debug.LogWarning(string.Format("Could not load resource: {0}", domain + '/' + item + '-' + DynamicLocalization.instance.currentLanguage));
            html.html = string.Empty;
        }
        else
        {
            html.html = text.text;
        }
    }

    /// <summary>
    /// Returns the reference font whose name equals face, or null when the root object, its
    /// LoadFonts component or a matching font is missing.
    /// </summary>
    static UIFont LoadNGUIFont(string face)
    {
        GameObject root = GameObject.Find("Game Root");
        if (root == null)
        {
            return null;
        }
        LoadFonts loadFonts = root.GetComponent<LoadFonts>();
        if (loadFonts == null)
        {
            return null;
        }

        foreach (UIFont referenceFont in loadFonts.referenceFonts)
        {
            if (referenceFont.name == face)
            {
                return referenceFont;
            }
        }

        return null;
    }
}
