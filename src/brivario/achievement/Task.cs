namespace brivario.achievement
{
    /// <summary>
    /// Progress state for one daily task of today; goal and rewards come from taskDef.
    /// </summary>
    public class Task
    {
        public TaskDef taskDef;
        public long progressNum;
        public bool rewarded;
        public bool accomplished;

        public bool PremiumInvisible()
        {
            return taskDef.PremiumInvisible();
        }

        public int GetAwardGold()
        {
            return taskDef.goldAward;
        }

        public int GetAwardGem()
        {
            return taskDef.gemAward;
        }

        public long GetMaxProgress()
        {
            return taskDef.progress;
        }
    }
}
