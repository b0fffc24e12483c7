/*
 * Parse fills the line list from the asset; until it runs, or after Clear, Update leaves the label
 * untouched. Each frame, Update shows the text whose time range holds the audio position. Clear
 * empties the list, the asset and the label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Subtitle track of a tutorial video: parses an .srt TextAsset into timed lines and shows the line due
// at the play time of the video's AudioSource (on the same object).
public class SrtSubtitles : MonoBehaviour
{
    public TextAsset subtitlesAsset;
    public UILabel label;

    private struct Line
    {
        public float start, end;
        public string text;
    }

    private readonly List<Line> lines = new List<Line>();

    public void Parse()
    {
        lines.Clear();
        if (subtitlesAsset == null)
        {
            return;
        }
        // Carriage returns are removed first, so files with Windows line endings still split into
        // blocks on blank lines.
        foreach (string block in subtitlesAsset.text.Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] rows = block.Trim('\n').Split('\n');
            int t = Array.FindIndex(rows, r => r.Contains("-->"));
            if (t < 0)
            {
                continue;
            }
            string[] times = rows[t].Split(new[] { "-->" }, StringSplitOptions.None);
            lines.Add(new Line { start = ParseTime(times[0]), end = ParseTime(times[1]), text = string.Join("\n", rows, t + 1, rows.Length - t - 1) });
        }
    }

    // "hh:mm:ss,mmm"
    private static float ParseTime(string s)
    {
        // Only the part before the first space is kept, and the comma becomes a dot, so
        // "00:01:02,500" parses as 62.5 seconds.
        return (float)TimeSpan.Parse(s.Trim().Split(' ')[0].Replace(',', '.'), CultureInfo.InvariantCulture).TotalSeconds;
    }

    public void Clear()
    {
        lines.Clear();
        subtitlesAsset = null;
        label.text = "";
    }

    void Update()
    {
        if (lines.Count == 0)
        {
            return;
        }
        float now = audio.time;
        string text = "";
        foreach (Line line in lines)
        {
            // The end time is exclusive. When lines overlap, the later one in the list wins, and
            // between lines the label is emptied.
            if (now >= line.start && now < line.end)
            {
                text = line.text;
            }
        }
        label.text = text;
    }
}
