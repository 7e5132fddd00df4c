// Stand-in for DoozyUI's UIElement: a named UI panel shown and hidden by activating it, raising its in and out animation events.
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public string elementName = "";
        public string elementCategory = "";

        public UnityEvent OnInAnimationsStart = new UnityEvent();
        public UnityEvent OnInAnimationsFinish = new UnityEvent();
        public UnityEvent OnOutAnimationsStart = new UnityEvent();
        public UnityEvent OnOutAnimationsFinish = new UnityEvent();

        /// <summary>
        /// Shown means active.
        /// </summary>
        public bool isVisible
        {
            get { return this != null && gameObject.activeSelf; }
        }

        private void Awake()
        {
            UIManager.Register(this);
        }

        /// <summary>
        /// Activates the element (its OnEnable runs first), then raises OnInAnimationsStart and
        /// OnInAnimationsFinish (the animations are instant). Nothing happens when it is already shown.
        /// </summary>
        public void Show()
        {
            if (isVisible)
            {
                return;
            }
            gameObject.SetActive(true);
            OnInAnimationsStart.Invoke();
            OnInAnimationsFinish.Invoke();
        }

        /// <summary>
        /// Raises OnOutAnimationsStart, deactivates the element (the out animation is instant), then
        /// raises OnOutAnimationsFinish, so the element is hidden when that event fires. Nothing happens
        /// when it is already hidden.
        /// </summary>
        public void Hide()
        {
            if (!isVisible)
            {
                return;
            }
            OnOutAnimationsStart.Invoke();
            gameObject.SetActive(false);
            OnOutAnimationsFinish.Invoke();
        }
    }
}
