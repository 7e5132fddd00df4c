// Stand-in for Odin's Sirenix.Utilities.GlobalConfig<T>: a config asset loaded from Resources under the type's name.
using UnityEngine;

namespace Sirenix.Utilities
{
    public class GlobalConfig<T> : ScriptableObject where T : GlobalConfig<T>, new()
    {
        private static T instance;

        /// <summary>
        /// Resources.Load&lt;T&gt;(typeof(T).Name), i.e. Resources/&lt;TypeName&gt;.json; a new empty T when none.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<T>(typeof(T).Name);
                    if (instance == null)
                    {
                        instance = new T();
                    }
                }
                return instance;
            }
        }
    }
}
