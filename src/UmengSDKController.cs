using System;
using Services;

/// <summary>
/// Umeng game analytics: a wave started, failed or finished, and the player's highest level.
/// </summary>
public class UmengSDKController
{
    static UmengSDKController instance;

    public static UmengSDKController Instance
    {
        get
        {
            if (null == instance)
            {
                instance = new UmengSDKController();
            }
            return instance;
        }
    }

    public void StartLevel(int level)
    {
        Umeng.StartLevel(Convert.ToString(level));
    }

    public void FailLevel(int level)
    {
        Umeng.FailLevel(Convert.ToString(level));
    }

    public void FinishLevel(int level)
    {
        Umeng.FinishLevel(Convert.ToString(level));
    }

    public void SetUserMaxLevel(int level)
    {
        Umeng.SetUserLevel(level);
    }
}
