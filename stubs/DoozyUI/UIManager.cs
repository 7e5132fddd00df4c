// Stand-in for DoozyUI's UIManager: UI elements by name and category, button-click blocking, music and sound switches.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    public class UIManager : MonoBehaviour
    {
        private const string MusicKey = "DoozyUI_MusicState";
        private const string SoundKey = "DoozyUI_SoundState";

        private static UIManager instance;
        private static readonly List<UIElement> elements = new List<UIElement>();
        private static int disableButtonClicksCount;
        private static AudioSource musicAudioSource;

        public bool isMusicOn = true;
        public bool isSoundOn = true;

        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    new GameObject("UIManager").AddComponent<UIManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// True while DisableButtonClicks has been called more often than EnableButtonClicks; UIButtons
        /// ignore clicks then.
        /// </summary>
        public bool ButtonClicksDisabled
        {
            get { return disableButtonClicksCount > 0; }
        }

        public static bool IsClickable
        {
            get { return disableButtonClicksCount == 0; }
        }

        /// <summary>
        /// The music player; AdsManager pauses it for an ad and plays it again after.
        /// </summary>
        public static AudioSource MusicAudioSource
        {
            get
            {
                if (musicAudioSource == null && Instance != null)
                {
                    musicAudioSource = Instance.gameObject.AddComponent<AudioSource>();
                }
                return musicAudioSource;
            }
        }

        private void Awake()
        {
            instance = this;
            MusicCheck();
            SoundCheck();
        }

        // ---- Elements

        /// <summary>
        /// For the host: registers an element (also an inactive one, whose Awake has not run). Elements
        /// register themselves when they awake.
        /// </summary>
        public static void Register(UIElement element)
        {
            if (element != null && !elements.Contains(element))
            {
                elements.Add(element);
            }
        }

        /// <summary>
        /// The live elements with that name in that category (any category when category is null).
        /// </summary>
        public static List<UIElement> GetUiElements(string elementName, string elementCategory)
        {
            elements.RemoveAll(e => e == null);
            return elements.FindAll(e => e.elementName == elementName
                && (elementCategory == null || e.elementCategory == elementCategory));
        }

        public static List<UIElement> GetVisibleUIElements()
        {
            elements.RemoveAll(e => e == null);
            return elements.FindAll(e => e.isVisible);
        }

        public static void ShowUiElement(string elementName, string elementCategory)
        {
            foreach (UIElement e in GetUiElements(elementName, elementCategory))
            {
                e.Show();
            }
        }

        public static void HideUiElement(string elementName, string elementCategory)
        {
            foreach (UIElement e in GetUiElements(elementName, elementCategory))
            {
                e.Hide();
            }
        }

        /// <summary>
        /// The UICanvas named "MasterCanvas"; made (a Canvas with a RectTransform) when there is none and
        /// createIfNotFound is true.
        /// </summary>
        public static UICanvas GetMasterCanvas(bool createIfNotFound)
        {
            UICanvas canvas = UICanvas.Find(UICanvas.MasterCanvasName);
            if (canvas == null && createIfNotFound)
            {
                var go = new GameObject(UICanvas.MasterCanvasName);
                go.AddComponent<RectTransform>();
                go.AddComponent<Canvas>();
                canvas = go.AddComponent<UICanvas>();
                UICanvas.Register(canvas);
            }
            return canvas;
        }

        // ---- Button clicks

        public static void DisableButtonClicks()
        {
            disableButtonClicksCount++;
        }

        public static void EnableButtonClicks()
        {
            disableButtonClicksCount = Math.Max(0, disableButtonClicksCount - 1);
        }

        // ---- Music and sound (kept in PlayerPrefs)

        public static void MusicCheck()
        {
            Instance.isMusicOn = PlayerPrefs.GetInt(MusicKey, 1) == 1;
        }

        public static void SoundCheck()
        {
            Instance.isSoundOn = PlayerPrefs.GetInt(SoundKey, 1) == 1;
        }

        public static void ToggleMusic()
        {
            Instance.isMusicOn = !Instance.isMusicOn;
            PlayerPrefs.SetInt(MusicKey, Instance.isMusicOn ? 1 : 0);
            Console.WriteLine("[music] " + (Instance.isMusicOn ? "on" : "off"));
        }

        public static void ToggleSound()
        {
            Instance.isSoundOn = !Instance.isSoundOn;
            PlayerPrefs.SetInt(SoundKey, Instance.isSoundOn ? 1 : 0);
            Console.WriteLine("[sound] " + (Instance.isSoundOn ? "on" : "off"));
        }

        public static void PlayMusic(string musicName, bool loop)
        {
            if (Instance.isMusicOn)
            {
                Console.WriteLine("[music] play " + musicName);
            }
        }

        public static void StopMusic()
        {
            Console.WriteLine("[music] stop");
        }

        public static void PlaySound(string soundName)
        {
            if (Instance.isSoundOn)
            {
                Console.WriteLine("[sound] " + soundName);
            }
        }
    }
}
