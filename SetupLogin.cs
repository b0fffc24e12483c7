/*
 * Sign-in page that passes the entered name and password to the online controller. Success is
 * hooked for as long as the page is enabled, and it collapses the page and raises onNext. Failure
 * is hooked per attempt, and it resets the page and shows the failure notice.
 */
using UnityEngine;
using System;

/// <summary>
/// Awake reads both components, so they must be present on this object.
/// </summary>
[RequireComponent(typeof(UIAnimatedToogle))]
[RequireComponent(typeof(UISignIn))]
public class SetupLogin : MonoBehaviour 
{
	private UISignIn signInPanel;
	public UITweenable loginFailed;
	
	public event Action onNext;
	
	private UIAnimatedToogle toogle;

	private void Awake()
	{
		toogle = GetComponent<UIAnimatedToogle>();
		signInPanel = GetComponent<UISignIn>();
	}
	
	public void Reset()
	{
		SetStartEnabled(true);
	}

	private void Hide()
	{
		SetStartEnabled(false);
		toogle.colapse(false);
	}
	
	private void OnEnable()
	{
		OnlineGameController.Get.authenticationSucessful += OnNext; 
	}
	
	private void OnDisable()
	{
		OnlineGameController.Get.authenticationSucessful -= OnNext;
		OnlineGameController.Get.authenticationFailed -= OnAuthenticationFailed;
	}
	
	private void OnNext(GameObject go)
	{
		OnlineGameController.Get.authenticationFailed -= OnAuthenticationFailed;
		OnNext();
	}
	
	private void OnNext()
	{
		Hide();
		if (onNext != null)
			onNext();
	}
	
	
	private void SetStartEnabled(bool isEnabled)
	{
	}

	void OnAuthenticationFailed(string error)
	{	
		Util.Debug.Log("SetupLogin: OnAuthenticationFailed");
		this.Reset();
		this.loginFailed.expand(false);
	}
	
	public void Authenticate()
	{
		Util.Debug.Log("SetupLogin: about to Atuhenticate", signInPanel.username);		
		this.loginFailed.colapse();
		// Removing the handler before adding it keeps only one failure handler, however many times
		// the user retries.
		OnlineGameController.Get.authenticationFailed -= OnAuthenticationFailed;
		OnlineGameController.Get.authenticationFailed += OnAuthenticationFailed;
		OnlineGameController.Get.Authenticate(signInPanel.username, signInPanel.password);
	}
}
