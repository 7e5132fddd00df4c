/*
 * Debug console commands for the running game, registered with CommandHandlers for as long as a
 * RuntimeConsole component exists. The console passes the typed or autocompleted argument to each
 * handler, and the preset methods supply the suggested strings to the Autocomplete attributes.
 * Numeric handlers parse that string with Convert.ToInt32, so text that is not a number throws.
 * Most commands write directly into SaveData values or switch objects held by singleton managers.
 * The world and level commands also call ReloadScene, which clears live game objects and shows the
 * scene loader.
 */
using System;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using UnityEngine;

public class RuntimeConsole : MonoBehaviour
{
    void Awake()
    {
        // Handlers are registered by type, so they are static methods rather than instance
        // methods. Unregistering in OnDestroy pairs with this call, so a destroyed console does
        // not leave its commands registered.
        CommandHandlers.RegisterCommandHandlers(typeof(RuntimeConsole));
    }

    void OnDestroy()
    {
        CommandHandlers.UnregisterCommandHandlers(typeof(RuntimeConsole));
    }

    #region FPS开关

    /// <summary>
    /// 修改FPS开关
    /// </summary>
    [CommandHandler(Name = "FPS开关：", Description = "在屏幕左上角显示游戏帧率。true:开 false:关")]
    public static void SwitchFPSVisible(bool value)
    {
        // The tag lookup runs on every call and throws if no object is tagged UICamera or it has
        // no ShowFPS_OnGUI. Disabling that component stops both its Update and its OnGUI, so frame
        // counting pauses while it is hidden.
        GameObject uiCameraObj = GameObject.FindGameObjectWithTag("UICamera");
        uiCameraObj.GetComponent<ShowFPS_OnGUI>().enabled = value;
    }

    #endregion

    #region 修改剩余广告时间

    /// <summary>
    /// Each preset starts with a plus sign, which Convert.ToInt32 accepts, so "+30" parses as 30.
    /// </summary>
    public static IEnumerable<string> AdsTimePreset()
    {
        return new[] { "+30", "+100", "+300", "+600" };
    }

    [CommandHandler(Name = "自动合并时间增加：", Description = "增加自动合并功能剩余时间，单位：秒")]
    public static void SwitchAutoMerge([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // The value is added first and then clamped to the range from 0 to four times the
        // AdsManager bonus duration. For example, with a bonus of 300, adding +600 to 1000 gives
        // 1600, which is clamped to 1200. A typed negative number lowers the time but never below
        // 0.
        SaveData.ADS_AUTO_MERGE_TIME.VALUE += Convert.ToInt32(value);
        SaveData.ADS_AUTO_MERGE_TIME.VALUE = Mathf.Clamp(
            SaveData.ADS_AUTO_MERGE_TIME.VALUE,
            0,
            DLSingleton<AdsManager>.Instance.ads_auto_merge_bonus_time * 4
        );
    }

    [CommandHandler(Name = "双倍金币时间增加：", Description = "增加双倍金币功能剩余时间，单位：秒")]
    public static void SwitchDoubleCoin([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // Same add-then-clamp rule as the auto merge command, with an upper bound of four times
        // the double coin bonus time.
        SaveData.ADS_DOUBLE_COIN_TIME.VALUE += Convert.ToInt32(value);
        SaveData.ADS_DOUBLE_COIN_TIME.VALUE = Mathf.Clamp(
            SaveData.ADS_DOUBLE_COIN_TIME.VALUE,
            0,
            DLSingleton<AdsManager>.Instance.ads_double_coin_bonus_time * 4
        );
    }

    [CommandHandler(Name = "双倍攻击时间增加：", Description = "增加双倍攻击功能剩余时间，单位：秒")]
    public static void SwitchDoubleAttack([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // Same add-then-clamp rule, with an upper bound of four times the double attack bonus
        // time.
        SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += Convert.ToInt32(value);
        SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE = Mathf.Clamp(
            SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE,
            0,
            DLSingleton<AdsManager>.Instance.ads_double_attack_bonus_time * 4
        );
    }

    [CommandHandler(Name = "双倍游戏速度时间增加：", Description = "增加双倍游戏速度功能剩余时间，单位：秒")]
    public static void SwitchDoubleGameSpeed([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // Same add-then-clamp rule, with an upper bound of four times the double game speed bonus
        // time.
        SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE += Convert.ToInt32(value);
        SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE = Mathf.Clamp(
            SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE,
            0,
            DLSingleton<AdsManager>.Instance.ads_double_game_speed_bonus_time * 4
        );
    }

    #endregion

    #region 清除存档

    /// <summary>
    /// 清除存档
    /// </summary>
    [CommandHandler(Name = "清除游戏存档：", Description = "清除存档后不要关闭该界面，直接关闭游戏再打开。true:确定 false:取消")]
    public static void CLEAR_ALL_SAVE_DATA(bool value)
    {
        // Only true wipes data. PlayerPrefs.DeleteAll removes every stored key for the
        // application, and nothing else is reset here.
        if (value)
        {
            PlayerPrefs.DeleteAll();
        }
    }

    #endregion

    #region 修改金币

    /// <summary>
    /// 修改金币数量
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "修改金币：", Description = "从选项中选择要增加或减少的金币数量，或者填写一个数字。正数为增加金币，负数为减少金币")]
    public static void ModifyCoin([Autocomplete(typeof(RuntimeConsole), nameof(CoinsAmountPreset))] string value)
    {
        // Positive values go to AddGold. Zero and negative values go to CutGold with the absolute
        // value, so "-1000" becomes CutGold(1000) and "0" becomes CutGold(0). The sign is checked
        // first so the uint cast always receives a non-negative number.
        int valueInt = Convert.ToInt32(value);
        if (valueInt > 0)
        {
            SaveData.GOLD.AddGold((uint)valueInt, showTip: false, sendMessage: true);
        }
        else
        {
            SaveData.GOLD.CutGold((uint)Mathf.Abs(valueInt), showTip: false, sendMessage: true);
        }
    }

    public static IEnumerable<string> CoinsAmountPreset()
    {
        return new[]
        {
            "-10", "-100", "-1000", "-10000", "-100000", "-1000000",
            "+10", "+100", "+1000", "+10000", "+100000", "+1000000",
        };
    }

    #endregion

    #region 修改宝石

    /// <summary>
    /// 修改宝石数量
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "修改紫宝石：", Description = "从选项中选择要增加或减少的紫宝石数量，或者填写一个数字。正数为增加紫宝石，负数为减少紫宝石")]
    public static void ModifyGem([Autocomplete(typeof(RuntimeConsole), nameof(GemsAmountPreset))] string value)
    {
        // No bound is applied here, unlike the ad timers. The broadcast carries the signed change
        // rather than the new total.
        SaveData.GEM.VALUE += Convert.ToInt32(value);
        // 更新宝石显示
        Messenger<int>.Broadcast("g-add-gem", Convert.ToInt32(value));
    }

