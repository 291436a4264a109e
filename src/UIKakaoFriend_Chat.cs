using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kakao group chats tab: the player's chats to invite into the game and today's invite count.
/// </summary>
public class UIKakaoFriend_Chat : MonoBehaviour
{
	/// <summary>The open tab, for the rows to refresh the count after an invite.</summary>
	public static UIKakaoFriend_Chat current;

	public UIGrid Grid;
	public UILabel LbInviteCount;

	readonly List<UIKakaoChatItem> rows = new List<UIKakaoChatItem>();

	void OnEnable()
	{
		current = this;
		List<KakaoChatInfo> chats = Singleton<KakaoHandler>.instance.chats;
		while (rows.Count < chats.Count)
		{
			UIKakaoChatItem row = NGUITools.AddChild(Grid.gameObject, UIKakaoChatItem.GetPrefab_UIKakaoChatItem() as GameObject).GetComponent<UIKakaoChatItem>();
			row.cachedGameObject = row.gameObject;
			rows.Add(row);
		}
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].cachedGameObject.SetActive(i < chats.Count);
			if (i < chats.Count) rows[i].SetData(i, chats[i]);
		}
		Grid.Reposition();
		RefreshInviteCount();
	}

	void OnDisable()
	{
		if (current == this)
			current = null;
	}

	public void RefreshInviteCount()
	{
		KakaoHandler kakao = Singleton<KakaoHandler>.instance;
		LbInviteCount.text = string.Format("{0}/{1}", kakao.todayInviteGroupCount, kakao.todayInviteGroupLImit);
	}
}
