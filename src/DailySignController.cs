using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

/// <summary>
/// Daily check-in over a cycle of seven calendar days, dated by UnbiasedTime. Day 1 is the day the
/// cycle started; once day 7 has passed a new cycle starts with nothing claimed. A past day of the
/// cycle that was not claimed is missed. The bonus option (1..3) chosen for a day selects that
/// day's rule bonus; none chosen means bonus1. State lives in memory and is written by FlushState.
/// </summary>
public class DailySignController : DLSingleton<DailySignController>
{
    public enum SignState
    {
        Ready,
        Missed,
        Checked,
        Waiting
    }

    /// <summary>
    /// Layout of the int array saved under SaveData.IKEY_SIGNUP_STATE: enabled flag, day number of
    /// the cycle's day 1, seven claimed flags, seven bonus options, and an option chosen for a day
    /// of the next cycle (day 7 choosing for day 1) with its day.
    /// </summary>
    const int IDX_ENABLED = 0;
    const int IDX_START_DAY = 1;
    const int IDX_CHECKED = 2;
    const int IDX_OPTION = 9;
    const int IDX_CARRY_DAY = 16;
    const int IDX_CARRY_OPTION = 17;
    const int STATE_LENGTH = 18;

    private int[] state;
    private bool inited;
    private DateTime today;
    private DateTime announcedDate;
    private readonly List<Action<string>> subscribers = new List<Action<string>>();

    void Update()
    {
        if (!inited)
        {
            return;
        }
        SyncDate();
        AnnounceDate();
    }

    public void InitData()
    {
        SyncDate();
        if (!inited)
        {
            inited = true;
            announcedDate = today;
            return;
        }
        AnnounceDate();
    }

    public bool IsInited()
    {
        return inited;
    }

    public bool IsCheckInEnabled()
    {
        SyncDate();
        return 0 != state[IDX_ENABLED];
    }

    public DateTime GetDate()
    {
        SyncDate();
        return today;
    }

    public void FlushState()
    {
        SyncDate();
        SaveData.SetIntArray(SaveData.IKEY_SIGNUP_STATE, state);
    }

    /// <summary>
    /// Enables check-in and starts a new cycle with today as day 1.
    /// </summary>
    public void ForceStartFromToday()
    {
        SyncDate();
        Array.Clear(state, 0, STATE_LENGTH);
        state[IDX_ENABLED] = 1;
        state[IDX_START_DAY] = DayNumber(today);
        FlushState();
        NotifyChanges();
    }

    public void SubscribeEvent(Action<string> callback)
    {
        if (!subscribers.Contains(callback))
        {
            subscribers.Add(callback);
        }
    }

    public void UnsubscribeEvent(Action<string> callback)
    {
        subscribers.Remove(callback);
    }

    public void NotifyChanges()
    {
        Notify("changed");
    }

    public bool ReadyToSignup()
    {
        return IsCheckInEnabled() && SignState.Ready == GetSignState(GetSignupDay());
    }

    /// <summary>
    /// Today's day of the cycle, 1..7.
    /// </summary>
    public int GetSignupDay()
    {
        SyncDate();
        if (0 == state[IDX_ENABLED])
        {
            return 1;
        }
        // A clock set back before the cycle's start counts as day 1.
        int diff = DayNumber(today) - state[IDX_START_DAY];
        return Mathf.Max(diff, 0) + 1;
    }

    public SignState GetSignState(int day)
    {
        int signupDay = GetSignupDay();
        if (day < 1 || day > 7)
        {
            return SignState.Waiting;
        }
        if (0 != state[IDX_CHECKED + day - 1])
        {
            return SignState.Checked;
        }
        if (day < signupDay)
        {
            return SignState.Missed;
        }
        return day == signupDay ? SignState.Ready : SignState.Waiting;
    }

