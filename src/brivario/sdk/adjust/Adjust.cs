/*
 * Serializable argument shapes for ad analytics events, for use with TrackEventByJson.
 */
using System;
using UnityEngine;

namespace brivario.sdk.adjust
{
    [Serializable]
    public class ArgAdShow
    {
        public string ad_position;
        public string is_success;
    }

    [Serializable]
    public class ArgAdPosition
    {
        public string ad_position;
    }

    [Serializable]
    public class ArgAdView
    {
    }
}
