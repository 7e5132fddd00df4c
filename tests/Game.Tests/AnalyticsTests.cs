using System;
using System.Linq;
using brivario.sdk;
using brivario.sdk.adjust;
using Play;
using SimpleJSON;
using Xunit;

namespace Game.Tests
{
    /// <summary>Analytics and the SDK layer, seen in the collectors' `[analytics]` lines.</summary>
    public class AnalyticsTests
    {
        /// <summary>Runs the actions and returns the `[analytics]` lines they printed.</summary>
        static string[] Tracked(params string[] actions)
        {
            return Tracked(() => Scripts.Do(actions));
        }

        /// <summary>Runs the call and returns the `[analytics]` lines it printed.</summary>
        static string[] Tracked(Action call)
        {
            return Scripts.Printed(call).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("[analytics] ")).ToArray();
        }

        /// <summary>A tutorial cube bought; the line of the gold spent names the gold left.</summary>
        static void BuyACube()
        {
            string[] lines = Tracked(Scripts.Buy, "wait 1");
            Assert.Equal("[analytics] Adjust ex28sw currency_type=金币&method=购买方块&amount=4&coin_amount=" + SaveData.GOLD.GetGold(), lines[0]);
        }

        /// <summary>The tutorial's board steps: two cubes merged onto the turret slot, twice; the first wave starts.</summary>
        static void PlaceTheTurret()
        {
            foreach (string turn in new[] { "", "2" })
            {
                BuyACube();
                BuyACube();
                Assert.Contains("[analytics] Adjust 8a1vrk guide_name=合并方块" + turn,
                    Tracked(Scripts.Merge, "wait 1"));
                Host.Do(Scripts.ToTurret);
                Host.Do("wait 1");
            }
        }

        /// <summary>Adjust starts as it is registered; the start-up resume reaches the services in registration order, once.</summary>
        [Fact]
        public void LifecycleOrder()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                string[] lines = Tracked("wait 2");
                Assert.Equal(new[]
                {
                    "[analytics] Adjust start appToken=YOUR_ADJUST_APP_TOKEN",
                    "[analytics] Adjust resume",
                    "[analytics] TTAppLog resume",
                }, lines.Take(3));
                Assert.DoesNotContain(lines.Skip(3), l => l.EndsWith(" pause") || l.EndsWith(" resume"));
            });
        }

        /// <summary>
        /// Boot, the tutorial's board steps and the first wave, then waves up to the first lost one: the start-up,
        /// the gold, the guide and level events, and Umeng's levels.
        /// </summary>
        [Fact]
        public void Tracking()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                string[] boot = Tracked("wait 5");
                Assert.Contains("[analytics] Adjust YOUR_ADJUST_EVENT_TOKEN lev=1", boot);
                string[] startUp =
                {
                    "[analytics] TTAppLog init appId=YOUR_BU_APP_ID",
                    "[analytics] BUAD init appId=YOUR_BU_APP_ID",
                    "[analytics] BUAD preload interstitial",
                    "[analytics] BUAD preload rewarded",
                };
                int at = Array.IndexOf(boot, startUp[0]);
                Assert.Equal(startUp, boot.Skip(at).Take(4));
                Assert.Contains("[analytics] Umeng SetUserLevel level=1", boot);

                string[] wave = Tracked(() =>
                {
                    PlaceTheTurret();
                    Host.Do("wait 40");
                });
                Assert.Equal(2, SaveData.MISSION_LEVEL.VALUE);
                int kills = SaveData.GetInt("exmonster_kills", 0) + SaveData.GetInt("exelite_kills", 0) + SaveData.GetInt("exboss_kills", 0);
                Assert.True(kills > 0);
                Assert.Equal(kills, wave.Count(l => l.StartsWith("[analytics] Adjust b1gl1i currency_type=金币&get_from=怪物掉落&amount=")));
                Assert.Contains("[analytics] Adjust ADJUST_EVENT_TOKEN lev=1&method=闯关成功&get_exp=0&aflev=2", wave);

                string[] played = wave.Concat(Tracked(() =>
                {
                    // The tutorial holds the next wave until the turret is moved.
                    Host.Do(Scripts.MoveTurret);
                    Scripts.WaitFor(() => SaveData.LOST_COUNT_FOR_UFO.VALUE != 0, 600, 10);
                })).ToArray();

                int lost = SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE;
                Assert.Equal(1, SaveData.LOST_COUNT_FOR_UFO.VALUE);
                Assert.Equal(lost - 1, SaveData.MISSION_LEVEL.VALUE);
                string[] umeng = played.Where(l => l.StartsWith("[analytics] Umeng ")).ToArray();
                var expected = Enumerable.Range(1, lost - 1).SelectMany(n => new[]
                {
                    "[analytics] Umeng StartLevel level=" + n,
                    "[analytics] Umeng FinishLevel level=" + n,
                    "[analytics] Umeng SetUserLevel level=" + (n + 1),
                }).Concat(new[]
                {
                    "[analytics] Umeng StartLevel level=" + lost,
                    "[analytics] Umeng FailLevel level=" + lost,
                    "[analytics] Umeng StartLevel level=" + (lost - 1),
                });
                Assert.Equal(expected, umeng);
            });
        }

        /// <summary>Rule: a named service gets the event alone, no name reaches every service, an unknown name none.</summary>
        [Fact]
        public void UnknownServiceReachesNone()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                Host.Do("wait 2");
                SdkController sdk = SdkController.Instance;

                Assert.Empty(Tracked(() => sdk.TrackEvent("e1", "d", "nosuch")));
                Assert.Empty(Tracked(() => sdk.TrackEventByJson("e2", new ArgAdPosition { ad_position = "p" }, "nosuch")));
                Assert.Empty(Tracked(() => sdk.TrackEventBySimpleJson("e3", new JSONObject(), "nosuch")));

                Assert.Equal(new[] { "[analytics] TTAppLog e1 d" }, Tracked(() => sdk.TrackEvent("e1", "d", "ttapplog")));
                Assert.Equal(new[] { "[analytics] Adjust e2 ad_position=p" },
                    Tracked(() => sdk.TrackEventByJson("e2", new ArgAdPosition { ad_position = "p" }, "adjust")));
                string[] both = Tracked(() => sdk.TrackEventByJson("e2", new ArgAdPosition { ad_position = "p" }, null));
                Assert.Equal(2, both.Length);
                Assert.Equal("[analytics] Adjust e2 ad_position=p", both[0]);
                Assert.StartsWith("[analytics] TTAppLog e2 {", both[1]);
                Assert.Contains("ad_position", both[1]);
            });
        }

        /// <summary>Rule: a repeated pause (and a repeated resume) reaches each service once.</summary>
        [Fact]
        public void RepeatedPauseReachesServicesOnce()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                Host.Do("wait 2");
                Assert.Equal(new[] { "[analytics] Adjust pause", "[analytics] TTAppLog pause" }, Tracked("pause", "pause", "wait 1", "pause"));
                Assert.Equal(new[] { "[analytics] Adjust resume", "[analytics] TTAppLog resume" }, Tracked("resume", "resume"));
            });
        }
    }
}
