namespace brivario.achievement
{
    /// <summary>
    /// One row of data/taskes: a daily task. permanent tasks are drawn every day, firstRound tasks
    /// on the very first day; fixedPosition is the 1-based slot, 0 for none.
    /// </summary>
    public class TaskDef
    {
        public int id;
        public string cond;
        public string target;
        public string argColor;
        public string argType;
        public string argQuality;
        public long progress;
        public int goldAward;
        public int gemAward;
        public int permanent;
        public int firstRound;
        public int fixedPosition;
        public int premiumInvisible;
        public string desc_fmt;

        public bool PremiumInvisible()
        {
            return 1 == premiumInvisible;
        }
    }
}
