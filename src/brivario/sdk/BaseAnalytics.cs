using System;
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;

namespace brivario.sdk
{
    /// <summary>
    /// One analytics service registered in SdkController under its SdkName.
    /// </summary>
    public abstract class BaseAnalytics
    {
        public abstract string SdkName { get; }

        public virtual void OnStart()
        {
        }

        public virtual void OnAppPaused()
        {
        }

        public virtual void OnAppResume()
        {
        }

        public abstract void TrackSimpleEvent(string name, string data);

        /// <summary>
        /// jsonObject is a [System.Serializable] object (its public fields become the parameters)
        /// or a dictionary of parameter names to values.
        /// </summary>
        public abstract void TrackJsonEvent(string name, object jsonObject);

        public abstract void TrackSimpleJsonEvent(string name, JSONObject jsonObject);

        /// <summary>
        /// The parameters of a json event as text: a dictionary's entries, or the public fields
        /// of a serializable object.
        /// </summary>
        protected static IEnumerable<KeyValuePair<string, string>> GetParameters(object jsonObject)
        {
            if (null == jsonObject)
            {
                yield break;
            }
            var dict = jsonObject as IDictionary<string, string>;
            if (null != dict)
            {
                foreach (var p in dict)
                {
                    yield return p;
                }
                yield break;
            }
            foreach (FieldInfo f in jsonObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                yield return new KeyValuePair<string, string>(f.Name, Convert.ToString(f.GetValue(jsonObject)));
            }
        }
    }
}
