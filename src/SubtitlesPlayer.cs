using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Shared part of SubtitlesAudio and SubtitlesAnimation: reads the SubRip text and, while
/// following a sound or an animation, shows the block whose time span holds its time in the
/// screen's subtitles text ("" between blocks and once it has stopped).
/// </summary>
public abstract class SubtitlesPlayer : MonoBehaviour
{
    public string SubtitlesSubrip;

    List<double> starts = new List<double>();
    List<double> ends = new List<double>();
    List<string> texts = new List<string>();
    bool following;
    string shown;

    /// <summary>
    /// False once the followed source is gone or plays other media; following then ends without
    /// clearing, as the text now belongs to the other media's subtitles.
    /// </summary>
    protected abstract bool SourceFollowed();
    protected abstract bool SourcePlaying();
    protected abstract double SourceTime();
    protected abstract double SourceLength();

    /// <summary>
    /// Starts following; the SubRip text is read again, as it may have been swapped meanwhile.
    /// </summary>
    protected void Follow()
    {
        Parse();
        following = true;
        shown = null;
        Update();
    }

    public void StopSubtitles()
    {
        following = false;
        Show("");
    }

    protected void Update()
    {
        if (!following)
        {
            return;
        }
        if (!SourceFollowed())
        {
            following = false;
            return;
        }
        // Not playing at its start or end means stopped; in between it is only paused and the
        // text stays.
        double time = SourceTime();
        if (!SourcePlaying() && (time <= 0 || time >= SourceLength()))
        {
            StopSubtitles();
            return;
        }
        string text = "";
        for (int i = 0; i < texts.Count; i++)
        {
            if (starts[i] <= time && time < ends[i])
            {
                text = texts[i];
                break;
            }
        }
        Show(text);
    }

    void Show(string text)
    {
        if (text == shown)
        {
            return;
        }
        CalvinorScreen screen = CalvinorScreen.THIS_SCENE;
        TextMeshProUGUI subtitles = screen == null ? null : UFind.FirstAll<TextMeshProUGUI>(screen.Subtitles);
        if (subtitles == null)
        {
            return;
        }
        subtitles.text = text;
        shown = text;
    }

    /// <summary>
    /// Blocks are "index", "00:00:01,000 --> 00:00:02,500", then text lines, separated by a blank
    /// line.
    /// </summary>
    void Parse()
    {
        starts.Clear();
        ends.Clear();
        texts.Clear();
        if (string.IsNullOrEmpty(SubtitlesSubrip))
        {
            return;
        }
        string[] lines = SubtitlesSubrip.Replace("\r\n", "\n").Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            int arrow = lines[i].IndexOf("-->");
            if (arrow < 0)
            {
                continue;
            }
            List<string> text = new List<string>();
            int j = i + 1;
            while (j < lines.Length && lines[j].Trim() != "")
            {
                text.Add(lines[j]);
                j++;
            }
            starts.Add(ParseTime(lines[i].Substring(0, arrow)));
            ends.Add(ParseTime(lines[i].Substring(arrow + 3)));
            texts.Add(string.Join("\n", text));
            i = j;
        }
    }

    /// <summary>
    /// "01:02:03,500" is 3723.5 seconds.
    /// </summary>
    static double ParseTime(string time)
    {
        string[] parts = time.Trim().Replace(',', '.').Split(':');
        return int.Parse(parts[0]) * 3600 + int.Parse(parts[1]) * 60 + double.Parse(parts[2], CultureInfo.InvariantCulture);
    }
}
