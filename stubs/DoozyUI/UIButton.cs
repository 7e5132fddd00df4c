// Stand-in for DoozyUI's UIButton: a button whose click shows and hides UI elements by name and raises OnClick.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
    public class UIButton : MonoBehaviour
    {
        /// <summary>
        /// Elements hidden, then shown, on click: "Name" (any category) or "Category/Name".
        /// </summary>
        public List<string> hideElements = new List<string>();
        public List<string> showElements = new List<string>();

        public UnityEvent OnClick = new UnityEvent();

        public bool interactable = true;

        public bool Interactable
        {
            get { return interactable; }
            set { interactable = value; }
        }

        public RectTransform RectTransform
        {
            get
            {
                RectTransform rt = GetComponent<RectTransform>();
                return rt != null ? rt : gameObject.AddComponent<RectTransform>();
            }
        }

        /// <summary>
        /// For the host's tap: does nothing (returns false) while the button is inactive, not
        /// interactable or while UIManager has button clicks disabled; otherwise hides and shows its
        /// elements and raises OnClick.
        /// </summary>
        public bool ExecuteClick()
        {
            if (!gameObject.activeInHierarchy || !interactable || !UIManager.IsClickable)
            {
                return false;
            }
            foreach (string entry in hideElements)
            {
                string category;
                string name = Split(entry, out category);
                UIManager.HideUiElement(name, category);
            }
            foreach (string entry in showElements)
            {
                string category;
                string name = Split(entry, out category);
                UIManager.ShowUiElement(name, category);
            }
            OnClick.Invoke();
            return true;
        }

        private static string Split(string entry, out string category)
        {
            int slash = entry.IndexOf('/');
            category = slash < 0 ? null : entry.Substring(0, slash);
            return slash < 0 ? entry : entry.Substring(slash + 1);
        }
    }
}
