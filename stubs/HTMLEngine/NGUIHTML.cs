// Stand-in for HTML Engine's NGUI side (HTMLEngine.NGUI, NGUIHTML): each parsed block becomes a UILabel (or UISprite) child, stacked downward.
using UnityEngine;
using HTMLEngine;

namespace HTMLEngine.NGUI
{
    public static class NGUIFont
    {
        public delegate UIFont FontLoader(string face);
        public static FontLoader LoadNGUIFont;
    }

    public class NGUIDevice : HtDevice
    {
        public override void Clear(object root)
        {
            var t = (Transform)root;
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                var go = t.GetChild(i).gameObject;
                go.SetActive(false);
                Object.Destroy(go);
            }
        }

        // Height: lines of about size/2 wide characters that fit in the width, 1.25 * size each.
        public override float Add(object root, HtBlock block, float y, int width)
        {
            var parent = (Transform)root;
            var go = new GameObject(block.Image != null ? "img" : "text");
            go.layer = parent.gameObject.layer;
            go.transform.parent = parent;
            go.transform.localScale = Vector3.one;
            int lines = 1;
            UIWidget w;
            if (block.Image != null)
            {
                var s = go.AddComponent<UISprite>();
                s.spriteName = block.Image;
                lines = 3;
                w = s;
            }
            else
            {
                // This stub gives labels no font: it ignores the block's face, bold and italic and
                // never calls NGUIFont.LoadNGUIFont, whereas the NGUI device of HTML Engine loads
                // each face's font through that delegate.
                var l = go.AddComponent<UILabel>();
                l.text = block.Text;
                l.overflowMethod = UILabel.Overflow.ResizeHeight;
                int perLine = Mathf.Max(1, width * 2 / Mathf.Max(1, block.Size));
                lines = Mathf.Max(1, (block.Text.Length + perLine - 1) / perLine);
                w = l;
            }
            w.color = new Color32(block.Color.R, block.Color.G, block.Color.B, block.Color.A);
            w.width = width;
            w.height = Mathf.RoundToInt(lines * block.Size * 1.25f);
            go.transform.localPosition = new Vector3(0, -y - w.height / 2f, 0);
            return y + w.height;
        }
    }
}

public class NGUIHTML : MonoBehaviour
{
    public int maxLineWidth = 800;
    string mHtml = "";

    public string html
    {
        get { return mHtml; }
        set
        {
            mHtml = value ?? "";
            var device = HtEngine.Device;
            device.Clear(transform);
            float y = 0;
            foreach (var block in HtEngine.Parse(mHtml)) y = block.Text.Length == 0 && block.Image == null ? y + block.Size * 1.25f : device.Add(transform, block, y, maxLineWidth);
        }
    }
}
