/*
 * Plays a full-screen movie with an optional skip button. Init instantiates the player and skip UI
 * prefabs, wires the button to VideoSkip and attaches the UI to the UI camera. PlayMovie fades out
 * music, starts playback and routes the player's end callback to VideoEnd. Skipping or finishing
 * tells the caller's delegate whether the movie was skipped, unloads the movie and resumes the
 * last music track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoviePlayerManager:Singleton<MoviePlayerManager>
{
	private GameObject media;
	private GameObject skipUI;
	private UIButton skipButton;
	private MediaPlayerFullScreenCtrl mpfc;
	private MediaPlayerCtrl mpc;
	private ResultDelegate completedOrSkip;	
	private MeshRenderer bgRenderer;
	private bool bSkip;

	public MoviePlayerManager()
	{

	}

	public override void Init()
	{
		base.Init();
		media = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Movie/FullScreen")) as GameObject;
		skipUI = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Movie/SkipUI"), Vector3.zero, Quaternion.identity) as GameObject;
		mpfc = media.GetComponentInChildren<MediaPlayerFullScreenCtrl>();
		mpc = media.GetComponentInChildren<MediaPlayerCtrl>();
		skipButton = skipUI.GetComponentInChildren<UIButton>();
		// The handler is added only when the button has none, so repeated Init calls do not stack
		// VideoSkip.
		if(skipButton != null && skipButton.onClick.Count <= 0) skipButton.onClick.Add(new EventDelegate(VideoSkip));
		
		bgRenderer = media.transform.FindChild("BG_PLANE").GetComponent<MeshRenderer>();
		AttachCamera();
	}
	
	public void PlayMovie(string path, ResultDelegate InCompletedOrSkip, Color bgColor, float fDelaySecondsSkip)
	{
		if(string.IsNullOrEmpty(path))
			return;
		
		Singleton<MusicManager>.instance.StopAllMusic(1.0f);
		
		if(!this.gameObject.activeSelf)
			this.gameObject.SetActive(true);
		
		// Cleared for each movie, so the guard in VideoSkip accepts one skip for this playback.
		bSkip = false;
		
		mpc.SetVolume(ConfigManager.instance.GetWantedFloat(ConfigType.CT_BGMVolume));
		mpc.Load(path);		
		mpc.SeekTo(0);
		mpc.Play();
		mpc.m_bAutoPlay = true;
		
		if(!media.activeSelf)
			media.SetActive(true);

		completedOrSkip = InCompletedOrSkip;

		mpc.OnEnd = VideoEnd;	
		
		if(bgRenderer != null)
		{
			bgRenderer.material.color = bgColor;
		}
		
		// A negative delay hides the skip button for the whole movie, zero shows it at once, and a
		// positive value hides it and shows it after that many seconds.
		if(fDelaySecondsSkip < 0)
		{
			if(skipUI != null && skipUI.gameObject.activeSelf)
				skipUI.gameObject.SetActive(false);
		}
		else if(fDelaySecondsSkip == 0)
		{
			if(!skipUI.gameObject.activeSelf)
				skipUI.gameObject.SetActive(true);
		}
		else
		{
			if(skipUI.gameObject.activeSelf)
			{
				skipUI.gameObject.SetActive(false);
			}
			
			StartCoroutine(DelayShowSkipUI(fDelaySecondsSkip));
		}
	}
	
	private IEnumerator DelayAutoEnd(float fDelaySeconds)
	{
		yield return new WaitForSeconds(fDelaySeconds);
		
		VideoSkip();		
	}
	
	public void Close()
	{
		if(media.activeSelf)
			media.SetActive(false);
		
		if(skipUI.activeSelf)
			skipUI.SetActive(false);
		
		this.gameObject.SetActive(false);		
	
		UnityEngine.Object.DestroyImmediate(media);
		UnityEngine.Object.DestroyImmediate(skipUI);
		UnityEngine.Object.DestroyImmediate(this.gameObject);
	}
	
	private IEnumerator DelayShowSkipUI(float fDelaySeconds)
	{
		yield return new WaitForSeconds(fDelaySeconds);
		
		if(!skipUI.activeSelf)
			skipUI.SetActive(true);
	}

	private void VideoSkip()
	{			
		// Ignores presses after the first; the skip is then routed through OnEnd, which PlayMovie
		// set to VideoEnd, so the delegate receives true.
		if(bSkip == true)
			return;
		
		bSkip = true;
		
		if(mpc != null)
		{
			mpc.Pause();			
			if(mpc.OnEnd != null)
				mpc.OnEnd();
		}
		else
		{
			VideoEnd();			
		}
	}

	private void VideoEnd()
	{
		if( completedOrSkip != null )
		{			
			// bSkip is false here on a natural end and true after VideoSkip.
			completedOrSkip(bSkip);
		}
		
		if(mpc != null)
		{
			mpc.m_bAutoPlay = false;
			// OnEnd is cleared so that a later skip press cannot run this end handling again.
			mpc.OnEnd = null;
			mpc.UnLoad();
		}
		
		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
	}
	
	protected void AttachCamera()
	{
		GameObject uiCamera = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
		// If there is no UI camera yet, the method subscribes itself to AttachCameraDele and
		// returns, so it runs again when that delegate fires.
		if(uiCamera == null)
		{
			SingletonUiInterface.AttachCameraDele += AttachCamera;
			return;
		}
		
		UIAnchor[] allUiBoxes = this.skipUI.GetComponentsInChildren<UIAnchor>();
		
		Camera cameraCom = uiCamera.GetComponent<Camera>();
		
		this.skipUI.transform.parent = cameraCom.transform;
		NGUITools.SetLayer(this.skipUI, uiCamera.layer);
		this.skipUI.transform.localPosition = Vector3.zero;
		this.skipUI.transform.localRotation = Quaternion.identity;
		this.skipUI.transform.localScale = Vector3.one;
		
		// Each UIAnchor is pointed at the UI camera so that the anchored widgets position
		// themselves against it.
		for(int i=0; i<allUiBoxes.Length; ++i)
		{
			allUiBoxes[i].uiCamera = cameraCom;
		}
	}	
}
