/*
 * Lists video tutorials and plays the one clicked through SetupVideo. The list is built once, when
 * the panel first finishes expanding, and every later expand fades it in again. A click locks
 * further clicks, hides the list and starts the video. The completion callback shows the list
 * again, fades it in over 0.3 s and unlocks clicks when that fade ends.
 */
using UnityEngine;


public class SetupVideoTutorial : MonoBehaviour
{
    public event System.Action onMenu;

    public string[] tutorials;
    public GameObject itemPrefab;

    public GameObject videoList;

    public UIScrollView itemsScrollView;
    public GameObject grid;

    public SetupVideo video;

    bool initDone = false;
    UIAnimatedToogle toogle;
    /// <summary>
    /// Blocks a second click while a video plays or while the list is still fading back in.
    /// </summary>
    bool clickLocked = false;

    void Awake()
    {
        toogle = this.GetComponent<UIAnimatedToogle>();
    }

    public void Reset()
    {
    }

    public void setupGui()
    {
        TweenAlpha.Begin(videoList, 0.3f, 1);

        if (!initDone)
        {
            for (int i = 0; i < tutorials.Length; ++i)
            {
                GameObject item = NGUITools.AddChild(grid, itemPrefab);
                item.name = string.Format("Item-{0:00}", i);

                UIEventListener listener = UIEventListener.Get(item);
                listener.onClick += OnItem;
                // The tutorial id stored here is the one OnItem passes to video.Play.
                listener.parameter = tutorials[i];

                VideoTutorialItem view = item.GetComponent<VideoTutorialItem>();
                view.Init(tutorials[i]);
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
        OnlineGameController.Get.inviteReceived += OnMenu;
        toogle.onFinished += onFinished;
    }

    void OnDisable()
    {
        OnlineGameController.Get.inviteReceived -= OnMenu;
        toogle.onFinished -= onFinished;
    }

    void onFinished(bool isExpand)
    {
        if (isExpand)
        {
            setupGui();
        }
    }

    /// <summary>
    /// Also runs on Escape or an online invite; collapses the panel before raising onMenu.
    /// </summary>
    public void OnMenu()
    {   
        Hide();

        if (onMenu != null)
        {
            onMenu();
        }
    }

    public void OnItem(GameObject go)
    {
        if (clickLocked)
        {
            return;
        }
        clickLocked = true;

        UIEventListener listener = go.GetComponent<UIEventListener>();
        string tutorialId = listener.parameter as string;

        UIWidget videoListWidget = videoList.GetComponent<UIWidget>();
        // Alpha is set to 0 before hiding, so the fade in the callback starts from fully
        // transparent.
        videoListWidget.alpha = 0;
        
        NGUITools.SetActive(videoList, false);

        video.Play(tutorialId, delegate() {

            NGUITools.SetActive(videoList, true);

            EventDelegate.Set(TweenAlpha.Begin(videoList, 0.3f, 1).onFinished, delegate()
            {
                clickLocked = false;
            });

        }, false);
    }
}
