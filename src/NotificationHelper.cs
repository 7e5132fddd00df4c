/*
 * Exposes static notification hooks. Scheduling logs its call and returns false, and
 * GetNotificationContent builds notification content whose body is the localized notification
 * text.
 */
using EasyMobile; 
using I2.Loc;
using UnityEngine;

public class NotificationHelper
{
    public static void TryToInit()
    {
    }

    public static bool ScheduleCheckInNotification()
    {
        Debug.Log("ScheduleCheckInNotification");

        return false;
    }

    public static void ClearPendingNotifications()
    {
    }

    static EasyMobile.NotificationContent GetNotificationContent()
    {
        var notifyContent = new EasyMobile.NotificationContent();
        notifyContent.body = ScriptLocalization.NotificationContent;

        return notifyContent;
    }
}
