/*
 * Holds a list of text entries with optional data, stepped through with next and previous, and
 * shows the selected entry in valueLabel. items and itemData are parallel lists that AddItem keeps
 * at the same length, and an index of -1 means nothing is selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIVariantList : MonoBehaviour
{
    public UILabel label;
    public UILabel valueLabel;
    public UIButton prevButton;
    public UIButton nextButton;

    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();

    [HideInInspector]
    [SerializeField]
    private int mSelectedIndex = -1;

    public string value
    {
        get
        {
            if (mSelectedIndex >= 0 && mSelectedIndex < items.Count)
            {
                return items[mSelectedIndex];
            }
            else
            {
                return null;
            }
        }
    }
    public object data
    {
        get
        {
            // The bound check uses items.Count, which relies on itemData having the same length.
            if (mSelectedIndex >= 0 && mSelectedIndex < items.Count)
            {
                return itemData[mSelectedIndex];
            }
            else
            {
                return null;
            }
        }
    }

    public void SetSelected(int index)
    {
        // An out-of-range index keeps the old selection but still refreshes the label.
        if (index >= 0 && index < items.Count)
        {
            mSelectedIndex = index;
        }
        Render();
    }

    public void Clear()
    {
        mSelectedIndex = -1;
        // The label is not refreshed here and keeps its text until the next render.
        items.Clear();
        itemData.Clear();
    }

    public void AddItem(string text)
    {
        items.Add(text);
        itemData.Add(null);
    }

    public void AddItem(string text, object data)
    {
        items.Add(text);
        itemData.Add(data);
    }

    public void OnNext()
    {
        // Stepping stops at either end without wrapping; from -1, next selects the first entry
        // while previous stays at -1.
        if (mSelectedIndex + 1 < items.Count)
        {
            mSelectedIndex++;
        }
        Render();
    }

    public void OnPrev()
    {
        if (mSelectedIndex - 1 >= 0)
        {
            mSelectedIndex--;
        }
        Render();
    }

    private void OnEnable()
    {
        Render();
    }

    private void Render()
    {
        if (mSelectedIndex >= 0 && mSelectedIndex < items.Count)
        {
            valueLabel.text = items[mSelectedIndex];
        }
        else
        {
            valueLabel.text = null;
        }
    }
}
