// Stand-in for the UnbiasedTime plug-in (global namespace): the device clock plus the host's clock offset (StubEngine.Engine.Now).
using System;
using System.Collections.Generic;

public class UnbiasedTime
{
    private static UnbiasedTime instance;

    private readonly List<Action> subscribers = new List<Action>();

    /// <summary>
    /// The session starts on the first frame after the instance is made; then the subscribers are called.
    /// </summary>
    public bool IsSessionStarted { get; private set; }

    public static UnbiasedTime Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UnbiasedTime();
                StubEngine.Engine.OnFrame += instance.StartSession;
            }
            return instance;
        }
    }

    public static bool HasInstance()
    {
        return instance != null;
    }

    public DateTime Now()
    {
        return StubEngine.Engine.Now;
    }

    /// <summary>
    /// The callback runs once the session has started: at once when it already has.
    /// </summary>
    public void Subscribe(Action callback)
    {
        if (IsSessionStarted)
        {
            callback();
        }
        else if (!subscribers.Contains(callback))
        {
            subscribers.Add(callback);
        }
    }

    public void Unsubscribe(Action callback)
    {
        subscribers.Remove(callback);
    }

    private void StartSession(float scaledDelta, float unscaledDelta)
    {
        StubEngine.Engine.OnFrame -= StartSession;
        IsSessionStarted = true;
        foreach (Action callback in subscribers.ToArray())
        {
            callback();
        }
        subscribers.Clear();
    }
}
