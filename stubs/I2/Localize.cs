// Stand-in for I2 Localization's Localize component: a label set up in the editor with a term shows
// that term in the current language, and again whenever the language changes.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term;

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        void OnLocalize()
        {
            GetComponent<Text>().text = LocalizationManager.GetTranslation(Term);
        }
    }
}
