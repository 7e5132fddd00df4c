/*
 * Holds one player's state for an achievement described by an AchievementDef, and derives the
 * reward amounts and the current phase's progress target from that definition.
 */
using System;

namespace brivario.achievement
{
    public class Achievement
    {
        public AchievementDef acDef;
        public long progressNum;
        public bool rewarded;
        public bool accomplished;
        public int phase;
        public bool invisible;

        public const int STATE_REWARDED = 1;                //是否已发放奖励
        public const int STATE_ACCOMPLISHED = 2;            //是否已成就

        public bool PremiumInvisible()
        {
            return acDef.PremiumInvisible();
        }

        public int GetAwardGold()
        {
            return acDef.goldAward;
        }

        public int GetAwardGem()
        {
            return acDef.gemAward;
        }

        //获取成就最大进度
        public long GetMaxProgress()
        {
            if (1 == acDef.maxPhase)
            {
                return acDef.progress;
            }
            // With step growth the target rises linearly with phase: progress 10, progressStepGrow
            // 2 and phase 3 give 60.
            if (acDef.progressStepGrow > 0)
            {
                return acDef.progress * acDef.progressStepGrow * phase;
            }
            // Otherwise the growth is geometric: progress 10, progressGrow 2 and phase 3 give 10 ×
            // 2² = 40, and phase 1 gives the base 10.
            return (long)(acDef.progress * Math.Pow(acDef.progressGrow, phase - 1));
        }

        //是否达到最高等级
        public bool IsMaxLevel()
        {
            // A maxPhase of 0 means there is no level cap.
            if (acDef.maxPhase == 0)
            {
                return false;
            }
            return phase >= acDef.maxPhase;
        }
    }
}
