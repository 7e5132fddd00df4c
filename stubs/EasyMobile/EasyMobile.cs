// Stand-in for EasyMobile's NotificationContent, Notifications, StoreReview and RatingDialogContent (EasyMobile).
using System;

namespace EasyMobile
{
    public class NotificationContent
    {
        public string body;
    }

    public static class Notifications
    {
        private static bool initialized;

        public static bool IsInitialized()
        {
            return initialized;
        }

        public static void Init()
        {
            initialized = true;
        }
    }

    public class RatingDialogContent
    {
        public RatingDialogContent(string title, string content, string lowRatingTip, string highRatingTip,
            string notNowButtonText, string dontAskAgainButtonText, string rateButtonText,
            string cancelButtonText, string feedbackButtonText)
        {
        }
    }

    public static class StoreReview
    {
        public enum UserAction
        {
            Refuse,
            Postpone,
            Feedback,
            Rate
        }

        private static bool disabled;

        /// <summary>
        /// The native rating dialog: with nobody here to answer it, it is dismissed (Postpone). Nothing is
        /// shown once rating requests are disabled.
        /// </summary>
        public static void RequestRating(RatingDialogContent content, Action<UserAction> callback)
        {
            if (disabled)
            {
                return;
            }
            if (callback != null)
            {
                callback(UserAction.Postpone);
            }
        }

        public static void DisableRatingRequest()
        {
            disabled = true;
        }
    }
}
