// Stand-in for HTML Engine (HTMLEngine): parses the HTML subset of the credits and rule-book texts into styled paragraphs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace HTMLEngine
{
    public struct HtColor
    {
        public byte R, G, B, A;

        public static HtColor RGBA(byte r, byte g, byte b, byte a) => new HtColor { R = r, G = g, B = b, A = a };

        // "#rrggbb" or "#rrggbbaa"; anything else keeps the fallback.
        internal static HtColor Parse(string s, HtColor fallback)
        {
            s = (s ?? "").Trim().TrimStart('#');
            if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, null, out uint v)) return fallback;
            if (s.Length == 6) v = (v << 8) | 0xff;
            return RGBA((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }

    // One block of text (paragraph, line, heading, list item) or an image, with the style of its first word.
    public class HtBlock
    {
        public string Text = "", Image, Face, Align = "left";
        public HtColor Color;
        public int Size;
        public bool Bold, Italic;
    }

    public abstract class HtLogger { public abstract void Log(string message); }

    public abstract class HtDevice
    {
        public abstract void Clear(object root);
        // Draws a block at vertical offset y (growing downward) and returns the offset below it.
        public abstract float Add(object root, HtBlock block, float y, int width);
    }

    public static class HtEngine
    {
        public static HtLogger Logger { get; private set; }
        public static HtDevice Device { get; private set; }
        public static HtColor DefaultColor { get; set; } = HtColor.RGBA(255, 255, 255, 255);
        public static int DefaultFontSize { get; set; } = 16;
        public static string DefaultFace { get; set; } = "";

        public static void RegisterLogger(HtLogger logger) { Logger = logger; }

        public static void RegisterDevice(HtDevice device) { Device = device; }

        static readonly Regex token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z0-9]+)([^>]*)>|([^<]+)", RegexOptions.Singleline);
        static readonly Regex attr = new Regex(@"([a-zA-Z\-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
        static readonly HashSet<string> blocks = new HashSet<string> { "p", "div", "br", "h1", "h2", "h3", "h4", "h5", "h6", "li", "center", "hr", "tr", "ul", "ol", "table" };

        public static List<HtBlock> Parse(string html)
        {
            var result = new List<HtBlock>();
            var stack = new List<(string tag, HtBlock style)>();
            var style = new HtBlock { Color = DefaultColor, Size = DefaultFontSize, Face = DefaultFace };
            HtBlock cur = null;
            var text = new StringBuilder();

            void Flush(bool emptyLine)
            {
                string t = Regex.Replace(text.ToString(), @"\s+", " ").Trim();
                text.Clear();
                if (t.Length > 0) { cur.Text = t; result.Add(cur); }
                else if (emptyLine) result.Add(new HtBlock { Size = style.Size, Color = style.Color });
                cur = null;
            }

            foreach (Match m in token.Matches(html ?? ""))
            {
                if (m.Groups[4].Success)
                {
                    string t = WebUtility.HtmlDecode(m.Groups[4].Value);
                    if (cur == null && t.Trim().Length == 0) continue;
                    cur ??= Copy(style);
                    text.Append(t);
                    continue;
                }
                if (!m.Groups[2].Success) continue;
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool close = m.Groups[1].Length > 0;
                if (blocks.Contains(tag)) Flush(tag == "br" && cur == null);
                if (close)
                {
                    int i = stack.FindLastIndex(s => s.tag == tag);
                    if (i < 0) { Logger?.Log("unmatched </" + tag + ">"); continue; }
                    style = stack[i].style;
                    stack.RemoveRange(i, stack.Count - i);
                    continue;
                }
                var a = new Dictionary<string, string>();
                foreach (Match am in attr.Matches(m.Groups[3].Value))
                    a[am.Groups[1].Value.ToLowerInvariant()] = am.Groups[2].Success ? am.Groups[2].Value : am.Groups[3].Success ? am.Groups[3].Value : am.Groups[4].Value;
                if (tag == "img")
                {
                    Flush(false);
                    result.Add(new HtBlock { Image = a.TryGetValue("src", out var src) ? src : "", Size = style.Size, Align = style.Align });
                    continue;
                }
                if (tag == "br" || tag == "hr" || m.Groups[3].Value.TrimEnd().EndsWith("/")) continue;
                stack.Add((tag, style));
                style = Copy(style);
                switch (tag)
                {
                    case "b": case "strong": style.Bold = true; break;
                    case "i": case "em": style.Italic = true; break;
                    case "center": style.Align = "center"; break;
                    case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                        style.Bold = true;
                        style.Size = DefaultFontSize * new[] { 20, 15, 12, 10, 9, 8 }[tag[1] - '1'] / 10;
                        break;
                }
                if (a.TryGetValue("color", out var c)) style.Color = HtColor.Parse(c, style.Color);
                if (a.TryGetValue("size", out var size) && int.TryParse(size, out int px)) style.Size = px;
                if (a.TryGetValue("face", out var face)) style.Face = face;
                if (a.TryGetValue("align", out var align)) style.Align = align.ToLowerInvariant();
            }
            if (cur != null) Flush(false);
            return result;
        }

        static HtBlock Copy(HtBlock s) => new HtBlock { Color = s.Color, Size = s.Size, Face = s.Face, Align = s.Align, Bold = s.Bold, Italic = s.Italic };
    }
}

namespace HTMLEngine.Unity3D
{
    public class Unity3DLogger : HtLogger
    {
        public override void Log(string message) { UnityEngine.Debug.LogWarning("HTMLEngine: " + message); }
    }
}
