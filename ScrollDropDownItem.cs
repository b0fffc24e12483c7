/*
 * Sets up one entry of a scrolling drop-down: it stores the text and value, then sizes the sprite
 * and box collider to the given dimensions.
 */
using UnityEngine;

public class ScrollDropDownItem : MonoBehaviour
{
    private UISprite sprite;
    private UILabel label;
    private Transform trans;

    public string labelText = string.Empty;
    public string value = string.Empty;
    
    private void Awake()
    {
        // Init relies on these cached references, so Awake must have run before Init is called.
        trans = transform;
        label = GetComponentInChildren<UILabel>();
        sprite = GetComponent<UISprite>();
    }

    public void Init(Transform parent, int width, int height, string labelText, string value)
    {
        this.labelText = labelText;
        this.value = value;

        trans.parent = parent;

        label.text = labelText;
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        label.MakePixelPerfect();

        sprite.width = width;
        sprite.height = height;
        // The collider's size matches the sprite's, so clicks land on the whole entry.
        GetComponent<BoxCollider>().size = new Vector3(width, height, 0);

        trans.localPosition = Vector2.zero;
        trans.localScale = Vector3.one;
    }

    public UISprite GetSprite()
    {
        return sprite;
    }
}
