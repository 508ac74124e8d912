/*
 * Holds the osiri prefabs that can arrive in a country, each with its arrival rate, and the
 * country's time-of-day colour sets. Current chooses the set whose StartHour is the latest one not
 * after the present local hour.
 */
using System;
using UnityEngine;

/// <summary>
/// 国（来るおしりと時間帯の色）
/// </summary>
public class Country : MonoBehaviour
{
    [Serializable]
    public class OsiriInfo
    {
        public GameObject prefab;
        // 来る確率（0～1）
        public float rate;
    }

    [Serializable]
    public class TimeSet
    {
        // この時刻（時）から次の時間帯まで
        public int StartHour;
        public Color ShadowColor;
        public Color GroundColor;
    }

    public OsiriInfo[] Osiri;
    public TimeSet[] TimeSets;

    /// <summary>
    /// 現在の時刻の時間帯（最初の時間帯より前は最後の時間帯）
    /// </summary>
    public TimeSet Current
    {
        get
        {
            // Starting from the last set makes hours before every StartHour wrap to it, and an
            // empty TimeSets throws here. The loop keeps the last match in array order, so sets
            // must be sorted by ascending StartHour. For example, with starts 6 and 18, 3 o'clock
            // gives the 18 set and 10 o'clock gives the 6 set.
            TimeSet current = TimeSets[TimeSets.Length - 1];
            foreach (TimeSet set in TimeSets)
            {
                if (set.StartHour <= DateTime.Now.Hour)
                {
                    current = set;
                }
            }
            return current;
        }
    }
}
