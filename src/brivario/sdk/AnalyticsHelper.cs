using System;
using System.Collections.Generic;
using brivario.sdk.adjust;

namespace brivario.sdk
{
    /// <summary>
    /// The game's tracking calls. Each becomes one event of the Adjust service, named by its
    /// EventName token, with parameters keyed by ArgName.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void ReportAdjustEvent(string token, Dictionary<string, string> parameters)
        {
            DLSingleton<SdkController>.Instance.TrackEventByJson(token, parameters, AnalyticsAdjust.SDK_NAME);
        }

        /// <summary>
        /// balance is the currency total after the gain.
        /// </summary>
        public static void TrackAddCoin(string currency, string source, int amount, uint balance)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add(ArgName.CURRENCY_TYPE, currency);
            parameters.Add(ArgName.GET_FROM, source);
            parameters.Add(ArgName.AMOUNT, Convert.ToString(amount));
            parameters.Add(ArgName.COIN_AMOUNT, Convert.ToString(balance));
            ReportAdjustEvent(EventName.N_GT_GET_COINS, parameters);
        }

        /// <summary>
        /// balance is the currency total after the spending.
        /// </summary>
        public static void TrackConsumeCoin(string currency, string reason, int amount, uint balance)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add(ArgName.CURRENCY_TYPE, currency);
            parameters.Add(ArgName.N_METHOD, reason);
            parameters.Add(ArgName.AMOUNT, Convert.ToString(amount));
            parameters.Add(ArgName.COIN_AMOUNT, Convert.ToString(balance));
            ReportAdjustEvent(EventName.N_GT_COST_COINS, parameters);
        }

        public static void TrackGuide(string step)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add(ArgName.N_GUIDE_NAME, step);
            ReportAdjustEvent(EventName.N_GT_GUIDE, parameters);
        }

        public static void TrackNewItem(string source, int count)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add(ArgName.GET_FROM, source);
            parameters.Add(ArgName.ITEM_AMOUNT, Convert.ToString(count));
            ReportAdjustEvent(EventName.N_GT_GET_ITEM, parameters);
        }
    }
}
