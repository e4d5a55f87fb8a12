using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 工具类: time formats, percent text and the novice guide's state.
/// </summary>
public class ToolCode : Singleton<ToolCode>
{
    private static readonly DateTime UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Seconds as "hh:mm:ss", for example 3725 gives "01:02:05".
    /// </summary>
    public string GenerateCoolDownTime_hms(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
    }

    /// <summary>
    /// Unix seconds of a time.
    /// </summary>
    public long ConvertDateTimeInt(DateTime time)
    {
        return (long)(time.ToUniversalTime() - UnixStart).TotalSeconds;
    }

    public DateTime ConvertIntDateTime(int seconds)
    {
        return UnixStart.AddSeconds(seconds).ToLocalTime();
    }

    /// <summary>
    /// A fraction as percent text, for example 0.15 gives "15%".
    /// </summary>
    public string Convert(float value)
    {
        return (value * 100f).ToString("0.##") + "%";
    }

    /// <summary>
    /// strGuideid lists the guide steps reported done ("3,9,12,"; claimed exploration ids share the
    /// list and are not Guide steps). The guide goes on at the step after the highest one done; once
    /// the last step is done it is finished and IsNoviceGuide is true.
    /// </summary>
    public void IsGuideComplete()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        int done = 0;
        foreach (string id in (data.strGuideid ?? string.Empty).Split(','))
        {
            int step;
            if (int.TryParse(id, out step) && data.guideCfgMap.ContainsKey(step) && step > done)
            {
                done = step;
            }
        }
        data.IsNoviceGuide = done == data.guideCfgMap.Keys.Max();
        if (!data.IsNoviceGuide)
        {
            data.nStep = done + 1;
        }
    }

    /// <summary>
    /// Starts the guide of the current step at the object its Guide row highlights.
    /// </summary>
    public void StartGuide()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        Singleton<GuideManager>.Instance.StartGuide(data.guideCfgMap[data.nStep].highlight, data.nStep);
    }
}
