/*
 * Runs the rewarded-ad flow, the timed ad boosts and the bonus UFO from one singleton.
 * SHOW_REWARD_VIDEO hands a payload to the SDK, and HandleAdEvent, subscribed in Awake, reads that
 * payload back to count the view, call the caller's callback and resume music. Start launches
 * AdsTimeSub as a repeating one-second call; each tick counts down the speed, auto-merge, attack
 * and coin boost times kept in SaveData, keeps their unlocked flags in step, and broadcasts
 * UI_ADS_TIME_OVER so the UI can show or hide ad prompts. The same tick schedules the UFO, rolls
 * its reward type and flies it, and the UFO destroys itself when its path ends. A RemoteSettings
 * listener keeps requesting a refresh on a delay.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using DoozyUI;

public class AdsManager : DLSingleton<AdsManager>
{
    /// <summary>
    /// NonSerialized keeps Unity from loading these tuning values from the scene or Inspector, so
    /// each starts at the initializer written here and changes only through code.
    /// </summary>
    [System.NonSerialized]
	public int ads_auto_merge_bonus_time = 300;   //每次广告观看获得自动融合时间能力的时长
    [System.NonSerialized]
    public int ads_double_game_speed_bonus_time = 300; //每次广告观看获得游戏速度x2时长
    [System.NonSerialized]
    public int ads_double_coin_bonus_time = 300; //每次广告观看获得金币x2时长
    [System.NonSerialized]
    public int ads_double_attack_bonus_time = 300; //每次广告观看获得伤害x2时长

    [System.NonSerialized]
    public int shop_gem_bonus_pre_ads = 5; //每次广告观看获得送的珍珠数
    [System.NonSerialized]
    public bool show_gems_ad_shop = true;  //是否播放广告来获得珍珠的次数，此选项关闭时可以获得无限珍珠的浏览

    [System.NonSerialized]
    public float enemy_life_correction = 1f;  //辅助 敌人血量计算因子
    [System.NonSerialized]
    public float enemy_life_pow = 2.200f;  //原始 敌人血量平方幂
    [System.NonSerialized]
    public float enemy_life_pow_add_per_level = 0.0012f;  //关卡级别增强因子
    [System.NonSerialized]
    public float enemy_life_pow_add_per_level_force = 0.0020f;  //关卡级别增强因子, 从Lv40开始：关卡级别越高，计算敌人人数小兵血量时将此因子加到 幂上
    [System.NonSerialized]
    public float enemy_life_pow_add_per_world = 0.010f;  //关卡级别增强因子

    /// <summary>
    /// Measured in AdsTimeSub ticks. The actual wait is rolled between interval-10 and interval+19,
    /// so 391 to 420 with the default 401.
    /// </summary>
    [System.NonSerialized]
    public int ufo_ad_interval =  401;  //UFO播放间隔
    /// <summary>
    /// Compared with SaveData.FREE_UFO_AMOUNT_PER_DAY when a UFO spawns, as one of the ways that
    /// UFO can become free.
    /// </summary>
    [System.NonSerialized]
    public int ufo_free_amount_per_day =  10;  //UFO  (免费) 在某个级别之前允许免费的金币UFO次数
    [System.NonSerialized]
    public int card_store_flush_interval = 3600;  //刷新免费商店时间

    [System.NonSerialized]
    public int shop_gem_bonus_ads_interval = 1800; //定时浏览广告出现提示的时间间隔，1800秒，30分钟
    [System.NonSerialized]
    public int shop_coin_bonus_ads_interval = 1200; //定时浏览广告出现提示的时间间隔，1200秒，20分钟

    [System.NonSerialized]
    public float offline_earning_addition = 0.25f; //播放广告后的离线收益增加比率

    [System.NonSerialized]
    public int shop_coin_bonus_pre_ads = 120; //广告出现观看获得送的金币数
    //-------------------------------------------------------------------

    //广告提示动画间隔
    float adTipAnimationInterval = 12f;
    //提示动作
    Tween adTipTween_speedx2 = null;  
    /// <summary>
    /// While non-null, each tip tween is a looping delayed call that re-broadcasts the ad prompt.
    /// AdsTimeSub creates it only when the slot is empty and kills and clears it once boost time
    /// exists, so at most one runs per boost.
    /// </summary>
    Tween adTipTween_autoMerge = null;
    Tween adTipTween_attackx2 = null;
    Tween adTipTween_coinx2 = null;

    //UFO
    int UFOAdTimer = 0;
    /// <summary>
    /// Target value for UFOAdTimer. Zero means not rolled yet, and the next AdsTimeSub tick rolls a
    /// new one.
    /// </summary>
    int nextUFOTime = 0;
    /// <summary>
    /// The UFO on screen, or null. UFOAdTimer does not advance while it is set.
    /// </summary>
    Transform UFO = null;
    bool freeUFO = false;
    /// <summary>
    /// Set in the early game to make the next UFO free and due within a few ticks. It is cleared
    /// when that UFO spawns.
    /// </summary>
    bool forceFreeUFO = false;

    Tween adLoader_ = null;
    string listenerTag_ = null;
    bool musicWasOn_ = false;
    string adPid_ = null;
    System.Action<string> adFinishCallback_ = null;

    public enum AdsType
    {
        SpeedX2 = 0,
        AutoMerge = 1,
        AttackX2 = 2,
        CoinX2 = 3,
        Gem = 4,
        DoubleOfflineEarnings = 5,
        Card = 6,
        Coin = 7,
    }

    //注意，免费提供UFO只对金币和宝石生效，对全心或者3D卡片不生效
    private AdsType currentUFOAdType = AdsType.Coin;
    /// <summary>
    /// Reward type rolled at the latest UFO spawn. It keeps that value until the next spawn rolls
    /// again.
    /// </summary>
    public AdsType CurrentUFOAdType
    {
        get
        {
            return currentUFOAdType;
        }
    }

    //注意，免费提供UFO只对金币和宝石生效，对全心或者3D卡片不生效
    public bool FreeUFO
    {
        get
        {
            // Stays true from a free UFO's spawn until the next spawn. Because AdsTimeSub rolls
            // the next interval on the tick right after a spawn, the wait after a free UFO is
            // halved.
            return freeUFO;
        }
    }


	//---其他
	[System.NonSerialized]
	public bool show_gems_shop = false;

    protected override void Awake()
    {
        base.Awake();

        // Every ad event from the SDK comes through HandleAdEvent. Only rewarded events are acted
        // on.
        DLSingleton<brivario.sdk.SdkController>.Instance.SubscribeAdEvent(HandleAdEvent);
    }

    void HandleAdEvent(brivario.sdk.AdEventArg adEvent)
    {
        var adType = adEvent.adType;
        switch(adType)
        {
            case brivario.sdk.AdType.Rewarded:
                // Only Completed grants the reward. OnWatchAd counts the view first, then the
                // caller's callback receives the pid that was passed to SHOW_REWARD_VIDEO.
                if (brivario.sdk.AdEventType.Completed == adEvent.evtType)
                {
                    // The cast expects every rewarded ad to come from SHOW_REWARD_VIDEO. Any other
                    // payload type would throw InvalidCastException here.
                    ShowAdPayload payload = (ShowAdPayload)adEvent.payload;
                    OnWatchAd();
                    payload.adFinishCallback_(payload.adPid_);
                }
                else if (brivario.sdk.AdEventType.Closed == adEvent.evtType)
                {
                    ShowAdPayload payload = (ShowAdPayload)adEvent.payload;
                    // Music is resumed when the ad closes, completed or not, and only if it was
                    // playing when the ad began. This matches the pause done in
                    // SHOW_REWARD_VIDEO, and the flag travels in the payload so each ad keeps its
                    // own value.
                    if (payload.musicWasOn_ && null != UIManager.MusicAudioSource)
                    {
                        UIManager.MusicAudioSource.Play();
                    }
                }
                break;
        }
    }

	void Start() {
        // This endless one-second loop is the only driver of AdsTimeSub, so it drives every UFO
        // and boost timer.
        DOVirtual.DelayedCall(1f, AdsTimeSub).SetLoops(-1);

        //-------

        RemoteSettings.Completed += OnRemoteSettingsUpdated;

        InitToutiaoSdk();
        InitAppLogSdk();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // RemoteSettings.Completed is a static event. Without unsubscribing, it would keep calling
        // this destroyed instance.
        RemoteSettings.Completed -= OnRemoteSettingsUpdated;
    }

    private void InitToutiaoSdk()
    {

    }

    private void InitAppLogSdk()
    {

    }

    /// <summary>
    /// Per-ad state carried through the SDK and handed back in each event, so overlapping ads never
    /// share a music flag or callback.
    /// </summary>
    class ShowAdPayload
    {
        public bool musicWasOn_;
        public string adPid_;
        public System.Action<string> adFinishCallback_;
    };
    /// <summary>
    /// Shows a rewarded ad behind a waiting layer. The first delegate tries to show the ad and
    /// returns whether the SDK accepted it; the second shows the localized AdsTimeOut tip. The
    /// music state is captured before showing, and the music is paused only when the show succeeds,
    /// so the resume in HandleAdEvent pairs with a real pause.
    /// </summary>
    public static void SHOW_REWARD_VIDEO(string pid, System.Action<string> playVideoFinishedCallback)
    {
        UICaller.SHOW_WAITING_LAYER(0.5f, 10, delegate
        {
            var adTag = DLSingleton<brivario.sdk.SdkController>.Instance.BuildAdTag();
            var musicWasOn = UIManager.Instance.isMusicOn;
            ShowAdPayload payload = new ShowAdPayload();
            payload.musicWasOn_ = musicWasOn;
            payload.adPid_ = pid;
            payload.adFinishCallback_ = playVideoFinishedCallback;
            var status = DLSingleton<brivario.sdk.SdkController>.Instance.ShowAd(brivario.sdk.AdType.Rewarded, adTag, payload);
            if(brivario.sdk.ShowAdResult.Success == status)
            {
                if (musicWasOn && null != UIManager.MusicAudioSource)
                {
                    UIManager.MusicAudioSource.Pause();
                }
                return true;
            }

            return false;
        }, delegate
        {
            UICaller.SHOW_TIP(UICaller.TipType.onlyTip, ScriptLocalization.AdsTimeOut);
        } );
	}


	/// <summary>
	/// 毁掉UFO
	/// </summary>
	public void DestroyUFO() {
		// Clearing the reference lets UFOAdTimer start counting again on the next tick.
		if (UFO != null) { 
			Destroy (UFO.gameObject);
			UFO = null;
		}
	}

	/// <summary>
	/// 广告时间机制
	/// </summary>
	void AdsTimeSub()
	{
		// While the game is paused or nearly paused, all UFO and boost timers stand still.
		if (Time.timeScale < 0.1f) {
			return;
		}

		if (nextUFOTime <= 0) {
			// Random.Range with int arguments excludes the maximum, so the default interval of 401
			// gives 391 to 420 ticks.
			nextUFOTime = Random.Range (ufo_ad_interval - 10, ufo_ad_interval + 20);
			if (FreeUFO) {
				nextUFOTime /= 2;
			}else
			if (SaveData.LOST_COUNT_FOR_UFO.VALUE > 0) {
				// Each recorded loss shortens the wait, floored at 30%. Two losses give 0.5, so
				// about 200 ticks; five losses give 0.2, which is raised to 0.3, so about 120
				// ticks.
				float scale = (1f/SaveData.LOST_COUNT_FOR_UFO.VALUE);
				scale = Mathf.Clamp01 (scale);
				if (scale < 0.3f) {
					scale = 0.3f;
				}
				nextUFOTime = (int)(nextUFOTime * scale);
			}
			// The wait never drops below 10 ticks, whatever the halving or scaling did.
			nextUFOTime = Mathf.Clamp (nextUFOTime, 10, int.MaxValue);
		}

		//----UFO 计时 -------------------------------------------------
		//游戏启动后(>Lv20)UFO出现的时间间隔
		if (UFO == null && SaveData.MISSION_LEVEL.VALUE >= GameSettings.UFO_SHOW_LEVEL)
        { 
            // Counts only with no UFO on screen and after the level reaches UFO_SHOW_LEVEL.
            UFOAdTimer += 1;
        }

		//如果玩家还没有 任何起死回生 一次性消耗 类道具， 并且过了游戏第一个月（30级，启动后约 ）
		if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 0 
			&& SaveData.MISSION_LEVEL.VALUE < 30 
			&& !forceFreeUFO 
			&& SaveData.LOST_COUNT_FOR_UFO.VALUE > 0
		) {
			// For a player below level 30 who has losses and no leap items, the UFO is forced free
			// once more than 60 ticks have passed. The timer then jumps to 3 to 7 ticks before the
			// target.
			if (UFOAdTimer > 60) {
				
				//timer快到时，开始强制使用免费炸弹
				forceFreeUFO = true;
				UFOAdTimer = nextUFOTime - UnityEngine.Random.Range (3, 8);
			}
		}

		// Spawn point. Resetting nextUFOTime to zero makes the next tick roll a new interval.
		if (UFOAdTimer >= nextUFOTime) {
			UFOAdTimer = 0;
			nextUFOTime = 0;
			freeUFO = false;

			//播放UFO动画
			int freeUFOCount = SaveData.FREE_UFO_AMOUNT_PER_DAY.VALUE;
			//----- for 适合广告 和 添加给玩家 一道具------------------------
			//打开老方案，即只有false了免费炸弹时才不免费提供炸弹
			if (forceFreeUFO ||
                ((freeUFOCount <= ufo_free_amount_per_day && SaveData.LOST_COUNT_FOR_UFO.VALUE > UnityEngine.Random.Range(1, 10))
                || SaveData.GetInt(SaveData.KEY_CLICK_UFO, 0) < 1
                )
                )
            {
				forceFreeUFO = false;
				freeUFO = true;
			}

            currentUFOAdType = AdsType.Coin; //初始时强制设置为Coin
            if (freeUFO)
            {
				// Roll 0 to 99. At 81 or above, AttackX2 is chosen if no attack time remains and
				// its icon is active. Otherwise, at 61 or above, CoinX2 is chosen if no coin time
				// remains and its icon is active. Anything else gives Coin.
				int boostRoll = UnityEngine.Random.Range (0,100);
				if (SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE < 1 && boostRoll > 80 &&
                    PlayerController.Instance.ui_attackx2_icon.activeInHierarchy)
                {
                    currentUFOAdType = AdsType.AttackX2;
                }
				else
				if (SaveData.ADS_DOUBLE_COIN_TIME.VALUE < 1 && boostRoll > 60 &&
                    PlayerController.Instance.ui_coinx2_icon.activeInHierarchy)
                {
                    currentUFOAdType = AdsType.CoinX2;
                }
                else
                {
                    currentUFOAdType = AdsType.Coin;
                }
            } else
            {
                //判断是否有超度道具，如果有超度道具，UFO可以显示爱心或者卡片，否则，UFO只能显示金币或者宝石
                if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE > 0)
                {
                    // Card needs 86 to 99, and Gem needs 66 to 85. Below that, the Coin set just
                    // above stays.
                    int ufo_random = UnityEngine.Random.Range(0, 100);
                    if (ufo_random > 85)
                    {
                        currentUFOAdType = AdsType.Card;
                    } else if (ufo_random > 65)
                    {
                        currentUFOAdType = AdsType.Gem;
                    }
                } else
                {
                    currentUFOAdType = AdsType.Coin; //初始时强制设置为Coin
                }
            }


            //--正常UFO动画

            int loopCount = 2;
			float eachLoopTime = 6f;
			float turnAroundTime = 2.2f;
			float turnAroundPosX = 9.5f;
			float startAndEndPosX = 20f;

			// Flight plan: enter at x=20, glide to x=-9.5 over 8.5 seconds, cross to 9.5 and back
			// in two 6-second yoyo legs, then leave to x=20 over 8.5 seconds. That is about 29
			// seconds of scaled time.
			float posY = (DLUtils.IsDonkeyFace ? 8.5f : 7f);
			float comeAndGoBackTime = 8.5f;

			var ufoPrefab = Resources.Load<GameObject>(GameSettings.RES_UFO);
			UFO = Instantiate<GameObject>(ufoPrefab,new Vector3(startAndEndPosX,posY,22),Quaternion.identity).GetComponent<Transform>();

            var cardIconRoot = UFO.Find("CardIcon3D");
            if (null != cardIconRoot)
            {
                // The 3D card icon is shown only for a Card reward.
                cardIconRoot.gameObject.SetActive(currentUFOAdType == AdsType.Card);
            }


            // SetUpdate(false) makes the flight follow Time.timeScale, so it freezes during a
            // pause like the timer does.
            UFO.DOMoveX (-turnAroundPosX,comeAndGoBackTime).SetUpdate (false).SetEase (Ease.OutSine).OnComplete(delegate() {
				UFO.DOLocalRotate(new Vector3(0,-90,0), turnAroundTime, RotateMode.Fast).SetUpdate (false).SetEase (Ease.OutQuint);
				bool direction = true;
				UFO.DOMoveX (turnAroundPosX,eachLoopTime).SetUpdate (false).SetLoops (loopCount, LoopType.Yoyo).SetEase (Ease.OutQuint).OnStepComplete(
					delegate {
						// Each completed leg turns the UFO the other way, swapping between 0 and
						// -90 degrees.
						UFO.DOLocalRotate(new Vector3(0,direction ? 0 : -90,0), turnAroundTime, RotateMode.Fast).SetUpdate (false).SetEase (Ease.OutQuint);
						direction = !direction;
					}).OnComplete(delegate() {
						// DestroyUFO at the end clears UFO, which lets the next countdown start.
						UFO.DOMoveX (startAndEndPosX,comeAndGoBackTime).SetUpdate (false).SetEase (Ease.InSine).OnComplete(DestroyUFO);
				});
			});
		}
		//----End--UFO计时 -------------------------------------------------

		//---ADs time sub--------------------------
		//x2 speed
		if (SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE > 0) {
			// Speed time drains only while the player has the speed switch on. The unlocked flag
			// follows whether any time remains.
			if(SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE){
				SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE--;
			}
            if (!SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE)
            {
                SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE = true;
            }

            // Granted time stops the prompt loop and broadcasts false, so the ad prompt hides.
            if (null != adTipTween_speedx2) {
				adTipTween_speedx2.Kill(false);
				adTipTween_speedx2 = null;
			}

			Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.SpeedX2, false);
		} else {
            if (SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE)
            {
                SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE = false;
            }

			//针对x2 CPM增加的广告播放动画 speedx2 动画
			if (null == adTipTween_speedx2) {
				// Broadcasts true once at once, then every adTipAnimationInterval seconds of
				// scaled time. The null check stops a second loop from starting on each tick.
				Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.SpeedX2, true);
				adTipTween_speedx2 = DOVirtual.DelayedCall (adTipAnimationInterval, delegate() {
					Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.SpeedX2, true);
				}, false).SetLoops(-1);
			}
		}
		//auto merge
		if (SaveData.IS_PREMIUM_USER.VALUE) {
			// For premium users this returns before the auto-merge, attack and coin blocks, so
			// those timers are neither counted down nor broadcast.
			return;
		}

        if (SaveData.ADS_AUTO_MERGE_TIME.VALUE > 0)
        {
            // Like speed, auto-merge time drains only while its switch is on.
            if (SaveData.AUTO_MERGE_SWITCH.VALUE)
            {
                SaveData.ADS_AUTO_MERGE_TIME.VALUE--;
            }
            if (!SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE)
            {
                SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE = true;
            }

            if (null != adTipTween_autoMerge)
            {
                adTipTween_autoMerge.Kill(false);
                adTipTween_autoMerge = null;
            }

            Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AutoMerge, false);
        }
        else
        {
            if (SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE)
            {
                SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE = false;
            }

            //针对 金币 CPM 增加的 自动合并的 播放动画
            if (null == adTipTween_autoMerge)
            {
                Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AutoMerge, true);
                adTipTween_autoMerge = DOVirtual.DelayedCall(adTipAnimationInterval, delegate ()
                {
                    Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AutoMerge, true);
                }, false).SetLoops(-1);
            }
        }

		//注：以下动画为针对插屏广告增加的全屏动画

		//对x2攻击播放动画
		if (SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE > 0) {
			// Attack time drains on every tick, with no switch to hold it.
			SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE--;
            if (!SaveData.ADS_DOUBLE_ATTACK.VALUE)
            {
                SaveData.ADS_DOUBLE_ATTACK.VALUE = true;
            }

            if (null != adTipTween_attackx2) {
				adTipTween_attackx2.Kill(false);
				adTipTween_attackx2 = null;
			}

			Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AttackX2, false);
		} else {
            if (SaveData.ADS_DOUBLE_ATTACK.VALUE)
            {
                SaveData.ADS_DOUBLE_ATTACK.VALUE = false;
            }

            //针对x2 ATK CPM增加的广告播放动画 attackx2 动画
            if (null == adTipTween_attackx2) {
				Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AttackX2, true);
                adTipTween_attackx2 = DOVirtual.DelayedCall (adTipAnimationInterval, delegate() {
					Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AttackX2, true);
				}, false).SetLoops(-1);
			}
		}

		//对x2金币播放动画
		if (SaveData.ADS_DOUBLE_COIN_TIME.VALUE > 0) {
			// Coin time also drains on every tick, regardless of any switch.
			SaveData.ADS_DOUBLE_COIN_TIME.VALUE--;
            if(!SaveData.ADS_DOUBLE_COIN.VALUE)
            {
                SaveData.ADS_DOUBLE_COIN.VALUE = true;
            }

            if (null != adTipTween_coinx2) {
				adTipTween_coinx2.Kill(false);
				adTipTween_coinx2 = null;
			}

			Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.CoinX2, false);
		} else {
            if (SaveData.ADS_DOUBLE_COIN.VALUE)
            {
                SaveData.ADS_DOUBLE_COIN.VALUE = false;
            }


            //针对x2 coin CPM增加的广告播放动画 coinx2 动画
            if (null == adTipTween_coinx2) {
				Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.CoinX2, true);
                adTipTween_coinx2 = DOVirtual.DelayedCall (adTipAnimationInterval, delegate() {
					Messenger<AdsType,bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.CoinX2, true);
				}, false).SetLoops(-1);
			}

		}

		//------End: ADs time sub--------------------------
	}


	//----
	private void OnRemoteSettingsUpdated(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
	{
		// Sets when to ask for the next refresh: 600 seconds by default, or the server's
		// RemoteUpdateInterval, never below 60. A server value of 30 becomes 60.
		const int minTimeCheck = 60;
		int interval = minTimeCheck * 10; //默认为10分钟
		const string intervalKey = "RemoteUpdateInterval";
		if(wasUpdatedFromServer) {
			if(RemoteSettings.HasKey(intervalKey)) {
				interval = RemoteSettings.GetInt(intervalKey);
			}
		}
		if(interval < minTimeCheck) {
			interval = minTimeCheck;
		}
		//否则第一次启动时即为  mintimeCheck,
		float delay = wasUpdatedFromServer ? interval : minTimeCheck;
		DOVirtual.DelayedCall(delay, delegate {
			UnityEngine.RemoteSettings.ForceUpdate();
		});											   
		Debug.Log("DLAC +++++ RemoteSettings Was Updated From Server: " + wasUpdatedFromServer);
		Debug.Log("DLAC +++++ RemoteSettings Updated, Next Update Interval: " + delay.ToString("#.#") + " Seconds.");
		Debug.Log("DLAC +++++ LifePow: " + enemy_life_pow + " | Response: " + serverResponse); //确保服务器返回 :: 200, 304
	}


    /// <summary>
    /// 观看广告成功后回调，可以用来统计观看的广告数量
    /// </summary>
    private static void OnWatchAd()
    {
        // Keeps a lifetime count of completed rewarded ads and broadcasts it as a "watch-ad" game
        // event.
        int ads_count = SaveData.GetInt(SaveData.KEY_WATCH_AD, 0) + 1;
        SaveData.SetInt(SaveData.KEY_WATCH_AD, ads_count);
        Messenger<string, int>.Broadcast("game-event-0", "watch-ad", ads_count);
    }
}