    /// <summary>
    /// The bonus of the option chosen for the day, bonus1 when none was chosen. Null for a day the
    /// rules do not cover.
    /// </summary>
    public DailySignBonus GetBonusOfDay(int day)
    {
        SyncDate();
        var rules = GlobalConfig<DailySignupData>.Instance.Rules;
        if (null == rules || day < 1 || day > 7 || day > rules.Length)
        {
            return null;
        }
        var rule = rules[day - 1];
        int option = (state[IDX_CARRY_DAY] == day) ? state[IDX_CARRY_OPTION] : state[IDX_OPTION + day - 1];
        switch (option)
        {
            case 2:
                return rule.bonus2;
            case 3:
                return rule.bonus3;
            default:
                return rule.bonus1;
        }
    }

    /// <summary>
    /// Claims today. Returns 0 on success with option set to the bonus option chosen for today (0
    /// when none was chosen); 1 when check-in is not enabled, 2 when today is already claimed.
    /// </summary>
    public int Signup(out int option)
    {
        option = 0;
        if (!IsCheckInEnabled())
        {
            return 1;
        }
        int day = GetSignupDay();
        if (SignState.Ready != GetSignState(day))
        {
            return 2;
        }
        state[IDX_CHECKED + day - 1] = 1;
        option = state[IDX_OPTION + day - 1];
        return 0;
    }

    /// <summary>
    /// Keeps the bonus option for a day still to come: a later day of this cycle, or (for a day not
    /// after today, i.e. day 1 chosen on day 7) that day of the next cycle.
    /// </summary>
    public void SetBonusOption(int day, int option)
    {
        if (day < 1 || day > 7)
        {
            return;
        }
        if (day > GetSignupDay())
        {
            state[IDX_OPTION + day - 1] = option;
        }
        else
        {
            state[IDX_CARRY_DAY] = day;
            state[IDX_CARRY_OPTION] = option;
        }
    }

    /// <summary>
    /// The card table's entry for the type and quality, or null when there is none.
    /// </summary>
    public CardsData.Data GetCardData(CardsData.CardType type, CardsData.Quality quality)
    {
        foreach (var card in DLSingleton<DataManager>.Instance.CardsData.m_Data)
        {
            if (card.type == type && card.quality == quality)
            {
                return card;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads the saved state once, reads today's date and, when the cycle's seven days are over,
    /// starts the cycle that contains today.
    /// </summary>
    private void SyncDate()
    {
        if (null == state)
        {
            int[] saved = SaveData.GetIntArray(SaveData.IKEY_SIGNUP_STATE);
            state = new int[STATE_LENGTH];
            if (STATE_LENGTH == saved.Length)
            {
                Array.Copy(saved, state, STATE_LENGTH);
            }
        }
        today = UnbiasedTime.Instance.Now().Date;
        if (0 == state[IDX_ENABLED])
        {
            return;
        }
        int cycles = (DayNumber(today) - state[IDX_START_DAY]) / 7;
        if (cycles <= 0)
        {
            return;
        }
        state[IDX_START_DAY] += cycles * 7;
        int carryDay = state[IDX_CARRY_DAY];
        int carryOption = state[IDX_CARRY_OPTION];
        Array.Clear(state, IDX_CHECKED, STATE_LENGTH - IDX_CHECKED);
        // The choice made at the end of the last cycle holds only when no whole cycle was skipped.
        if (1 == cycles && carryDay >= 1 && carryDay <= 7)
        {
            state[IDX_OPTION + carryDay - 1] = carryOption;
        }
        SaveData.SetIntArray(SaveData.IKEY_SIGNUP_STATE, state);
    }

    private void AnnounceDate()
    {
        if (today != announcedDate)
        {
            announcedDate = today;
            Notify("date");
        }
    }

    private void Notify(string evt)
    {
        foreach (var callback in subscribers.ToArray())
        {
            callback(evt);
        }
    }

    private static int DayNumber(DateTime date)
    {
        return (int)(date.Ticks / TimeSpan.TicksPerDay);
    }
}
