using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Keeps the last-online stamp (SaveData.CURRENT_TIME) and pays the offline earnings for the
/// minutes the game was away.
/// </summary>
public class OfflineManager : DLSingleton<OfflineManager>
{
    /// <summary>
    /// Seconds of unscaled time between two writes of the last-online stamp.
    /// </summary>
    const float STAMP_INTERVAL = 5f;

    /// <summary>
    /// Stamp found at boot, before this run writes its own; 0 when there was none or it is paid.
    /// </summary>
    long awayStamp;
    float stampTimer;

    protected override void Awake()
    {
        base.Awake();
        awayStamp = SaveData.CURRENT_TIME.VALUE;
        SaveCurrentTime();
    }

    void Update()
    {
        stampTimer += Time.unscaledDeltaTime;
        if (stampTimer >= STAMP_INTERVAL)
        {
            stampTimer = 0f;
            SaveCurrentTime();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveCurrentTime();
        }
    }

    void OnApplicationQuit()
    {
        SaveCurrentTime();
    }

    void SaveCurrentTime()
    {
        SaveData.CURRENT_TIME.VALUE = UnbiasedTime.Instance.Now().ToBinary();
    }

    /// <summary>
    /// Pays once per run for the whole minutes between the boot stamp and now: gold at the offline
    /// rate (or the ad rate when withAds is true) and banked cubes, both capped by GameSettings.
    /// </summary>
    public void UpdateOffline(bool withAds)
    {
        if (0 == awayStamp)
        {
            return;
        }
        double minutes = (UnbiasedTime.Instance.Now() - DateTime.FromBinary(awayStamp)).TotalMinutes;
        awayStamp = 0;
        if (minutes < 1)
        {
            return;
        }

        uint offlineMinutes = (uint)Math.Min(minutes, uint.MaxValue);
        var type = withAds ? GameSettings.OfflineEarningType.Ads : GameSettings.OfflineEarningType.Offline;
        uint coin = GameSettings.GET_OFFLINE_EARNING_COIN(offlineMinutes, type);
        uint cube = GameSettings.GET_OFFLINE_EARNING_CUBE(offlineMinutes);

        SaveData.GOLD.AddGold(coin, true);
        UIMainButtons.Instance.ModifyOverageCube((int)cube);
        UICaller.SHOW_TIP(UICaller.TipType.collectCoin, ScriptLocalization.CollectBonus, null, null, "+" + DLUtils.ConvertIntToString(coin, 2));
    }
}
