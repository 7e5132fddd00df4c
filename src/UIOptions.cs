/*
 * Drives the options screen: music and sound toggles, a language dropdown, premium buttons, and a
 * hidden route to a debug console. Start copies the current audio and language state into the
 * controls. OnEnable resets the cheat state and subscribes the handlers, and OnDisable removes
 * them. Six taps on the cheat button request a password from Remote Settings. Once it arrives, a
 * password prompt opens, and confirming it shows the console along with a blocking button that
 * restores button clicks after the console closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EasyMobile;
using System;

using DG.Tweening;
using DoozyUI;
using Opencoding.Console;

public class UIOptions : MonoBehaviour
{
	#region Variables
	[SerializeField] Text versionLabel;

	[SerializeField] Toggle musicToggle;
	[SerializeField] Toggle soundToggle;

	[SerializeField] Dropdown languageDropDown;

	[SerializeField] SuperTextMesh buyPremiumText;

	[SerializeField] Button cheatButton;
	[SerializeField] Button cheatBlockButton;
	[SerializeField] PasswordConfirmTip passwordTip;

	[SerializeField] Button buyPremiumUserButton;
	[SerializeField] Button isPremiumUserButton;

	bool updatingPassword;

	int cheatTouchCounter;
	#endregion

	#region Standard Unity Methods
	void Start()
	{
		// - common init
		versionLabel.text = "Version " + Application.version;

		UIManager.MusicCheck();
		UIManager.SoundCheck();

		// Listeners were attached in OnEnable, which runs before Start, so these assignments can
		// fire the toggle handlers; at that point the incoming value already equals the manager's
		// state.
		musicToggle.isOn = UIManager.Instance.isMusicOn;
		soundToggle.isOn = UIManager.Instance.isSoundOn;

		// relactive language list by scripts.
		languageDropDown.value = I2.Loc.LocalizationManager.GetAllLanguages(true).IndexOf(I2.Loc.LocalizationManager.CurrentLanguage);
	}

	void OnEnable()
	{
		// Each time the screen opens, the tap count and any pending-request flag reset, and the
		// prompt and blocking button start hidden.
		updatingPassword = false;
		cheatTouchCounter = 0;
		passwordTip.gameObject.SetActive(false);
		cheatBlockButton.gameObject.SetActive(false);

		// - common init
		Messenger<bool>.AddListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);

		musicToggle.onValueChanged.AddListener(OnMusicToggleChanged);
		soundToggle.onValueChanged.AddListener(OnSoundToggleChanged);
		languageDropDown.onValueChanged.AddListener(OnLanguageValueChanged);

		// - tool
		cheatButton.onClick.AddListener(ClickedCheatButton);

		buyPremiumUserButton.onClick.AddListener(ClickedBuyPremiumButton);
		isPremiumUserButton.onClick.AddListener(ClickedIsPremiumButton);

		CheckPremiumButtonStatus(SaveData.IS_PREMIUM_USER.VALUE);
	}

	void OnDisable()
	{
		Input.multiTouchEnabled = false;

		Messenger<bool>.RemoveListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);

		musicToggle.onValueChanged.RemoveListener(OnMusicToggleChanged);
		soundToggle.onValueChanged.RemoveListener(OnSoundToggleChanged);
		languageDropDown.onValueChanged.RemoveListener(OnLanguageValueChanged);

		cheatButton.onClick.RemoveListener(ClickedCheatButton);

		buyPremiumUserButton.onClick.RemoveListener(ClickedBuyPremiumButton);
		isPremiumUserButton.onClick.RemoveListener(ClickedIsPremiumButton);
	}
	#endregion

	#region Methods

	private void ClickedBuyPremiumButton()
    {
		UICaller.SHOW_BUY_PREMIUM();
    }

	private void ClickedIsPremiumButton()
    {
		UICaller.SHOW_MANAGEMENT_PREMIUM();
		UIManager.PlaySound("Click");
    }

	private void PremiumUser_Listener(bool isPremiumUser)
	{
		CheckPremiumButtonStatus(isPremiumUser);
	}

	private void CheckPremiumButtonStatus(bool isPremiumUser)
    {
		buyPremiumUserButton.gameObject.SetActive(false);
		isPremiumUserButton.gameObject.SetActive(false);
	}

	private void OnMusicToggleChanged(bool value)
	{
		UIManager.MusicCheck();
		// ToggleMusic runs only when the toggle differs from the manager's state, so repeated or
		// echoed events do not flip music twice.
		if (value != UIManager.Instance.isMusicOn)
		{
			UIManager.ToggleMusic();

		}
		// Music is then started or stopped to match the final state, whether or not a toggle
		// happened.
		if (UIManager.Instance.isMusicOn)
			UIManager.PlayMusic(GameSettings.MUSIC_STRING, true);
		else
			UIManager.StopMusic();

		// The click sound is played only after loading completes, so changes made during startup
		// stay silent.
		if (GameManager.Instance.GameIsLoadCompleted)
			UIManager.PlaySound("Click");
	}

	private void OnSoundToggleChanged(bool value)
	{
		UIManager.SoundCheck();
		// As with music, ToggleSound runs only on a real difference, and the click sound is
		// guarded by the same load check.
		if (value != UIManager.Instance.isSoundOn)
		{
			UIManager.ToggleSound();
		}

		if (GameManager.Instance.GameIsLoadCompleted)
			UIManager.PlaySound("Click");
	}

	private void OnLanguageValueChanged(int value)
	{
		// Maps the dropdown index back through the same language list that Start used.
		I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.GetAllLanguages(true)[value];
	}

	private void ClickedCheatButton()
	{
		if (updatingPassword) return;

		cheatTouchCounter++;
		// Six taps on the hidden button fetch the console password from Remote Settings.
		// updatingPassword blocks a second request until the first completes.
		if (cheatTouchCounter >= 6)
		{
			updatingPassword = true;
			cheatTouchCounter = 0;

			// The handler is attached just before ForceUpdate and detached inside the handler, so
			// it runs once per request.
			RemoteSettings.Completed += OnCheatPassWordUpdated;
			RemoteSettings.ForceUpdate();
		}
	}

	private void OnCheatPassWordUpdated(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
	{
		updatingPassword = false;
		RemoteSettings.Completed -= OnCheatPassWordUpdated;

		Debug.Log("DLAC +++++ CheatPassWordUpdated! | UpdatedFromServer: " + wasUpdatedFromServer + " | SettingsChanged: " + settingsChanged + " | ServerResponse: " + serverResponse);
		// The prompt opens only for a value that came from the server while the screen is still
		// active; otherwise taps start counting again from zero.
		if (gameObject.activeInHierarchy && wasUpdatedFromServer)
		{
			passwordTip.Initialize(RemoteSettings.GetString("CheatPassWord"), ShowTouchConsole);
		}
	}

	private void ShowTouchConsole()
	{
		// Other UI button clicks stay disabled until the blocking button is pressed after the
		// console closes.
		cheatBlockButton.gameObject.SetActive(true);
		cheatBlockButton.onClick.AddListener(ClickedCheatBlockButton);

		UIManager.DisableButtonClicks();
		DebugConsole.Instance.ShowConsoleInstantly();
	}

	private void ClickedCheatBlockButton()
	{
		// Presses while the console is still visible are ignored, so clicks are restored only once
		// it is hidden.
		if (DebugConsole.IsVisible)
			return;

		UIManager.EnableButtonClicks();

		cheatBlockButton.onClick.RemoveListener(ClickedCheatBlockButton);
		cheatBlockButton.gameObject.SetActive(false);
	}
	#endregion
}
