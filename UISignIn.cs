/*
 * A sign-in form that keeps the username and password in PlayerPrefs. OnEnable restores the saved
 * values with validation held off, validates once, then selects the submit button. OnValidate
 * strips NGUI symbols, saves, and enables submit only when both fields are non-empty.
 * OnSubmitButton clears the selection, disables the button and saves.
 */
using UnityEngine;

public class UISignIn : MonoBehaviour
{
    const string usernameKey = "username";
    const string passwordKey = "password";

    public string username;
    public string password;
    public UIInput UserNameInput;
    public UIInput PasswordInput;
    public UIButton SubmitButton;

    /// <summary>
    /// OnValidate returns early while this is true. OnEnable holds it true while it fills the
    /// inputs and clears it before validating once.
    /// </summary>
    private bool skipValidation = true;

    private void OnEnable()
    {
        this.skipValidation = true;

        // Reset the controls' settings
        this.UserNameInput.label.maxLineCount = 1;
        this.PasswordInput.label.maxLineCount = 1;

        if (PlayerPrefs.HasKey(UISignIn.usernameKey))
        {
            this.UserNameInput.value = PlayerPrefs.GetString(UISignIn.usernameKey);
        }

        if (PlayerPrefs.HasKey(UISignIn.passwordKey))
        {
            this.PasswordInput.value = PlayerPrefs.GetString(UISignIn.passwordKey);
        }

        this.skipValidation = false;
        // The submit button then matches the restored values. For example, a saved username with
        // no password leaves it disabled.
        this.OnValidate();

        OnSubmit();
    }

    public void OnValidate()
    {
        if (this.skipValidation)
        {
            return;
        }

        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        this.username = NGUIText.StripSymbols(this.UserNameInput.value);
        this.password = NGUIText.StripSymbols(this.PasswordInput.value);

        // Saves before the checks, so partial or empty entries are stored too.
        this.Save();

        if (string.IsNullOrEmpty(this.username))
        {
            this.SubmitButton.isEnabled = false;
            return;
        }

        if (string.IsNullOrEmpty(this.password))
        {
            this.SubmitButton.isEnabled = false;
            return;
        }

        this.SubmitButton.isEnabled = true;
    }

    // On enter or Space
    public void OnSubmit()
    {
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        // Selecting the submit button lets a controller confirm or the Enter key act on it.
        UICamera.selectedObject = this.SubmitButton.gameObject;
    }

    private void Save()
    {
        PlayerPrefs.SetString(UISignIn.usernameKey, this.username);
        PlayerPrefs.SetString(UISignIn.passwordKey, this.password);
        PlayerPrefs.Save();
    }

    public void OnSubmitButton()
    {
        UICamera.selectedObject = null;
        this.SubmitButton.isEnabled = false;
        this.Save();
    }
}
