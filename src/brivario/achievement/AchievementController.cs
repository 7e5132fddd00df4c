/*
 * Tracks achievement and daily-task progress from game events and persists it through SaveData.
 * InitAchievements loads the CSV definitions, rebuilds each achievement's state from lifetime
 * counters, and draws or reloads today's three tasks. Only then does it subscribe to the Messenger
 * events. Each handler turns its event into a cond/target pair with optional color, type and
 * quality arguments. For achievements it passes an absolute progress value; for tasks it bumps a
 * per-day SaveData counter first. ExecuteCond and ExecuteCondTask match those pairs against
 * unfinished entries and broadcast "progress" or "accomplish" state messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;
using UnityEngine;
using QuickEngine.Extensions;

namespace brivario.achievement {
    /**
     * Achievements and taskes are independent to avoid dependencies between achievements.
     */
    public class AchievementController : DLSingleton<AchievementController> {
        /// <summary>
        /// Callback run for each matched achievement after its progress is overwritten, receiving
        /// the new value, whether it was accomplished before, and its previous progress.
        /// </summary>
        protected delegate void CondExecute(Achievement ac, long num, bool wasAccomplished, long prevPro);
        protected delegate void CondExecuteTask(Task task, long num, bool wasAccomplished, long prevPro);
        /// <summary>
        /// Loaded once by ImportConfig; InitAchieveStates builds one Achievement per definition in
        /// file order.
        /// </summary>
        protected AchievementDef[] achDefs = null;
        protected List<Achievement> achievements;
        /// <summary>
        /// Set at the start of InitAchievements and never cleared; InitAchieveStates,
        /// InitTaskState, ReplaceInvisibleTask and CountAccomplished all do nothing until it is
        /// true.
        /// </summary>
        protected bool isInited = false;

        /// <summary>
        /// Full task pool; InitTaskState draws today's three tasks from it and ReplaceInvisibleTask
        /// draws replacements.
        /// </summary>
        protected TaskDef[] taskDefs = null;
        protected List<Task> dailyTaskes;
		/// <summary>
		/// Day the current task list was drawn, compared with the unbiased clock to detect a day
		/// change.
		/// </summary>
		protected DateTime taskDate;
        /// <summary>
        /// Set after the first completed InitTaskState; with it set, a call on the same day returns
        /// early and keeps in-memory progress.
        /// </summary>
        protected bool dailyTaskInited = false;
		protected const string TAG = "AchievementController";

        /// <summary>
        /// Only the lists and definitions are prepared here; event listeners are attached later by
        /// InitAchievements, so events before that call are not counted.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            achievements = new List<Achievement>();
			dailyTaskes = new List<Task>();
			ImportConfig();
        }

        protected override void OnDestroy() {
            // Mirrors the six AddListener calls in InitAchievements so handlers are not invoked on
            // a destroyed object.
            Messenger<string, int>.RemoveListener("game-event-0", OnGameSignal);
            Messenger<string, int, int>.RemoveListener("g-kill-event", OnKillEvent);
            Messenger<int>.RemoveListener("g-add-gem", OnAddGem);
            Messenger<int>.RemoveListener("g-add-gold", OnAddGold);
            Messenger<UpgradeData.UpgradeDataType, int>.RemoveListener("g-store-upgrade", OnCrystalUpgrade);
            Messenger<CardsData.CardType, CardsData.Quality>.RemoveListener("g-open-card", OnOpenCard);
            base.OnDestroy();
        }

        void OnApplicationPause(bool pauseStatus) {
            Debug.LogFormat("AchievementController.OnApplicationPause {0}", pauseStatus);
            // Runs on resume only (pauseStatus false), so a day that changed while the app was in
            // the background triggers a fresh task draw, and premium-hidden tasks are swapped out
            // again.
            if(!pauseStatus) {
                InitTaskState();
                ReplaceInvisibleTask();
            }
        }

        protected void ImportConfig() {
            // Both loads are guarded by null checks, so the calls from Awake and InitAchievements
            // read each resource at most once.
            if(null == achDefs) {
                TextAsset config = Resources.Load<TextAsset>("data/achievements");
                achDefs = CSVSerializer.Deserialize<AchievementDef>(config.text);
                Debug.LogFormat("Load achieve config: {0}", achDefs.Length);
            }

            if(null == taskDefs) {
                TextAsset cfg = Resources.Load<TextAsset>("data/taskes");
                taskDefs = CSVSerializer.Deserialize<TaskDef>(cfg.text);
                Debug.LogFormat("Load task config: {0}", taskDefs.Length);
            }
        }

        #region SIGNNAL_CALLBACKS
        /// <summary>
        /// The new level is absolute progress for "upgrade" achievements; crystal colors go in the
        /// argColor slot so only achievements with that color (or no color) match.
        /// </summary>
        void OnCrystalUpgrade(UpgradeData.UpgradeDataType utype, int newLevel) {
            switch(utype) {
                case UpgradeData.UpgradeDataType.YellowCrystal:
                    CondExec("upgrade", newLevel, "crystal", "yellow");                    
                    break;

                case UpgradeData.UpgradeDataType.RedCrystal:
                    CondExec("upgrade", newLevel, "crystal", "red");                    
                    break;

                case UpgradeData.UpgradeDataType.GreenCrystal:
                    CondExec("upgrade", newLevel, "crystal", "green");
                    break;

                case UpgradeData.UpgradeDataType.BlueCrystal:
                    CondExec("upgrade", newLevel, "crystal", "blue");                    
                    break;

                case UpgradeData.UpgradeDataType.CubeCrater:
                    // The cube crater maps to target "cubemaker" with no color, matching
                    // InitAcUpgrade's reading of the same level.
                    CondExec("upgrade", newLevel, "cubemaker");
                    break;
            }
        }

        void OnOpenCard(CardsData.CardType ct, CardsData.Quality cq) {
            string strType;
            // Either conversion leaves its string null for an unmapped enum, and the event is then
            // dropped.
            AchievementDef.CardTypeToString(ct, out strType);
            string strQuality;
            AchievementDef.CardQualityToString(cq, out strQuality);
            if(null == strType || null == strQuality) {
				return;
			}
            // Progress is the owned count of this exact type and quality, not an increment; wider
            // card achievements only match if their own argType/argQuality are empty.
            int numCards = GetCardsNum(ct, cq);
            CondExec("collect", numCards, "card", argType: strType, argQuality: strQuality);
        }

        void OnGemNumChanged(bool showTip, int delta, int currNum) {
        }

        void OnAddGem(int delta) {
            // Only gains count; a non-positive delta leaves the lifetime sum untouched. Example:
            // stored sum 120, delta 30 gives 150, which is saved and sent as progress.
            if(delta > 0) {
                long num = SaveData.GetLong(SaveData.IKEY_GEM_SUM) + delta;
                SaveData.SetLong(SaveData.IKEY_GEM_SUM, num);
                CondExec("collect", num, "gem");
            }
        }

        void OnAddGold(int delta) {
            if(delta > 0) {
                long num = SaveData.GetLong(SaveData.IKEY_GOLD_SUM) + delta;
                SaveData.SetLong(SaveData.IKEY_GOLD_SUM, num);
                CondExec("collect", num, "gold");
            }
        }

        void OnLessGold(uint delta, bool showTip, uint currNum) {
        }

        /// <summary>
        /// For each case, n is the running total passed to achievements, while the daily counter is
        /// incremented by one per signal and passed to tasks.
        /// </summary>
        void OnGameSignal(string name, int n) {            
            switch(name) {
                case "mergecube": {
                    CondExec("merge", n, "cube");
                    // Merging can raise the highest cube level, so the current max level is
                    // re-sent as "upgrade" progress.
                    CondExec("upgrade", DLSingleton<GameManager>.Instance.CubeManager.GetCubeMaxLevel(), "cube");  // make sure sending upgrade
                    long num = SaveData.GetLong(SaveData.IKEY_MERGE_CUBE_DAILY) + 1;
                    SaveData.SetLong(SaveData.IKEY_MERGE_CUBE_DAILY, num);
                    CondExecTask("merge", num, "cube");
                    break;
                }
                case "buycube": {
                    CondExec("buy", n, "cube");
                    // Buying can also yield a higher-level cube, so upgrade progress is refreshed
                    // here too.
                    CondExec("upgrade", DLSingleton<GameManager>.Instance.CubeManager.GetCubeMaxLevel(), "cube");  // make sure sending upgrade
                    long num = SaveData.GetLong(SaveData.IKEY_BUY_CUBE_DAILY) + 1;
                    SaveData.SetLong(SaveData.IKEY_BUY_CUBE_DAILY, num);
                    CondExecTask("buy", num, "cube");
                    break;
                }

                case "clickufo":
                    CondExec("click", n, "ufo");
                    {
                        long num = SaveData.GetLong(SaveData.IKEY_CLICK_UFO_DAILY) + 1;
                        SaveData.SetLong(SaveData.IKEY_CLICK_UFO_DAILY, num);
                        CondExecTask("click", num, "ufo");
                    }
                    break;

                case "watch-ad":
                    CondExec("watch", n, "ad");
                    {
                        long num = SaveData.GetLong(SaveData.IKEY_WATCH_AD_DAILY) + 1;
                        SaveData.SetLong(SaveData.IKEY_WATCH_AD_DAILY, num);
                        CondExecTask("watch", num, "ad");
                    }
                    break;

                case "active-speedx2":
                    CondExec("use_function", n, "speedx2");
                    {
                        long num = SaveData.GetLong(SaveData.IKEY_ACTIVE_SPEEDX2_DAILY) + 1;
                        SaveData.SetLong(SaveData.IKEY_ACTIVE_SPEEDX2_DAILY, num);
                        CondExecTask("use_function", num, "speedx2");
                    }
                    break;

                case "active-automerge": {
                    CondExec("use_function", n, "automerge");
                    long num = SaveData.GetLong(SaveData.IKEY_ACTIVE_AUTOMERGE_DAILY) + 1;
                    SaveData.SetLong(SaveData.IKEY_ACTIVE_AUTOMERGE_DAILY, num);
                    CondExecTask("use_function", num, "automerge");
                    break;
                }

				// Unlock signals feed only achievements; these conditions have no daily counter in
				// GetTaskSaveKey.
				case "unlock-merger":
					CondExec("unlock", n, "cubeblock");
					break;

				case "unlock-turret":
					CondExec("unlock", n, "turretblock");
					break;

				case "timeleap": {
					// Progress comes from the saved time-leap count rather than n, and target is
					// null, so only definitions with a null target match.
					CondExec("newworld", SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE, null);
					break;
				}
            }
        }

        void OnKillEvent(string killType, int total, int extra) {
            // Stays -1 for an unrecognized kill type, which skips the daily-task update below.
            int key = -1;
            string strTarget = null;
            if("monster" == killType) {
                strTarget = "monster";
                // total is the lifetime kill count for this type; the daily counter below advances
                // by one per event.
                CondExec("kill", total, strTarget);
                key = SaveData.IKEY_MONSTER_KILL_DAILY;

            } else if("elite" == killType) {
                strTarget = "elite";
                CondExec("kill", total, strTarget);
                key = SaveData.IKEY_ELITE_KILL_DAILY;

            } else if("boss" == killType) {
                strTarget = "boss";
                CondExec("kill", total, strTarget);
                key = SaveData.IKEY_BOSS_KILL_DAILY;
            }

            // The daily keys are assumed positive, matching the key > 0 checks in the task code.
            if(key > 0) {
                long dailyKills = 1 + SaveData.GetLong(key);
                SaveData.SetLong(key, dailyKills);
                CondExecTask("kill", dailyKills, strTarget);
            }
        }
        #endregion

        void ValidateCond(string cond) {
            if(!AchievementDef.IsValidCond(cond)) {
                Debug.LogErrorFormat("Invalide achivement cond: {0}", cond);
            }
        }

        /// <summary>
        /// Progress is overwritten with num rather than added, so callers must pass cumulative
        /// values. A definition field that is null or "" acts as a wildcard; a set field must equal
        /// the argument exactly.
        /// </summary>
        protected void ExecuteCond(string cond, CondExecute exec, string target, long num,
				string argColor = null, string argType = null, string argQuality = null) {
			if(null == exec) {
				return;
			}
			for(int i = 0, N = achievements.Count; i < N; ++i) {
				Achievement ac = achievements[i];
				if(ac.acDef.cond != cond) continue;
				// Rewarded and already accomplished entries are never touched again, so a finished
				// achievement keeps its progress until OnCollectAward moves it to the next phase.
				if(ac.rewarded || ac.accomplished) continue;
				if(ac.acDef.target != target) continue;
				if(ac.acDef.argColor != null && "" != ac.acDef.argColor && ac.acDef.argColor != argColor) continue;
				if(ac.acDef.argType != null && "" != ac.acDef.argType && ac.acDef.argType != argType) continue;
				if(ac.acDef.argQuality != null && "" != ac.acDef.argQuality && ac.acDef.argQuality != argQuality) continue;
				// done filtering.
				long prevNum = ac.progressNum;
				bool wasAccomplished = ac.accomplished;
				ac.progressNum = num;
				// Example: max 100 and prior progress 80; num 100 sets accomplished, and the
				// callback gets wasAccomplished false and prevNum 80.
				long maxProgress = ac.GetMaxProgress();
				if(0 == maxProgress || maxProgress <= num) {	// 0 for infinite trophy
					ac.accomplished = true;
				}
				exec(achievements[i], num, wasAccomplished, prevNum);
			}
		}

		/// <summary>
		/// Validates cond before filtering; an unknown cond is logged and ignored rather than
		/// matching nothing silently.
		/// </summary>
		protected void CondExec(string cond, long currProgress, string target,
				string argColor = null, string argType = null, string argQuality = null) {			
			if(!AchievementDef.IsValidCond(cond)) {
				Debug.LogErrorFormat("CondExec>> Invalid cond: {0}", cond);
				return;
			}
			ExecuteCond(
				cond,
				(ac, num_, wasAccomplished, prevPro) => {
					// Because accomplished entries were filtered out, wasAccomplished is false
					// here, so "accomplish" is broadcast on the call that reaches the max and
					// "progress" on every other matching call.
					if(ac.accomplished) {
						if(ac.accomplished != wasAccomplished) {
							Messenger<Achievement, string>.Broadcast("g-achi-state", ac, "accomplish");
						}
					} else {
						Messenger<Achievement, string>.Broadcast("g-achi-state", ac, "progress");
					}
				},
				target,
				currProgress,
				argColor,
				argType,
				argQuality
			);
		}

		// Task

        protected void ExecuteCondTask(string cond, CondExecuteTask exec, string target, long num,
				string argColor = null, string argType = null, string argQuality = null) {
			if(null == exec) {
				return;
			}
			// Same matching and overwrite rules as ExecuteCond, applied to today's tasks, with num
			// being a daily counter value.
			for(int i = 0, N = dailyTaskes.Count; i < N; ++i) {
				Task task = dailyTaskes[i];
				TaskDef taskDef = task.taskDef;
				if(taskDef.cond != cond) continue;
				if(task.rewarded || task.accomplished) continue;
				if(taskDef.target != target) continue;
				if(taskDef.argColor != null && "" != taskDef.argColor && taskDef.argColor != argColor) continue;
				if(taskDef.argType != null && "" != taskDef.argType && taskDef.argType != argType) continue;
				if(taskDef.argQuality != null && "" != taskDef.argQuality && taskDef.argQuality != argQuality) continue;
				// done filtering.
				bool wasAccomplished = task.accomplished;
				long prevNum = task.progressNum;
				task.progressNum = num;
				long maxProgress = task.GetMaxProgress();
				if(0 == maxProgress || maxProgress <= num) {	// 0 for infinite trophy
					task.accomplished = true;
				}
				exec(task, num, wasAccomplished, prevNum);
			}
		}

		protected void CondExecTask(string cond, long currProgress, string target,
				string argColor = null, string argType = null, string argQuality = null) {
			// Task conditions are checked against the achievement condition list.
			if(!AchievementDef.IsValidCond(cond)) {
				Debug.LogErrorFormat("CondExec>> Invalid cond: {0}", cond);
				return;
			}
			ExecuteCondTask(
				cond,
				(task, num_, wasAccomplished, prevPro) => {
					if(task.accomplished) {
						if(task.accomplished != wasAccomplished) {
							Messenger<Task, string>.Broadcast("g-task-state", task, "accomplish");
						}
					} else {
						Messenger<Task, string>.Broadcast("g-task-state", task, "progress");
					}
				},
				target,
				currProgress,
				argColor,
				argType,
				argQuality
			);
		}

		#region public
		/// <summary>
		/// Returns the live list, not a copy, so callers see later redraws and replacements.
		/// </summary>
		public List<Task> GetDailyTaskes() {
			return dailyTaskes;
		}

        public TaskDef FindTaskDef(int taskId) {
            // Linear scan returning the first definition with this id, or null when none matches
            // or definitions are not loaded.
            if(null != taskDefs) {
                foreach(TaskDef tf in taskDefs) {
                    if(taskId == tf.id) {
                        return tf;
                    }
                }
            }
            return null;
        }

		// for diagnosis
		public Achievement FindAchievement(int acId) {
			// Returns null for an unknown id.
			foreach(Achievement ac in achievements) {
				if(ac.acDef.id == acId) {
					return ac;
				}
			}
			return null;
		}

		public List<Achievement> GetSortedAchievements() {
			// Sorts a copy so the internal order, which matches achDefs and is relied on nowhere
			// else, stays unchanged.
			List<Achievement> acs = new List<Achievement>(achievements);
			acs.Sort((a, b) => {
				// Ascending visualOrder; subtraction is used as the comparison result.
				return a.acDef.visualOrder - b.acDef.visualOrder;
			});
			return acs;
		}

		/// <summary>
		/// Counts rewards ready to collect: visible, accomplished, unrewarded achievements plus
		/// accomplished, unrewarded tasks; returns 0 before initialization.
		/// </summary>
		public int CountAccomplished() {
			int n = 0;
			if(isInited) {
				foreach(Achievement ac in achievements) {
					if(!ac.invisible && ac.accomplished && !ac.rewarded) {
						++n;
					}
				}
				foreach(Task task in dailyTaskes) {
					if(task.accomplished && !task.rewarded) {
						++n;
					}
				}
			}
			return n;
		}

		public void InitAchievements() {
			if(isInited) {
				return;
			}
			// Set before the Init calls because each of them aborts unless isInited is already
			// true.
			isInited = true;
			Debug.LogFormat("InitAchievements", achDefs);
			ImportConfig();
			InitAchieveStates();
			// Task state is built before listeners are attached so incoming events find today's
			// tasks already in dailyTaskes.
			InitTaskState();
			ReplaceInvisibleTask();
			Messenger<string, int>.AddListener("game-event-0", OnGameSignal);
			Messenger<string, int, int>.AddListener("g-kill-event", OnKillEvent);
			Messenger<int>.AddListener("g-add-gem", OnAddGem);
			Messenger<int>.AddListener("g-add-gold", OnAddGold);
			Messenger<UpgradeData.UpgradeDataType, int>.AddListener("g-store-upgrade", OnCrystalUpgrade);
			Messenger<CardsData.CardType, CardsData.Quality>.AddListener("g-open-card", OnOpenCard);
			// Announces initialization only after all state is loaded and listeners are in place.
			Messenger<string>.Broadcast("g-ach-signal", "init");
		}

        public void InitAchieveStates() {
			if(!isInited) {
				Debug.Log("InitAchieveStates>> abort not inited.");
				return;
			}
			// Rebuilds every achievement from scratch, so calling this again discards in-memory
			// progress and re-reads it from saved counters.
			bool isPremium = SaveData.IS_PREMIUM_USER.VALUE;
			achievements.Clear();
			for(int i = 0, N = achDefs.Length; i < N; ++i) {
				Achievement ac = new Achievement();
				ac.acDef = achDefs[i];
				int state = SaveData.GetAchievementState(ac.acDef.id);
				// Only the rewarded bit is restored from saved state; accomplished is recomputed
				// from the current progress below.
				if((state & Achievement.STATE_REWARDED) != 0) {
					ac.rewarded = true;
				}
				// The saved phase is set before progress is read, since GetMaxProgress and the
				// Init* readers work on this achievement object.
				ac.phase = SaveData.GetAchievementPhase(ac.acDef.id);
				UpdateAchievementState(ac);
				long maxPro = ac.GetMaxProgress();
				if(ac.progressNum >= maxPro) {
					ac.accomplished = true;
				}
				// Premium users have some achievements hidden; hidden ones are excluded from
				// CountAccomplished.
				if(isPremium && ac.PremiumInvisible()) {
					ac.invisible = true;
				}
				achievements.Add(ac);
			}
		}

        #region Task		
        /**
         * must be inited before global events comming
         */
		public void InitTaskState() {
			if(!isInited) {
				Debug.Log("InitTaskState>> abort not inited.");
				return;
			}
			// The date comes from the unbiased clock, so changing the device clock does not roll
			// tasks over.
			DateTime now = GetCurrentDate();
			Debug.LogFormat("InitTaskState>> Today: {0}", now);

			bool isDirty = false;
			// No saved start date means tasks were never drawn; this enables first-round-only
			// tasks below.
			bool firstRound = !SaveData.ContainsData(SaveData.IKEY_DAILYTASK_START_DATE);
			if(firstRound) {
				taskDate = now;
				SaveData.SetLong(SaveData.IKEY_DAILYTASK_START_DATE, taskDate.ToBinary());
				isDirty = true;
				Debug.Log("InitTaskState>> first round");

			} else {	// not first time turn on the game
				// The start date is stored as DateTime.ToBinary and read back with FromBinary.
				taskDate = DateTime.FromBinary(SaveData.GetLong(SaveData.IKEY_DAILYTASK_START_DATE));
				
				// A different calendar day marks the list dirty and records today as the new start
				// date before redrawing.
				if(!now.IsSameDay(taskDate)) {
					Debug.LogFormat("InitTaskState>> diff date: {0} vs {1}", now, taskDate);
					isDirty = true;
					taskDate = now;
					SaveData.SetLong(SaveData.IKEY_DAILYTASK_START_DATE, taskDate.ToBinary());
				} else {
					Debug.Log("InitTaskState>> same date, skipped.");
				}
			}						

			if(!isDirty && dailyTaskInited) {	// fast path, running in background and the timer is in time
				Debug.Log("InitTaskState>> quit no dirty");
				return;
			}

			dailyTaskes.Clear();
			// Same day: restore the saved list, which must hold exactly three ids and three state
			// words; any mismatch or unknown id forces a redraw.
			if(!isDirty) {
				
				int[] tks = SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_LIST);
				int[] tksState = SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_STATE);
				if(tks.Length != 3 || tksState.Length != 3) {
					Debug.LogFormat("InitTaskState>> invalid saving");
					isDirty = true;
				} else {
					for(int i = 0; i < tks.Length; ++i) {
						TaskDef tf = AchievementController.Instance.FindTaskDef(tks[i]);
						if(null != tf) {
							Task at = new Task();
							at.taskDef = tf;
							int state = tksState[i];
							// Bit 1 of a saved task state word means rewarded, the bit
							// AppendTaskState is expected to set.
							if((state & 1) != 0) {
								at.rewarded = true;					
							}
							dailyTaskes.Add(at);

						} else {
							Debug.LogFormat("InitTaskState>> invalid task id: {0}", tks[i]);
							isDirty = true;
							// Partially restored tasks are dropped so the redraw starts from an
							// empty list.
							dailyTaskes.Clear();
							break;
						}
					}
				}
			}			

			if(isDirty) {
				// check the fixed taskes
				List<TaskDef> rests = new List<TaskDef>(taskDefs);
				// Scans definitions from the end, taking permanent tasks and, on the first round,
				// first-round tasks, up to three; taken definitions leave the pool so the random
				// fill cannot repeat them.
				for(int i = rests.Count - 1; i >= 0 && dailyTaskes.Count < 3; --i) {
					TaskDef tf = rests[i];
					if(1 == tf.permanent || (firstRound && 1 == tf.firstRound)) {	// fixed taskes
						Task ta = new Task();
						ta.taskDef = tf;
						dailyTaskes.Add(ta);
						rests.RemoveAt(i);
					}
				}

				// Fills the remaining slots by random picks without replacement from the pool left
				// after the fixed tasks.
				while(dailyTaskes.Count < 3 && dailyTaskes.Count > 0) {
					int idx = UnityEngine.Random.Range(0, rests.Count);
					Task ta = new Task();
					ta.taskDef = rests[idx];
					dailyTaskes.Add(ta);
					rests.RemoveAt(idx);
				}

				// reorder resolve the fixed position at first
				for(int i = 0; i < dailyTaskes.Count;) {
					TaskDef tf = dailyTaskes[i].taskDef;
					if(tf.fixedPosition > 0 && (tf.fixedPosition-1) != i && tf.fixedPosition <= dailyTaskes.Count) {
						Task temp = dailyTaskes[tf.fixedPosition-1];
						dailyTaskes[tf.fixedPosition-1] = dailyTaskes[i];
						dailyTaskes[i] = temp;
					} else {
						++i;
					}
				}

				// The new list is saved with all state words cleared, so rewards from the previous
				// day do not carry over.
				int[] tks = new int[dailyTaskes.Count];
				int[] tksState = new int[dailyTaskes.Count];
				for(int i = 0; i < dailyTaskes.Count; ++i) {
					tks[i] = dailyTaskes[i].taskDef.id;
					tksState[i] = 0;
				}
				SaveData.SetIntArray(SaveData.IKEY_CURR_TASK_LIST, tks);
				SaveData.SetIntArray(SaveData.IKEY_CURR_TASK_STATE, tksState);
				// A new draw starts the day's free UFO count again; a load from save keeps it.
				SaveData.FREE_UFO_AMOUNT_PER_DAY.VALUE = 0;

				// reset save key if exist
				foreach(Task ta in dailyTaskes) {
					int key = GetTaskSaveKey(ta);
					if(key > 0) {
						SaveData.SetLong(key, 0);
					}
				}
			}

			// Runs on both restore and redraw: progress is read from the daily counters and
			// accomplished is recomputed. A task with no save key keeps progress 0.
			foreach(Task ta in dailyTaskes) {
				UpdateTaskState(ta);
				long maxPro = ta.GetMaxProgress();
				if(ta.progressNum >= maxPro) {
					ta.accomplished = true;

				} else {
					ta.accomplished = false;
				}
			}

			dailyTaskInited = true;
		}

		public void ReplaceInvisibleTask() {
			if(!isInited) {
				Debug.Log("ReplaceInvisibleTask>> abort not inited.");
				return;
			}
			// Only premium users have tasks replaced, and at most one, the first hidden task among
			// the first three slots, per call.
			if(!SaveData.IS_PREMIUM_USER.VALUE) {
				return;
			}
			int idx = -1;
			for(int i = 0; i < 3 && i < dailyTaskes.Count; ++i) {
				if(dailyTaskes[i].PremiumInvisible()) {
					idx = i;
					break;
				}
			}
			if(-1 == idx) {
				return;
			}
			// Candidates exclude every current task and every premium-hidden definition, so the
			// replacement neither duplicates nor is hidden.
			List<TaskDef> restTasks = new List<TaskDef>(taskDefs);
			foreach(Task ta in dailyTaskes) {
				if(restTasks.Contains(ta.taskDef)) {
					restTasks.Remove(ta.taskDef);
				}
			}
			for(int i = restTasks.Count - 1; i >= 0; --i) {
				if(restTasks[i].PremiumInvisible()) {
					restTasks.RemoveAt(i);
				}
			}
			Task newTask = new Task();
			newTask.taskDef = restTasks[UnityEngine.Random.Range(0, restTasks.Count)];
			dailyTaskes[idx] = newTask;
			// The saved list is patched at the same index, and its state word and daily counter
			// are cleared so the new task starts fresh.
			int[] tks = SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_LIST);
			int[] tksState = SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_STATE);
			tks[idx] = newTask.taskDef.id;
			tksState[idx] = 0;
			SaveData.SetIntArray(SaveData.IKEY_CURR_TASK_LIST, tks);
			SaveData.SetIntArray(SaveData.IKEY_CURR_TASK_STATE, tksState);

			int key = GetTaskSaveKey(newTask);
			if(key > 0) {
				SaveData.SetLong(key, 0);
			}
		}

        /// <summary>
        /// Progress comes only from the daily counter; conditions without a counter are logged as
        /// errors and keep their existing progress.
        /// </summary>
        protected void UpdateTaskState(Task task) {
            int key = GetTaskSaveKey(task);
            if(key > 0) {
                long num = SaveData.GetLong(key);
                task.progressNum = num;
            } else {
                Debug.LogErrorFormat("UpdateTaskState: invalid savekey: {0}", task.taskDef.cond);
            }
        }

        /// <summary>
        /// Maps cond and target to the SaveData key of the per-day counter that the event handlers
        /// increment; returns -1 when no daily counter exists, and callers test key &gt; 0.
        /// </summary>
        protected int GetTaskSaveKey(Task task) {            
            switch(task.taskDef.cond) {
                case "kill":
                    switch(task.taskDef.target) {
                        case "monster":
						return SaveData.IKEY_MONSTER_KILL_DAILY;
                        case "elite":
						return SaveData.IKEY_ELITE_KILL_DAILY;
                        case "boss":
						return SaveData.IKEY_BOSS_KILL_DAILY;
                    }
                    break;

                case "click":
                    switch(task.taskDef.target) {
                        case "ufo":
					return SaveData.IKEY_CLICK_UFO_DAILY;
                    }
                    break;

                case "watch":
                    switch(task.taskDef.target) {
                        case "ad":
					return SaveData.IKEY_WATCH_AD_DAILY;
                    }
                    break;

                case "buy":
                    switch(task.taskDef.target) {
                        case "cube":
					return SaveData.IKEY_BUY_CUBE_DAILY;
                    }
                    break;

                case "merge":
                    switch(task.taskDef.target) {
                        case "cube":
					return SaveData.IKEY_MERGE_CUBE_DAILY;
                    }
                    break;

                case "use_function":
                    switch(task.taskDef.target) {
                        case "automerge":
					return SaveData.IKEY_ACTIVE_AUTOMERGE_DAILY;
                        case "speedx2":
					return SaveData.IKEY_ACTIVE_SPEEDX2_DAILY;
                    }
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Source of today for the day-change check in InitTaskState.
        /// </summary>
        protected DateTime GetCurrentDate() {
			// avoid cheating;
			return UnbiasedTime.Instance.Now();
		}
        #endregion        
        #endregion

        /// <summary>
        /// Dispatches on cond to load lifetime progress from saved totals or game state; an unknown
        /// cond is logged and leaves progress as it was.
        /// </summary>
        protected void UpdateAchievementState(Achievement ac) {
			switch(ac.acDef.cond) {
				case "kill":
				InitAcKill(ac);
				break;

				case "upgrade":
				InitAcUpgrade(ac);
				break;

				case "watch":
				InitAcWatch(ac);
				break;

				case "clear_stage":
				InitAcClearStage(ac);
				break;

				case "click":
				InitAcClick(ac);
				break;

				case "use_function":
				InitAcUseFunc(ac);
				break;

				case "collect":
				InitAcCollect(ac);
				break;

				case "sell":
				InitAcSell(ac);
				break;

				case "buy":
				InitAcBuy(ac);
				break;

				case "merge":
				InitAcMerge(ac);
				break;

				case "unlock":
				InitAcUnlock(ac);
				break;

				case "newworld": {
					ac.progressNum = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;
				}
				break;

				default:
				Debug.LogErrorFormat("Invalide achivement cond: {0}", ac.acDef.cond);
				break;
			}
		}

		public void OnCollectAward(Achievement ac) {
			// At the last phase the achievement is closed for good: rewarded and accomplished are
			// both persisted, and ExecuteCond will skip it from then on.
			if(ac.IsMaxLevel()) {
				ac.rewarded = true;
				int state = SaveData.GetAchievementState(ac.acDef.id);
				state |= Achievement.STATE_REWARDED;
				state |= Achievement.STATE_ACCOMPLISHED;
				SaveData.SetAchievementState(ac.acDef.id, state);

			} else {
				// Otherwise it moves to the next phase and re-reads progress, since the lifetime
				// total may already meet the new phase's max. Example: 500 kills with a next max
				// of 300 is accomplished again at once.
				++ ac.phase;
				SaveData.SetAchievementPhase(ac.acDef.id, ac.phase);
				ac.rewarded = false;
				ac.accomplished = false;
				UpdateAchievementState(ac);
				int state = 0;
				if(ac.progressNum >= ac.GetMaxProgress()) {
					state |= Achievement.STATE_ACCOMPLISHED;
				}
				SaveData.SetAchievementState(ac.acDef.id, state);
				long maxPro = ac.GetMaxProgress();
				if(ac.progressNum >= maxPro) {
					ac.accomplished = true;
				}
			}
		}

		/// <summary>
		/// ORs state bits into the saved word at the task's list index; skipped if the saved array
		/// length no longer matches the in-memory list.
		/// </summary>
		public void AppendTaskState(Task task, int state) {
			int[] tksState = SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_STATE);
			if(tksState.Length != dailyTaskes.Count) {
				return;
			}
			for(int i = 0; i < dailyTaskes.Count; ++i) {
				if(dailyTaskes[i] == task) {
					tksState[i] |= state;
					SaveData.SetIntArray(SaveData.IKEY_CURR_TASK_STATE, tksState);
					break;
				}
			}
		}

        #region 导入用户信息到目标条件状态
        /// <summary>
        /// Each reader sets progress from a lifetime counter; an unrecognized target returns early
        /// and leaves progress unchanged.
        /// </summary>
        void InitAcKill(Achievement ac) {
            int ret = 0;
            switch(ac.acDef.target) {
                case "monster":
                ret = SaveData.GetInt(SaveData.KEY_MONSTER_KILLS);
                break;

                case "elite":
                ret = SaveData.GetInt(SaveData.KEY_ELITE_KILLS);
                break;

                case "boss":
                ret = SaveData.GetInt(SaveData.KEY_BOSS_KILLS);
                break;

                default:
                return;
            }
            ac.progressNum = ret;
        }

        void InitAcUpgrade(Achievement ac) {
            int ret = 0;
            switch(ac.acDef.target) {
                case "cube":
                // Cube upgrade progress is the current highest cube level in play, the same value
                // the merge and buy signals send.
                ret = DLSingleton<GameManager>.Instance.CubeManager.GetCubeMaxLevel();
                break;

                case "crystal": {
                    switch(ac.acDef.argColor) {
                        case "yellow":
                        ret = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.YellowCrystal);
                        break;

                        case "red":
                        ret = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.RedCrystal);
                        break;

                        case "green":
                        ret = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.GreenCrystal);
                        break;

                        case "blue":
                        ret = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.BlueCrystal);
                        break;

                        default:
                        return;
                    }                    
                }
                break;

                case "cubemaker":
                ret = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater);
                break;

                default:
                return;
            }
            ac.progressNum = ret;
        }

        void InitAcWatch(Achievement ac) {
            int ret = 0;
            switch(ac.acDef.target) {
                case "ad":
                    ret = SaveData.GetInt(SaveData.KEY_WATCH_AD);                    
                break;

                default:
                return;
            }
            ac.progressNum = ret;
        }

        void InitAcClearStage(Achievement ac) {
            // Stage progress is the highest mission level ever reached.
            int mlvl = SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE;
            ac.progressNum = mlvl;
        }

        void InitAcClick(Achievement ac) {
            switch(ac.acDef.target) {
                case "ufo":
                    ac.progressNum = SaveData.GetInt(SaveData.KEY_CLICK_UFO);                    
                    break;
            }
        }

        /// <summary>
        /// Only automerge and speedx2 have saved counters; the other listed targets leave progress
        /// untouched.
        /// </summary>
        void InitAcUseFunc(Achievement ac) {
            switch(ac.acDef.target) {
                case "automerge":
                    ac.progressNum = SaveData.GetInt(SaveData.KEY_ACTIVE_AUTOMERGE);
                    break;

                case "speedx2":
                    ac.progressNum = SaveData.GetInt(SaveData.KEY_ACTIVE_SPEEDX2);
                    break;

                case "attackx2":
                case "goldx2":

                    break;

                case "premium":
                    break;
            }
        }

        /// <summary>
        /// Card collection has its own reader that honors type and quality filters; gold and gem
        /// use the lifetime sums kept by OnAddGem and OnAddGold.
        /// </summary>
        void InitAcCollect(Achievement ac) {
            long num = 0;
            switch(ac.acDef.target) {
                case "card":
                    InitCardCollect(ac);
                    return;

                case "gold":
                    num = SaveData.GetLong(SaveData.IKEY_GOLD_SUM);
                    break;

                case "gem":
                    num = SaveData.GetLong(SaveData.IKEY_GEM_SUM);
                    break;

                default:
                    return;
            }
            ac.progressNum = num;
        }

        void InitCardCollect(Achievement ac) {
            AchievementDef acDef = ac.acDef;
            // An empty or null filter means any type or any quality, matching the wildcard rule in
            // ExecuteCond.
            bool isAllType = (null == acDef.argType || "" == acDef.argType);
            bool isAllQuality = (null == acDef.argQuality || "" == acDef.argQuality);
            int num = 0;
            // With no filters the total comes from GetCardsNum, which leaves out Gem-type cards.
            if(isAllType && isAllQuality) {
                num = GetCardsNum();
            } else {
                CardsData.CardType ct;
                CardsData.Quality cq;
                foreach(var card in DLSingleton<DataManager>.Instance.CardsData.m_Data) {
                    // A filter string missing from the lookup table fails TryGetValue, so no card
                    // matches and the count stays 0.
                    if(isAllType || (AchievementDef.STRING_TO_CARDTYPE.TryGetValue(ac.acDef.argType, out ct) && ct == card.type)) {
                        if(isAllQuality || (AchievementDef.STRING_TO_QUALITY.TryGetValue(ac.acDef.argQuality, out cq) && cq == card.quality)) {
                            num += GetCardsNum(card.type, card.quality);
                        }
                    }
                }
            }
            ac.progressNum = num;
        }

        void InitAcSell(Achievement ac) {
        }

        void InitAcBuy(Achievement ac) {
            switch(ac.acDef.target) {
                case "cube":
                ac.progressNum = SaveData.GetInt(SaveData.KEY_COUNT_BUY_CUBE);                    
                break;
            }
        }

        void InitAcMerge(Achievement ac) {
            switch(ac.acDef.target) {
                case "cube":
                ac.progressNum = SaveData.GetInt(SaveData.KEY_COUNT_CUBE_MERGES);
                break;
            }
        }

        void InitAcUnlock(Achievement ac) {
            switch(ac.acDef.target) {
                case "cubeblock":
                ac.progressNum = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE;
                break;

                case "turretblock":
                ac.progressNum = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE;
                break;
            }			
		}        
        #endregion

        #region utils
        /// <summary>
        /// Sums saved counts over every card data entry except Gem-type cards.
        /// </summary>
        int GetCardsNum() {
            int num = 0;
            foreach(var card in DLSingleton<DataManager>.Instance.CardsData.m_Data) {
                if(CardsData.CardType.Gem != card.type) {
                    num += SaveData.CARD.LOAD(card.type, card.quality, true);
                }
            }
            return num;
        }

        /// <summary>
        /// Reads the saved count for one type and quality pair; OnOpenCard uses it as absolute
        /// progress.
        /// </summary>
        int GetCardsNum(CardsData.CardType type, CardsData.Quality quality) {
            return SaveData.CARD.LOAD(type, quality, true);
        }        
        #endregion
    }
}
