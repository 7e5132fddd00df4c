// Stand-in for the Umeng game-analytics SDK: level events, printed through the collector as service "Umeng".
namespace Services
{
    public static class Umeng
    {
        public static void StartLevel(string level)
        {
            Collector.Track("Umeng", "StartLevel", "level=" + level);
        }

        public static void FailLevel(string level)
        {
            Collector.Track("Umeng", "FailLevel", "level=" + level);
        }

        public static void FinishLevel(string level)
        {
            Collector.Track("Umeng", "FinishLevel", "level=" + level);
        }

        public static void SetUserLevel(int level)
        {
            Collector.Track("Umeng", "SetUserLevel", "level=" + level);
        }
    }
}
