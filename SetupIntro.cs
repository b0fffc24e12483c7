/*
 * Intro page that can play the introduction video and returns to the menu. OnEnable hides the
 * video and starts the effects. OnIntroduction starts the video with OnMenu as its callback and
 * stops the effects, but leaves the panel expanded. OnMenu then collapses the panel and raises
 * onMenu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SetupIntro : MonoBehaviour 
{
	public List<DeactivableParticleSystem> deactivableFx;
	
	public string videoName = "Introduction";
	
	public event Action onMenu;
	
	public SetupVideo video;
	
	private UIAnimatedToogle toogle;

	private void Awake()
	{
		toogle = GetComponent<UIAnimatedToogle>();
	}
	
	public void Hide(bool colapse = true)
	{
		foreach (var deactivableFx in this.deactivableFx)
		{
			deactivableFx.Deactivate();
		}
		if (colapse)
			toogle.colapse(false);
	}

	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
			OnMenu();
	}
	
	private void OnEnable()
	{
		NGUITools.SetActive(video.gameObject, false);
		toogle.onFinished += onFinished;
		
		foreach (var deactivableFx in this.deactivableFx)
		{
			deactivableFx.Activate();
		}
	}
	
	private void OnDisable()
	{
		toogle.onFinished -= onFinished;
	}
	
	private void onFinished(bool isExpand)
	{
		if (isExpand)
			GetComponent<UIWidget>().Invalidate(true);
	}
	
	public void OnIntroduction()
	{	
		video.Play(videoName, new Action(OnMenu), false);
		Hide(false);
	}
	
	public void OnMenu()
	{
		Hide();
		
		if (onMenu != null)
			onMenu();
	}
}
