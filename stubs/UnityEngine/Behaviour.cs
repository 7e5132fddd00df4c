// Stand-in for Unity's Behaviour (a component with an enabled flag; MonoBehaviours get OnEnable/OnDisable on toggling).
using StubEngine;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (this is MonoBehaviour b)
                {
                    Lifecycle.EnabledChanged(b);
                }
            }
        }
    }
}
