/*
 * A drop-down list of ScrollDropDownItem buttons shown in an NGUI scroll view below a parent
 * button. Add instantiates items from a prefab, keeps track of the widest one and routes clicks to
 * OnItemClick. OnItemClick stores the choice, updates the label, fires onSelect and closes the
 * list. OnClick toggles the list; opening it lays the items out below the parent and resizes the
 * clip region and scroll bar. Clear destroys the items and resets the width tracking.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonScrollList : MonoBehaviour
{
    public GameObject itemPrefab;
    public UIWidget parentButton;
    public UIScrollView scrollView;
    public UIScrollBar scrollBar;
    public System.Action onSelect;
    /// <summary>
    /// Static, so it holds the last item picked in any list; mCurrent holds this list's own choice.
    /// </summary>
    public static ScrollDropDownItem current;
    private ScrollDropDownItem mCurrent;
    public List<ScrollDropDownItem> mButtonList;
    public UILabel label;
    private bool isOpen;
    public int overlay = 1;
    public int itemHeight = 50;
    public int margin = 200;
    /// <summary>
    /// Widest sprite width among the added items. It sets the clip width and each item's width in
    /// Reposition, and Clear resets it to 0.
    /// </summary>
    private int longestDropDownItem;

    void Start()
    {
        SetVisable(false);
    }

    private void ResetScrollView()
    {
        Vector4 panelClipRegion = scrollView.panel.baseClipRegion;
        // The z component of the clip region is its width.
        panelClipRegion.z = longestDropDownItem;
        scrollView.panel.baseClipRegion = panelClipRegion;
        scrollView.ResetPosition();
        scrollView.panel.clipOffset = Vector2.zero;
        scrollView.transform.localPosition = Vector3.zero;
    }

    private void OnItemClick(ScrollDropDownItem item)
    {
        current = item;
        mCurrent = item;
        SetLabel(mCurrent.labelText);
        if (onSelect != null)
        {
            onSelect();
        }
        SetVisable(false);
    }

    private void SetVisable(bool isVisable)
    {
        isOpen = isVisable;
        NGUITools.SetActive(scrollView.gameObject, isOpen);
        NGUITools.SetActive(scrollBar.gameObject, isOpen);
    }

    public UIButton GetParentButon()
    {
        return this.parentButton.gameObject.GetComponent<UIButton>();
    }

    public void Clear()
    {
        if (mButtonList.Count > 0)
        {
            for (int i = 0; i < mButtonList.Count; i++)
            {
                // Destroy takes effect at the end of the frame, but the list itself is emptied
                // straight away.
                Destroy(mButtonList[i].gameObject);
            }
        }
        mButtonList.Clear();
        longestDropDownItem = 0;
        ResetScrollView();
    }

    public void Add(string label, string value, bool pushFront = false)
    {
        var item = ((GameObject)Instantiate(itemPrefab)).GetComponent<ScrollDropDownItem>();
        item.Init(scrollView.transform, this.parentButton.width, itemHeight, label, value);
        // The width is read after Init has sized the item.
        var itemWidth = item.GetSprite().width;
        if (longestDropDownItem < itemWidth)
        {
            longestDropDownItem = itemWidth;
        }
        var eventListner = UIEventListener.Get(item.gameObject);
        eventListner.onClick = go => OnItemClick(go.GetComponent<ScrollDropDownItem>());
        if (pushFront)
        {
            // Index 0 is laid out directly under the parent button in Reposition.
            mButtonList.Insert(0, item);
        }
        else
        {
            mButtonList.Add(item);
        }
    }

    public void Add(string label, bool pushFront = false)
    {
        Add(label, label, pushFront);
    }

    private void SetLabel(string label)
    {
        this.label.text = label;
    }

    public string value
    {
        get { return mCurrent.value; }
        // Selects the first item with a matching value through the same path as a click, so
        // onSelect fires and the list closes.
        set { OnItemClick(mButtonList.Find(obj => obj.value == value)); }
    }

    public void OnClick()
    {
        // The list opens only when enabled, currently closed and not empty; any other click closes
        // it.
        if (this.enabled && (!isOpen) && mButtonList.Count > 0)
        {
            SetVisable(true);
            Reposition();
            ResetScrollView();
        }
        else
        {
            SetVisable(false);
        }
    }

    private void FitScrollViewPanel()
    {
        var allButtonsHeight = mButtonList.Count * itemHeight;
        // Caps the scroll bar height below a fixed virtual height. Example: 40 items at 50 give
        // 2000, and min(2000, 1536 - 200) is 1336.
        var screenHeight = 1536;  //Virtual screen height
        scrollBar.GetComponent<UIWidget>().height = Mathf.Min(allButtonsHeight, screenHeight - margin);
    }

    public void Reposition()
    {
        // Each step is one overlay smaller than the item height, so neighbours overlap. Example:
        // parent height 60, itemHeight 50, overlay 1 gives item 0 at y = -30 - 25 = -55 and item 1
        // at -55 - 49 = -104, using integer division.
        int realItemHeight = itemHeight - overlay;
        
        Vector3 pos = this.parentButton.gameObject.transform.localPosition;
        for (int i = 0; i < mButtonList.Count; i++)
        {
            float y = ((-this.parentButton.height / 2) - (itemHeight / 2) - realItemHeight * i);
            mButtonList[i].transform.position = pos;
            mButtonList[i].transform.localPosition = new Vector3(0, y, 0);
            mButtonList[i].GetSprite().SetDimensions(longestDropDownItem, itemHeight);
        }
        FitScrollViewPanel();
    }
}
