/*
 * Maps an advantage value to a label and colour taken from an ordered list of intervals. Localize
 * fills each interval's text from its key. GetAdvantageDescription returns the first interval that
 * contains the value, or a built-in unknown entry when none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OperationAdvantage
{
    public List<AdvantageDecription> intervals = new List<AdvantageDecription>();
    /// <summary>
    /// Fallback for values outside every interval. Localize does not touch it, so its text stays
    /// "unknown" and its colour white.
    /// </summary>
    private AdvantageDecription unknownAdvantage = new AdvantageDecription("unknown", 0f, 1f);

    public void Localize()
    {
        LanguageManager manager = LanguageManager.Instance;

        for(int i = 0; i < intervals.Count; i++)
        {
            AdvantageDecription interval = intervals[i];
            interval.advantageText = manager.GetValue(interval.advantageTextKey);
        }
    }

    /// <summary>
    /// Intervals are half-open [min, max), except the last, which also includes max. With [0, 0.5)
    /// and [0.5, 1], the value 0.5 falls into the second and 1 still matches.
    /// </summary>
    public string GetAdvantageDescription(float advantage, out Color col)
    {
        for (int i = 0; i < intervals.Count; i++)
        {
            AdvantageDecription interval = intervals[i];
            bool compareIsLess = false;

            if (i == intervals.Count - 1)
            {
                compareIsLess = advantage <= interval.maxValue;
            }
            else
            {
                compareIsLess = advantage < interval.maxValue;
            }

            if (advantage >= interval.minValue && compareIsLess)
            {
                col = interval.displayColor;
                return interval.advantageText;
            }
        }

        col = unknownAdvantage.displayColor;
        return unknownAdvantage.advantageText;
    }

    [Serializable]
    public class AdvantageDecription
    {
        public float minValue;
        public float maxValue;

        public string advantageTextKey = string.Empty;
        public string advantageText = string.Empty;
        public Color displayColor = Color.white;

        public AdvantageDecription() { }

        public AdvantageDecription(string description, float minValue, float maxValue)
        {
            this.advantageText = description;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
    }
}