    public static IEnumerable<string> GemsAmountPreset()
    {
        return new[]
        {
            "-10", "-100", "-1000", "-10000", "+10", "+100", "+1000", "+10000",
        };
    }

    #endregion

    #region 修改世界等级

    /// <summary>
    /// 修改世界等级
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "修改世界号：", Description = "从选项中选择世界等级，或者填写一个数字。负数或0无效")]
    public static void ModifyWorld([Autocomplete(typeof(RuntimeConsole), nameof(WorldPreset))] string value)
    {
        // Dashes are removed before parsing, so the preset "-3-" becomes 3; a typed "-5" likewise
        // becomes 5 and is treated as positive.
        int valueInt = Convert.ToInt32(value.Replace("-", ""));
        if (valueInt > 0)
        {
            int currentWorldCode = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;
            // The saved world count is zero-based while the number the user enters is one-based,
            // so entering 3 stores 2.
            int targetWorldCode = valueInt - 1;
            if (targetWorldCode < 0)
            {
                targetWorldCode = 0;
            }

            SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE = targetWorldCode;
            // 检查关卡等级
            GameSettings.CHECK_LOWER_MISSION_LEVEL();
            ReloadScene(currentWorldCode);
        }
    }

    public static IEnumerable<string> WorldPreset()
    {
        return new[]
        {
            "-1-", "-2-", "-3-", "-4-", "-5-", "-6-", "-7-", "-8-", "-9-",
            "-10-", "-11-", "-12-",
        };
    }

    #endregion

    #region 修改关卡等级

    /// <summary>
    /// 修改关卡等级
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "修改关卡号：", Description = "从选项中选择关卡等级，或者填写一个数字。负数或0无效")]
    public static void ModifyLevel([Autocomplete(typeof(RuntimeConsole), nameof(LevelsPreset))] string value)
    {
        int valueInt = Convert.ToInt32(value.Replace("-", ""));
        if (valueInt > 0)
        {
            int currentWorldCode = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;

            // The level is stored exactly as entered, with no range check against the world;
            // "-20-" stores 20.
            SaveData.MISSION_LEVEL.VALUE = valueInt;
            ReloadScene(currentWorldCode);
        }
    }

    /// <summary>
    /// The presets sit in pairs around each multiple of ten (9 and 10, 19 and 20, and so on up to
    /// 100), plus level 1.
    /// </summary>
    public static IEnumerable<string> LevelsPreset()
    {
        return new[]
        {
            "-1-",
            "-9-", "-10-",
            "-19-", "-20-",
            "-29-", "-30-",
            "-39-", "-40-",
            "-49-", "-50-",
            "-59-", "-60-",
            "-69-", "-70-",
            "-79-", "-80-",
            "-89-", "-90-",
            "-99-", "-100-",
        };
    }

    #endregion

    #region 添加卡片

    /// <summary>
    /// 在地图中添加卡片，随机掉落
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "添加未翻开的卡片：", Description = "在地图中随机掉落卡片，从选项中选择卡片数量，或者填写一个数字。负数或0无效")]
    public static void AddARandomCard([Autocomplete(typeof(RuntimeConsole), nameof(CardsAmountPreset))] string value)
    {
        // A count of zero or less does nothing.
        int valueInt = Convert.ToInt32(value);
        if (valueInt > 0)
        {
            // DROP_CARD is asked for valueInt cards. Each returned card is marked unopened and
            // saved before its 3D icon is spawned.
            foreach (CardsData.Data droppedCardData in GameSettings.DROP_CARD(editorAssignAmount: valueInt))
            {
                droppedCardData.isOpened = false;
                SaveData.CARD.SAVE(droppedCardData);

                CardIcon3D card = Instantiate(Resources.Load<CardIcon3D>(GameSettings.RES_CARD_ICON3D));
                // Random.Range with int arguments excludes the upper bound, so this picks an index
                // from 0 to 10. ContainerOnTurretList therefore needs at least 11 entries.
                Vector3 containerPos = DLSingleton<GameManager>.Instance.CubeManager.ContainerOnTurretList[UnityEngine.Random.Range(0, 11)].transform.position;
                card.InitializeCard(
                    droppedCardData,
                    containerPos,
                    GameSettings.CARD_AUTO_PICK_WAIT_TIME,
                    10f
                );
                // Instantiate is called without a parent, so the icon is placed under the card
                // container only after InitializeCard has positioned it.
                card.transform.SetParent(DLSingleton<GameManager>.Instance.Card3DContainer);
            }
        }
    }

    public static IEnumerable<string> CardsAmountPreset()
    {
        return new[]
        {
            "1", "5", "10", "20", "30", "40", "50",
        };
    }

    #endregion

    #region 修改游戏速度调节滑块开关

    /// <summary>
    /// 修改游戏速度调节滑块开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "速度调节器：", Description = "在屏幕中显示游戏速度调节器。true:开 false:关")]
    public static void ShowSpeedSlider(bool value)
    {
        DLSingleton<PlayerController>.Instance.SwitchSpeedSlider(value);
    }

    #endregion

    #region 重加载当前场景

    /// <summary>
    /// Resets the mission info panel, clears mission objects and the win tween, then destroys
    /// bullets, UFOs and pooled objects before showing the loader. GetUiElements(...)[0] throws if
    /// no matching panel is found.
    /// </summary>
    private static void ReloadScene(int worldCode)
    {
        DoozyUI.UIManager.GetUiElements("MissionInfo_Panel", "MainUI")[0].GetComponent<UIMissionInfo>().ResetAllItems();
        DLSingleton<GameManager>.Instance.MissionManager.ClearAllCurrentObject();
        DLSingleton<GameManager>.Instance.MissionManager.ClearGameWinTween();

        // 销毁子弹
        for (int i = 0; i < DLSingleton<GameManager>.Instance.BulletContainer.childCount; i++)
        {
            // Unity's Destroy takes effect after the current frame, so childCount stays the same
            // during the loop and indexing by i reaches every bullet.
            Destroy(DLSingleton<GameManager>.Instance.BulletContainer.GetChild(i).gameObject);
        }

        // 销毁所有空中飞机
        DLSingleton<AdsManager>.Instance.DestroyUFO();

        // 销毁所有在缓存池里的东西
        DLSingleton<CacheController>.Instance.DestroyAll();

        // After showing the loader, OLD_TIME_SCALE is set to DOUBLE_GAME_SPEED when the double
        // speed switch is on, and to 1 otherwise.
        UICaller.SHOW_SCENE_LOADER(true);
        // 还原游戏速率
        GameSettings.OLD_TIME_SCALE = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE ? GameSettings.DOUBLE_GAME_SPEED : 1f;
    }

    #endregion

    #region 修改天气开关

    /// <summary>
    /// 修改龙卷风开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "天气：龙卷风", Description = "在地图中显示龙卷风。true:开 false:关")]
    public static void Weather_Wind(bool value)
    {
        // Each weather and effect command only calls SetActive on an object held by
        // VideoEffectManager; nothing here stores the choice.
        DLSingleton<VideoEffectManager>.Instance.wind.SetActive(value);
    }

    /// <summary>
    /// 修改落叶开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "天气：落叶", Description = "在地图中显示落叶。true:开 false:关")]
    public static void Weather_Leaves(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.leaves.SetActive(value);
    }

    /// <summary>
    /// 修改下雪开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "天气：下雪", Description = "在地图中显示下雪。true:开 false:关")]
    public static void Weather_Snow(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.snow.SetActive(value);
    }

    /// <summary>
    /// 修改下雨开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "天气：下雨", Description = "在地图中显示下雨。true:开 false:关")]
    public static void Weather_Rain(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.rain.SetActive(value);
    }

    /// <summary>
    /// 修改雾开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "天气：雾", Description = "在地图中显示雾。true:开 false:关")]
    public static void Weather_Fog(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.fog.SetActive(value);
    }

    #endregion

    #region 修改特效开关

    /// <summary>
    /// 修改萤火虫开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "特效：萤火虫", Description = "在地图中显示萤火虫。true:开 false:关")]
    public static void EFF_Motes(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.motes.SetActive(value);
    }

    /// <summary>
    /// 修改传送门开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "特效：传送门", Description = "在地图中显示传送门。true:开 false:关")]
    public static void EFF_Portal(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.portal.SetActive(value);
    }

    /// <summary>
    /// 修改闪电开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "特效：闪电", Description = "在地图中显示闪电。true:开 false:关")]
    public static void EFF_Lightning(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.lightning.SetActive(value);
    }

    /// <summary>
    /// 修改喷火器开关
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "特效：喷火器", Description = "在地图中显示喷火器。true:开 false:关")]
    public static void EFF_Flamethrower(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.flamethrower.SetActive(value);
    }

    #endregion

    #region TEST

    /// <summary>
    /// 修改阴影开关【性能测试用】
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "开关阴影", Description = "性能测试用。true:开 false:关")]
    public static void TEST_SHADOW(bool value)
    {
        if (value)
        {
            // True enables hard shadows only. This changes the global quality setting for the rest
            // of the session.
            QualitySettings.shadows = ShadowQuality.HardOnly;
        }
        else
        {
            QualitySettings.shadows = ShadowQuality.Disable;
        }
    }

    /// <summary>
    /// 修改地图模型开关【性能测试用】
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "显示地图", Description = "性能测试用。true:开 false:关")]
    public static void TEST_MAP_MESH(bool value)
    {
        // The leading slash means only a root-level object named map matches. If none exists, the
        // command does nothing, and it throws if the object has no MeshRenderer.
        GameObject mapObj = GameObject.Find("/map");
        if (null == mapObj)
        {
            return;
        }

        if (value)
        {
            mapObj.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            mapObj.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// 修改方块显示状态【性能测试用】
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "显示方块", Description = "性能测试用。true:开 false:关")]
    public static void TEST_SHOW_CUBES(bool value)
    {
        // Only cubes tracked in CubeManager.cubeList are switched on or off.
        foreach (Cube cube in DLSingleton<GameManager>.Instance.CubeManager.cubeList)
        {
            cube.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// 修改低品质模式开关【性能测试用】
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "低品质模式", Description = "性能测试用。true:开 false:关")]
    public static void LOW_QUALITY_MODE(bool value)
    {
        // This only sets the flag; code that reads GameSettings.LOW_QUALITY_MODE decides when it
        // takes effect.
        GameSettings.LOW_QUALITY_MODE = value;
    }

    /// <summary>
    /// 增加/减少累积方块【性能测试用】
    /// </summary>
    /// <param name="value"></param>
    [CommandHandler(Name = "增加累积方块：", Description = "从选项中选择要增加或减少的累积方块数量，或者填写一个数字。")]
    public static void ADD_OVERAGE_CUBE([Autocomplete(typeof(RuntimeConsole), nameof(OverageCubePreset))] string value)
    {
        int valueInt = Convert.ToInt32(value);
        // The signed amount is added and the result is floored at zero, so 30 plus -50 gives 0;
        // there is no upper bound.
        SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE += valueInt;

        if (SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE < 0)
        {
            SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE = 0;
        }
    }

    public static IEnumerable<string> OverageCubePreset()
    {
        return new[]
        {
            "-10", "-20", "-50", "-100",
            "+10", "+20", "+50", "+100",
        };
    }

    #endregion
}
