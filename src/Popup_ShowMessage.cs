/*
 * Queues title and description pairs and shows them one at a time on a single panel. PushMessage
 * only adds to the list, and ShowMessage starts playback. Each message stays up for 2.5 seconds
 * before WaitTime hides the panel and Pop_Message takes the next one. When the list is empty, the
 * window closes.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 2015.08.03 타이틀 메세지 처리
/// </summary>
public class Popup_ShowMessage : Singleton_AssetUI<Popup_ShowMessage>
{
	[SerializeField] private GameObject Parent = null;
    [SerializeField] private UILabel LbTitle = null;
    [SerializeField] private UILabel LbDesc = null;

	public struct SMessage
	{
		public string title;
		public string desc;
	}
	
	// 우선 배열에 저장해놨다가 슬립으로 하나씩 처리 되도록
	private List<SMessage> ListMessage = new List<SMessage>();
	private bool isPlaying = false;
	
	public override void Init()
	{
		base.Init();
		Parent.SetActive(false);
	}

	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}

	public void PushMessage(string title, string desc)
	{
		SMessage tmp;
		tmp = new SMessage();
		tmp.title = title;
		tmp.desc = desc;
		ListMessage.Add(tmp);
	}

	public void ShowMessage(ResultDelegate dele = null)
	{
        // Calls made while a run is in progress are ignored, so the delegate passed to such a call
        // is dropped.
        if (isPlaying == true) return;

		isPlaying = true;
		resultDelegate = dele;
		
		if ( Parent.activeSelf == false )
		{
			Pop_Message();
		}		
	}

	void Pop_Message()
	{
		if ( ListMessage.Count <= 0)
		{
			isPlaying = false;
			// 다끝나면 꺼버리는것으로
			CloseWindow(false, true);
			return;
		}

		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_looby_result_complete);

        LbTitle.text = ListMessage[0].title;
        LbDesc.text = ListMessage[0].desc;

		// Taking from the front keeps messages in the order they were pushed.
		ListMessage.RemoveAt(0);

		Parent.SetActive(true);

		StartCoroutine(WaitTime());
	}

	IEnumerator WaitTime()
	{
		yield return new WaitForSeconds(2.5f);

		Parent.SetActive(false);

		Pop_Message();
	}

}
