using System;
using Sirenix.Utilities;
using UnityEngine;

/// <summary>
/// Check-in rules, one per day of the seven-day cycle (Rules[0] is day 1). Each day offers three
/// bonuses; bonus1 is given unless another was chosen the day before.
/// </summary>
public class DailySignupData : GlobalConfig<DailySignupData>
{
    [Serializable]
    public class Rule
    {
        public Sprite icon;
        public DailySignBonus bonus1;
        public DailySignBonus bonus2;
        public DailySignBonus bonus3;
    }

    public Rule[] Rules;
}
