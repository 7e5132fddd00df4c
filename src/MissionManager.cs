/*
 * Runs the game one enemy wave at a time. StartMission schedules delayed tweens that announce the
 * wave and then spawn its enemies at the start point, one per interval. KillEnemy pays out gold,
 * plus cards on boss waves. Once enemyList and addEnemyTweenList are both empty, it plays the win
 * sequence: unlocks, a level change and the next wave. LostMission, BossFight and the win path
 * each call InitialMissionData before StartMission, so the new wave reads MissionData for the
 * freshly saved level. HaltTroops and ResumeTroops pause and resume pending spawns, and progress
 * goes to SaveData and Messenger broadcasts.
 */
using DG.Tweening;
using brivario.sdk;
using DoozyUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager
{
    /// <summary>
    /// Holds one delayed spawn tween per enemy not yet spawned. Each tween removes itself when it
    /// fires, so the count is how many enemies are still to come in this wave.
    /// </summary>
    List<Tween> addEnemyTweenList = new List<Tween>();
    // ==========================【属性】
    Transform enemyStartPoint;
    Transform enemyEndPoint;
    Transform enemysContainer;
    /// <summary>
    /// Fires the UI wave announcement; killed by ClearAllTween if a wave restarts before it fires.
    /// </summary>
    Tween missionMessengerTween;
    /// <summary>
    /// Schedules the per-enemy spawn tweens after the wave delay; HaltTroops and ResumeTroops pause
    /// and play it.
    /// </summary>
    Tween addEnemyWaitTween;
    /// <summary>
    /// Runs the win sequence after the last kill. ClearAllTween does not touch it, so only
    /// ClearGameWinTween stops it.
    /// </summary>
    Tween gameWinTween;

    /// <summary>
    /// Describes the current wave (level, enemy count, elites, boss flag, enemy stats); rebuilt
    /// from the saved level by InitialMissionData.
    /// </summary>
    MissionData missionData;
    bool missionStarted;

    // ==========================【构造】
    public MissionManager(Transform enemyStartPoint, Transform enemyEndPoint, Transform enemysContainer)
    {
        this.enemyStartPoint = enemyStartPoint;
        this.enemyEndPoint = enemyEndPoint;
        this.enemysContainer = enemysContainer;
        // Must exist before StartFirstMission, because StartMission begins by clearing it through
        // ClearAllEnemy.
        enemyList = new List<Enemy>();
        InitialMissionData();
    }
    // ==========================【公共】 
    public void StartFirstMission()
    {
        // The first wave waits half the usual interval. With a MISSION_INTERVAL of 10 s, spawning
        // starts after 5 s and the announcement fires at 3.5 s (0.7 × 5).
        var delayTime = GameSettings.MISSION_INTERVAL * 0.5f;
        StartMission(delayTime, GameSettings.ENEMY_UNIT_INTERVAL);
    }
    public bool IsMissionStarted()
    {
        return missionStarted;
    }
    private void TrackLevelup(int newLevel, int currLevel, string method)
    {
        // Reports the previous level, how the level changed, a fixed "0" experience and the new
        // level as string parameters of one analytics event.
        string eventToken = "ADJUST_EVENT_TOKEN";
        var dict = new Dictionary<string, string>();
        dict.Add("lev", Convert.ToString(currLevel));
        dict.Add("method", method);
        dict.Add("get_exp", "0");
        dict.Add("aflev", Convert.ToString(newLevel));

        AnalyticsHelper.ReportAdjustEvent(eventToken, dict);
    }

    // ==========================【任务】

    //============================= 初始化任务数据
    void InitialMissionData()
    {
        missionData = null;
        // Reads SaveData.MISSION_LEVEL, so callers must write the saved level first, as BossFight
        // and the win path do.
        missionData = new MissionData(SaveData.MISSION_LEVEL.VALUE);
    }

    //============================= 开始一波任务 
    void StartMission(float delayTime, float intervalTime)
    {
        UmengSDKController.Instance.StartLevel(missionData.MissionLevel);

        // Clearing leftover enemies and tweens first lets StartMission be called from any state
        // without the old wave's spawns firing into the new one.
        ClearAllEnemy();
        ClearAllTween();
        addEnemyTweenList.Clear();
        // 在任务开始前，先广播任务开始
        var messengerTime = delayTime * 0.7f;
        missionMessengerTween = DOVirtual.DelayedCall(messengerTime, () =>
        {
            Messenger<int, bool>.Broadcast(DLEvents.UI_START_MISSION, missionData.MissionLevel, missionData.BossMission);
        }, false);

        // The halt flag is read when the wave is scheduled, so a wave started while troops are
        // halted begins with its spawn scheduling paused.
        bool halt = GameManager.Instance.HaltTroops;
        addEnemyWaitTween = DOVirtual.DelayedCall(delayTime, () =>
        {
            Messenger<string, object, object>.Broadcast("simple-trigger", "mission-start", missionData.MissionLevel, null);

            // Holds the spawn indices that become elites; each enemy index i is compared against
            // every entry.
            var eliteIndexList = DLUtils.GetRandomArray(missionData.EliteCount, 0, missionData.EnemyCount);

            // Enemy i spawns i × intervalTime after the wave delay. For 4 enemies at 1.5 s that is
            // 0, 1.5, 3 and 4.5 s.
            for (int i = 0; i < missionData.EnemyCount; i++)
            {
                bool isElite = false;
                if (missionData.EliteCount > 0)
                {
                    for (int j = 0; j < eliteIndexList.Length; j++)
                    {
                        if (i == eliteIndexList[j])
                        {
                            isElite = true;
                        }
                    }
                }

                // isElite is declared inside the loop body, so each closure keeps its own enemy's
                // flag.
                var t = DOVirtual.DelayedCall(i * intervalTime, () =>
                {
                    AddEnemy(isElite);
                }, false);
                // Removing the tween once it has fired is what lets KillEnemy treat an empty
                // addEnemyTweenList as "no more enemies to come"; without it a wave could never be
                // won.
                t.OnComplete(() =>
                {
                    addEnemyTweenList.Remove(t);
                    t = null;
                });
                addEnemyTweenList.Add(t);
                // Halt is checked again here because it may have changed during the wave delay; a
                // spawn created while halted starts paused.
                if (GameManager.Instance.HaltTroops)
                {
                    t.Pause();
                }
            }
        }, false);
        if (halt)
        {
            addEnemyWaitTween.Pause();
        }


        // The light is looked up by name each wave. If it is missing, the colour fade is skipped
        // and the rest of the wave still starts.
        var lightObject = GameObject.Find("Directional Light");
        Light light = null;
        if (lightObject)
        {
            light = lightObject.GetComponent<Light>();
        }

        // Boss战背景准备
        if (missionData.BossMission)
        {
            UIManager.PlaySound("BossMission");

            if (light != null)
            {
                // Boss waves fade the light to the boss colour over 1.2 s; normal waves fade back
                // to the normal colour.
                light.DOColor(GameSettings.LIGHT_COLOR_BOSS, 1.2f).SetUpdate(false);
            }
        }
        else
        {
            if (light != null)
            {
                light.DOColor(GameSettings.LIGHT_COLOR_NORMAL, 1.2f).SetUpdate(false);
            }
        }

        // A non-null weatherTween means an effect is still playing, so no new weather is rolled
        // until it has stopped.
        if (weatherTween == null)
        {
            // These flags force weather on set levels. Level 3 gets it before any leap. After 1, 2
            // or 3 leaps, the 1st, 2nd or 3rd level past the previous leap level gets it. If
            // GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(0) returned 50, one leap forces weather at level
            // 51.
            bool forcedBeforeLeaps = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 0 && missionData.MissionLevel == 3;
            bool forcedAfterLeap1 = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 1 &&
                missionData.MissionLevel == GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 1;
            bool forcedAfterLeap2 = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 2 &&
                missionData.MissionLevel == GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 2;
            bool forcedAfterLeap3 = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 3 &&
                missionData.MissionLevel == GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 3;


            // Weather needs a level above 2. It then occurs on a 10% roll (the integer range gives
            // 0–99, and values below 10 pass) or when a forced flag is set.
            if (missionData.MissionLevel > 2 && (UnityEngine.Random.Range(0, 100) < 10 || forcedBeforeLeaps || forcedAfterLeap1 || forcedAfterLeap2 || forcedAfterLeap3))
            {
                // Item2 of the scene code picks the effect: 1 rain, 2 motes, 3 leaves, 4 snow. Any
                // other code enables nothing but still starts the stop timer below.
                int code = GameSettings.GET_SCENE_AND_WAY_CODE().Item2;

                if (code == 1)
                {
                    VideoEffectManager.Instance.rain.gameObject.SetActive(true);
                }
                else if (code == 2)
                {
                    VideoEffectManager.Instance.motes.gameObject.SetActive(true);
                }
                else if (code == 3)
                {
                    VideoEffectManager.Instance.leaves.gameObject.SetActive(true);
                }
                else if (code == 4)
                {
                    VideoEffectManager.Instance.snow.gameObject.SetActive(true);
                }
                // Weather stops after a random 40–60 s. Clearing weatherTween lets a later wave
                // roll again.
                weatherTween = DOVirtual.DelayedCall(UnityEngine.Random.Range(40f, 60f), () =>
                {
                    // 停止天气
                    VideoEffectManager.Instance.StopAllEffects();
                    weatherTween.Kill();
                    weatherTween = null;
                });
            }
        }
    }

    /// <summary>
    /// Unlike the wave tweens, this spans waves: ClearAllTween leaves it running.
    /// </summary>
    private Tween weatherTween;
    //============================= 打boss
    public void BossFight()
    {
        // Reports the current level as failed, clears the field and the pending boss flag, then
        // moves the saved level one past the current wave and starts it with the short first-wave
        // delay.
        UmengSDKController.Instance.FailLevel(missionData.MissionLevel);

        ClearAllCurrentObject();
        // At wave 20 the saved level becomes 21, and TrackLevelup receives (21, 20).
        SaveData.MISSION_LEVEL.VALUE = missionData.MissionLevel + 1;
        TrackLevelup(SaveData.MISSION_LEVEL.VALUE, SaveData.MISSION_LEVEL.VALUE - 1, "挑战BOSS");
        InitialMissionData();
        StartMission(GameSettings.MISSION_INTERVAL * 0.5f, GameSettings.ENEMY_UNIT_INTERVAL);
    }

    //============================= 当前任务失败
    public void LostMission()
    {
        UmengSDKController.Instance.FailLevel(missionData.MissionLevel);

        // Counts losses since the last win; the win path in KillEnemy resets it to 0.
        SaveData.LOST_COUNT_FOR_UFO.VALUE++;
        ClearAllEnemy();
        GameManager.MainCamera.DOShakePosition(1f, 0.6f, 8, 20f); // 战斗失败抖动

        if (missionData.BossMission)
        {
            // The first loss at a boss stage records that stage and sets the first-time flag to 1.
            // A repeated loss at the same stage sets it to 0.
            SaveData.READY_TO_FIGHT_BOSS.VALUE = true; // 战斗失败.准备授战boos
            if (SaveData.BOSS_CHALLENGE_LOST_STAGE.VALUE != missionData.MissionLevel)
            {
                SaveData.BOSS_CHALLENGE_LOST_STAGE.VALUE = missionData.MissionLevel;
                SaveData.BOSS_CHALLENGE_LOST_FIRSTTIME.VALUE = 1;
            }
            else
            {
                SaveData.BOSS_CHALLENGE_LOST_FIRSTTIME.VALUE = 0;
            }
            Messenger<string, object, object>.Broadcast("simple-trigger", "boss-ready-cha", missionData.MissionLevel, null);
        }

        Messenger<string, object, object>.Broadcast("simple-trigger", "mission-failed", missionData.MissionLevel, null);
        var currMissionLevel = missionData.MissionLevel;
        var updateMissionLevel = currMissionLevel;
        // A loss drops the saved level by one unless the wave is level 1 or the previous level is
        // a boss level. Losing at 12 with 11 a normal level saves 11; with 11 a boss level it
        // stays 12.
        if (missionData.MissionLevel > 1 && !GameSettings.IS_BOSS_MISSION(missionData.MissionLevel - 1))
        {
            updateMissionLevel = missionData.MissionLevel - 1;
            SaveData.MISSION_LEVEL.VALUE = updateMissionLevel;
        }
        SaveData.SAVE_ALL_TO_PLAYER_PREFS();
        // Sends the old and new level, which are equal when no drop happened.
        Messenger<int, int>.Broadcast("mission-level-update", currMissionLevel, updateMissionLevel);
        Messenger<bool, bool>.Broadcast(DLEvents.UI_END_MISSION, false, missionData.BossMission);
        InitialMissionData();
        // After a loss the next wave waits the full MISSION_INTERVAL rather than the halved
        // first-wave delay.
        StartMission(GameSettings.MISSION_INTERVAL, GameSettings.ENEMY_UNIT_INTERVAL);
    }

    //============================= 添加怪物
    void AddEnemy(bool isElite)
    {
        // The prefab is loaded by the wave's EnemyCode, parented under the container and placed at
        // the start point.
        var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("enemies/enemy_" + missionData.EnemyCode), enemysContainer);
        go.layer = LayerMask.NameToLayer(GameSettings.LAYER_ENEMY);
        go.transform.position = enemyStartPoint.position;
        var enemy = go.GetComponent<Enemy>();
        if (isElite)
        {
            // Scales multiply. An elite on a boss wave ends up at 1.5 × 2 = 3 times its size, or
            // 1.5 × 2.3 = 3.45 once the saved level has reached the next leap level.
            go.transform.localScale = go.transform.localScale * 1.5f;
        }
        if (missionData.BossMission)
        {
            int currJump = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;
            if (SaveData.MISSION_LEVEL.VALUE >= GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(currJump))
            {
                go.transform.localScale = go.transform.localScale * 2.3f;
                enemy.superBossEff.SetActive(true);
            }
            else
            {
                go.transform.localScale = go.transform.localScale * 2f;
            }
        }

        // The enemy is tracked and announced to the UI before InitialEnemyData sends it toward the
        // end point.
        enemyList.Add(enemy);
        Messenger<Enemy>.Broadcast(DLEvents.UI_NEW_ENEMY, enemy);
        enemy.InitialEnemyData(enemyEndPoint, missionData.MissionLevel, missionData.GetEnemyLife(isElite), missionData.EnemySpeed, isElite, missionData.BossMission);
    }

    /// <summary>
    /// 怪物死亡时在这里统计数据
    /// </summary>
    private void OnEnemyKilled(Enemy enemy)
    {
        // The elite check comes first, so an enemy flagged both elite and boss counts only as
        // elite. Each branch increments a persistent counter and broadcasts the new total.
        if (enemy.IsElite)
        {
            int totalCount = SaveData.GetInt(SaveData.KEY_ELITE_KILLS, 0) + 1;
            SaveData.SetInt(SaveData.KEY_ELITE_KILLS, totalCount);
            Messenger<string, int, int>.Broadcast("g-kill-event", "elite", totalCount, 1);
        }
        else if (enemy.IsBoss)
        {
            int totalCount = SaveData.GetInt(SaveData.KEY_BOSS_KILLS, 0) + 1;
            SaveData.SetInt(SaveData.KEY_BOSS_KILLS, totalCount);
            Messenger<string, int, int>.Broadcast("g-kill-event", "boss", totalCount, 1);
        }
        else
        {
            int totalCount = SaveData.GetInt(SaveData.KEY_MONSTER_KILLS, 0) + 1;
            SaveData.SetInt(SaveData.KEY_MONSTER_KILLS, totalCount);
            Messenger<string, int, int>.Broadcast("g-kill-event", "monster", totalCount, 1);
        }
    }

    //============================= 击杀怪物
    public void KillEnemy(Enemy enemy)
    {
        OnEnemyKilled(enemy); // 统计击杀数量
        // Gold per drop depends on the elite and boss flags; the drop size follows the same
        // elite-before-boss order.
        var goldTotalNum = GameSettings.DROP_GOLD_VALUE(enemy.IsElite, enemy.IsBoss);

        float goldSize = GameSettings.GOLD_SIZE_VALUE_SMALL;
        if (enemy.IsElite)
        {
            goldSize = GameSettings.GOLD_SIZE_VALUE_MEDIUM;
        }
        else if (enemy.IsBoss)
        {
            goldSize = GameSettings.GOLD_SIZE_VALUE_BIG;
        }

        // With doubling on, the loop adds two gold units. The second waits 0.5 s longer before
        // auto-pick.
        var times = (SaveData.ADS_DOUBLE_COIN.VALUE || SaveData.IS_PREMIUM_USER.VALUE) ? 2 : 1; // 双倍金币或高级用户，金币双倍
        var gameManager = GameManager.Instance;
        for (int i = 0; i < times; i++)
        {
            gameManager.AddGoldUnit(goldTotalNum, goldSize, enemy.transform.position, GameSettings.GOLD_AUTO_PICK_WAIT_TIME + i * 0.5f);
        }


        // Logs the payout as times × gold, and the balance as current gold plus that payout, since
        // the drops are not yet collected.
        AnalyticsHelper.TrackAddCoin("金币", "怪物掉落", (int)(times * goldTotalNum),
            (uint)(SaveData.GOLD.GetGold() + times * goldTotalNum));
        // 掉落卡片
        if (missionData.BossMission)
        {
            // Each card dropped on a boss wave is saved unopened and spawned as a 3D icon at the
            // enemy's position.
            var cardDataList = GameSettings.DROP_CARD();
            foreach (var item in cardDataList)
            {
                item.isOpened = false; // 可以主动开卡
                SaveData.CARD.SAVE(item);
                var card3D = UnityEngine.Object.Instantiate(Resources.Load<CardIcon3D>(GameSettings.RES_CARD_ICON3D));
                card3D.InitializeCard(item, enemy.transform.position, GameSettings.CARD_AUTO_PICK_WAIT_TIME);
                card3D.transform.SetParent(GameManager.Instance.Card3DContainer);
            }
            if (cardDataList.Count > 0)
            {
                AnalyticsHelper.TrackNewItem("闯关成功", cardDataList.Count);
            }
            Messenger<List<CardsData.Data>>.Broadcast("g-cards-launch", cardDataList);
        }

        // The enemy must leave enemyList before the check below, or the last kill would never end
        // the wave.
        DeleteEnemy(enemy);

        // 如果怪全部死亡，提示怪物退散
        if (enemyList.Count == 0 && addEnemyTweenList.Count == 0)
        {
            UmengSDKController.Instance.FinishLevel(missionData.MissionLevel);

            SaveData.LOST_COUNT_FOR_UFO.VALUE = 0;

            // The win sequence completes immediately when a boss challenge is pending; otherwise
            // it waits 1.2 s. It first ramps Time.timeScale from 0 back up to its current value.
            float waitTime = (SaveData.READY_TO_FIGHT_BOSS.VALUE ? 0f : 1.2f);
            gameWinTween = DOVirtual.Float(0f, Time.timeScale, waitTime, (value) => { Time.timeScale = value; }).OnComplete(() =>
              {

                  // new merge
                    foreach (var item in GameSettings.UNLOCK_NEW_CONTAINER_MERGE_MISSION)
                    {
                        // For each unlock threshold the wave has reached, a container is added if
                        // those already unlocked beyond the new-user base count do not exceed the
                        // threshold's index. One win can unlock several. With thresholds {5, 10},
                        // a base count of 3 and a stored 3, winning wave 10 raises the count to 4,
                        // then 5.
                        var currCount = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE - GameSettings.NEW_USER_MERGE_COUNT;
                        if (missionData.MissionLevel >= item)
                        {
                            int idx = Array.IndexOf(GameSettings.UNLOCK_NEW_CONTAINER_MERGE_MISSION, item);
                            if (currCount <= idx)
                            {
                                var value = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE + 1;
                                SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE = value;
                                GameManager.Instance.CubeManager.FlushNewMergeContainer();

                                UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.Merge, CubeSetting.ColorType.yellow);
                                Messenger<string, int>.Broadcast("game-event-0", "unlock-merger", value);
                            }
                        }
                    }

                      // new turret
                      foreach (var item in GameSettings.UNLOCK_NEW_CONTAINER_TURRET_MISSION)
                      {
                          // Turret containers use the same rule as merge containers, with their
                          // own thresholds and base count.
                          var currCount = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE - GameSettings.NEW_USER_TURRET_COUNT;
                          if (missionData.MissionLevel >= item &&
                              currCount <= Array.IndexOf(GameSettings.UNLOCK_NEW_CONTAINER_TURRET_MISSION, item))
                          {
                              var value = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE + 1;
                              SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE = value;
                              GameManager.Instance.CubeManager.FlushNewTurretContainer();

                              UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.Turret, CubeSetting.ColorType.yellow);
                              Messenger<string, int>.Broadcast("game-event-0", "unlock-turret", value);
                          }
                      }

                      // new cube
                      foreach (var item in GameSettings.UNLOCK_NEW_CUBE_COLOR_MISSION)
                      {
                          // Cube colours use the unlocked count directly as the comparison. The
                          // newly unlocked colour is the ColorType at position count − 1 of
                          // Enum.GetValues.
                          var currCount = SaveData.UNLOCKED_CUBE.VALUE;
                          if (missionData.MissionLevel >= item)
                          {
                              int idx = Array.IndexOf(GameSettings.UNLOCK_NEW_CUBE_COLOR_MISSION, item);
                              if (currCount <= idx)
                              {
                                  SaveData.UNLOCKED_CUBE.VALUE = currCount + 1;
                                  var cubeColorType = (Enum.GetValues(typeof(CubeSetting.ColorType)) as CubeSetting.ColorType[])[SaveData.UNLOCKED_CUBE.VALUE - 1];
                                  UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.NewCube, cubeColorType);
                              }
                          }
                      }

                      // Sets the time scale explicitly: double speed or 1, multiplied by
                      // baseTimeScale.
                      Time.timeScale = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE ? GameSettings.DOUBLE_GAME_SPEED : 1f;
                      Time.timeScale *= GameSettings.baseTimeScale;
                      // A won boss wave clears the pending challenge. If a challenge is still
                      // pending and the next level is a boss level, the level is held and a
                      // boss-ready trigger is sent instead.
                      if (missionData.BossMission)
                      {
                          SaveData.READY_TO_FIGHT_BOSS.VALUE = false;
                      }
                      var boss_ready_challenge = SaveData.READY_TO_FIGHT_BOSS.VALUE;
                      var next_boss = GameSettings.IS_BOSS_MISSION(missionData.MissionLevel + 1);
                      if (!boss_ready_challenge || !next_boss)
                      {
                          var src = missionData.MissionLevel;
                          var dst = missionData.MissionLevel + 1;
                          SaveData.MISSION_LEVEL.VALUE = dst;
                          TrackLevelup(dst, src, "闯关成功");
                          Messenger<int, int>.Broadcast("mission-level-update", src, dst);

                          // The highest level reached is updated only when the new level exceeds
                          // it.
                          var historyMaxValue = dst;
                          if (SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE < historyMaxValue)
                          {
                              SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE = historyMaxValue;
                              UmengSDKController.Instance.SetUserMaxLevel(historyMaxValue);
                          }
                      }
                      else if (boss_ready_challenge && next_boss)
                      {
                          Messenger<string, object, object>.Broadcast("simple-trigger", "boss-ready-cha", missionData.MissionLevel, null);
                      }

                      SaveData.SAVE_ALL_TO_PLAYER_PREFS();
                      Messenger<bool, bool>.Broadcast(DLEvents.UI_END_MISSION, true, missionData.BossMission);
                      Messenger<UIMainButtons.NewTipType>.Broadcast(DLEvents.UI_NEW_TIP_SHOW, UIMainButtons.NewTipType.NewTimeMachine);
                      // The rating tip is checked 0.5 s after the win broadcasts.
                      DOVirtual.DelayedCall(0.5f, TryToShowRatingTip, false);
                      InitialMissionData();
                      StartMission(GameSettings.MISSION_INTERVAL, GameSettings.ENEMY_UNIT_INTERVAL);
                  });
            
        }
    }

    //============================= 删除怪
    public void DeleteEnemy(Enemy enemy)
    {
        // 通知ui删除
        Messenger<Enemy>.Broadcast(DLEvents.UI_DELETE_ENEMY, enemy);

        // The guard lets DeleteEnemy accept enemies that are no longer tracked, and still plays
        // their explosion.
        if (enemyList.Contains(enemy))
        {
            enemyList.Remove(enemy);
        }
        // The explosion destroys itself when it stops. Its scale is 1.1, 1.5 for elites or 2 for
        // bosses.
        var explosion = UnityEngine.Object.Instantiate(Resources.Load<ParticleSystem>(GameSettings.RES_ENEMY_EXPLOSION));
        explosion.transform.position = enemy.transform.position;
        explosion.transform.SetParent(GameManager.Instance.BulletContainer);
        ParticleSystem.MainModule particleMain = explosion.main;
        particleMain.stopAction = ParticleSystemStopAction.Destroy;
        float explosionScale = 1.1f;
        if (enemy.IsElite)
        {
            explosionScale = 1.5f;
        }
        else if (enemy.IsBoss)
        {
            explosionScale = 2f;
        }
        explosion.transform.localScale = Vector3.one * explosionScale;
        UnityEngine.Object.Destroy(enemy.gameObject);
    }

    //============================= 清空所有怪
    void ClearAllEnemy()
    {
        // Always deletes index 0, because DeleteEnemy shrinks the list on each pass.
        while (enemyList.Count > 0)
        {
            DeleteEnemy(enemyList[0]);
        }
        enemyList.Clear();
    }

    //============================= 清除计时器
    void ClearAllTween()
    {
        if (missionMessengerTween != null)
        {
            missionMessengerTween.Kill();
            missionMessengerTween = null;
        }
        if (addEnemyWaitTween != null)
        {
            addEnemyWaitTween.Kill();
            addEnemyWaitTween = null;
        }
        // Killing a tween does not run its OnComplete, so each spawn tween is removed from the
        // list here instead.
        while (addEnemyTweenList.Count > 0)
        {
            var t = addEnemyTweenList[0];
            t.Kill();
            addEnemyTweenList.Remove(t);
            t = null;
        }
    }

    /// <summary>
    /// Pauses only the spawn scheduling; enemies already on the field are not affected here.
    /// </summary>
    public void HaltTroops()
    {
        if (addEnemyWaitTween != null)
        {
            addEnemyWaitTween.Pause();
        }
        foreach (var item in addEnemyTweenList)
        {
            item.Pause();
        }
    }

    public void ResumeTroops()
    {
        if (addEnemyWaitTween != null)
        {
            addEnemyWaitTween.Play();
        }
        foreach (var item in addEnemyTweenList)
        {
            item.Play();
        }
    }

    /// <summary>
    /// 其他地方要清除怪的找这里
    /// </summary>
    public void ClearAllCurrentObject()
    {
        // Also clears the pending boss challenge. It leaves gameWinTween and weatherTween running.
        ClearAllTween();
        ClearAllEnemy();
        SaveData.READY_TO_FIGHT_BOSS.VALUE = false;
    }

    /// <summary>
    /// GameManager需要在场景重置时清除定时器，加速器
    /// </summary>
    public void ClearGameWinTween()
    {
        if (gameWinTween != null)
        {
            gameWinTween.Kill();
        }
    }

    /// <summary>
    /// The rating prompt shows after a won wave, at most once a run, until the player has rated.
    /// </summary>
    private static bool ratingTipShown;

    private void TryToShowRatingTip()
    {
        // The tip shows at most once while the static flag stays set, and only while
        // RATING_HISTORY_1 is false.
        if (!ratingTipShown && !SaveData.RATING_HISTORY_1.VALUE)
        {
            ratingTipShown = true;
            UICaller.SHOW_RATING_TIP();
        }
    }

    /// <summary>
    /// Holds every spawned enemy that is still alive. AddEnemy appends to it and DeleteEnemy
    /// removes from it.
    /// </summary>
    public List<Enemy> enemyList;
}
