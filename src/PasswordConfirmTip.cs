using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for the cheat password. Confirm closes the tip; only the right password calls back.
/// </summary>
public class PasswordConfirmTip : MonoBehaviour
{
    [SerializeField]
    InputField passwordInput;
    [SerializeField]
    Button confirmButton;

    string password;
    Action onConfirmed;

    void OnEnable()
    {
        confirmButton.onClick.AddListener(OnClickedConfirmButton);
    }

    void OnDisable()
    {
        confirmButton.onClick.RemoveListener(OnClickedConfirmButton);
    }

    public void Initialize(string password, Action onConfirmed)
    {
        this.password = password;
        this.onConfirmed = onConfirmed;
        passwordInput.text = "";
        gameObject.SetActive(true);
    }

    void OnClickedConfirmButton()
    {
        gameObject.SetActive(false);
        // An empty password from the server never matches, so an empty field opens nothing.
        if (!string.IsNullOrEmpty(password) && passwordInput.text == password && null != onConfirmed)
        {
            onConfirmed();
        }
    }
}
