using UnityEngine;

// Tooltip at a fixed position: one scene widget behind a static API. Title and body are keys or ready text,
// both go through DynamicLocalization; for an action slot its wound, severe wound, foul fate and used marks show.
public class UIFixedTooltip : MonoBehaviour
{
    private static UIFixedTooltip instance;

    public UILabel title;
    public UILabel body;
    public int width = 300;
    public int wideWidth = 500;
    public GameObject wound, poison, badFate, used;

    void Awake()
    {
        instance = this;
        NGUITools.SetActive(gameObject, false);
    }

    public static void Show(string title, string body, Vector3 localPos, bool alignToBottom = false, bool wide = false)
    {
        ShowAction(title, body, localPos, ActionSlot.Active, alignToBottom, wide);
    }

    public static void ShowAtMouseOffset(string title, string body, Vector3 offset)
    {
        Show(title, body, (Vector3)UICamera.lastTouchPosition + offset);
    }

    public static void ShowAction(string title, string body, Vector3 localPos, ActionSlot slot)
    {
        ShowAction(title, body, localPos, slot, false, false);
    }

    private static void ShowAction(string title, string body, Vector3 localPos, ActionSlot slot, bool alignToBottom, bool wide)
    {
        UIFixedTooltip t = instance;
        t.title.text = DynamicLocalization.instance.Get(title);
        t.body.text = DynamicLocalization.instance.Get(body);
        t.body.width = wide ? t.wideWidth : t.width;
        // Aligned to the bottom, the given position is the tooltip's lower edge.
        if (alignToBottom)
        {
            localPos.y += t.body.height;
        }
        t.transform.localPosition = localPos;
        NGUITools.SetActive(t.gameObject, true);
        t.wound.SetActive((slot & ActionSlot.Wound) != 0);
        t.poison.SetActive((slot & ActionSlot.Poison) != 0);
        t.badFate.SetActive((slot & ActionSlot.BadFate) != 0);
        t.used.SetActive((slot & ActionSlot.Used) != 0);
    }

    public static void Hide()
    {
        NGUITools.SetActive(instance.gameObject, false);
    }
}
