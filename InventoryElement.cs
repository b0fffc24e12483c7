/*
 * A stacked inventory slot whose integer state sets its draw depth, scale and horizontal offset;
 * LateUpdate re-renders only when state changes.
 */
using UnityEngine;

public class InventoryElement : MonoBehaviour
{
    public UILabel counterLabel;
    public UISprite background;
    public UITweenable highlite;
    public int state = 0;
    public Card.Type type;

    private int lastState = 0;
    private Vector3 initPos;
    private int counter;
    public int Counter
    {
        get
        {
            return counter;
        }
        set
        {
            // Negative counts are clamped to 0 before display.
            counter = Mathf.Max(0, value);
            counterLabel.text = string.Format("{0}", counter);
        }
    }

    void OnEnable()
    {
        initPos = transform.localPosition;
        Render();
    }

    void OnDisable()
    {

    }


    void LateUpdate()
    {
        if (lastState != state)
        {
            lastState = state;
            Render();
        }
    }

    private void Render()
    {
        background.depth = -state;
        // For example, state 2 gives scale 0.9, scaleOffset 0.952 and an x position of about
        // -70.4, with y and z kept from OnEnable.
        float scale = 1 - (state * 0.05f);
        float scaleOffset = (1 - (state * 0.024f));
        float positionOffset = -37 * state * scaleOffset;
        transform.localPosition = new Vector3(positionOffset, initPos.y, initPos.z);
        transform.localScale = Vector3.one * scale;
    }
}
