/*
 * Shows the guild raid member list and the player's own raid summary. OpenUI keeps the given list
 * and fills the summary labels from the entry whose uid matches the player's user sequence.
 * ResetMemberData then hands the list to a UIWrapContent, which recycles the uiMembers rows
 * through OnInitializeMemberList as the view scrolls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The UI guild raid mng_ members.
/// </summary>
public class UIGuildRaidMng_Members : MonoBehaviour 
{
	/// <summary>
	/// The wrap item max.
	/// </summary>
	const int WrapItemMax = 10;
	
	private GameObject mGo;
	[HideInInspector] public GameObject cachedGameObject{	get{ if(mGo == null) mGo = gameObject;	return mGo;	}}
	
	/// <summary>
	/// List passed to OpenUI, held by reference rather than copied; CloseUI sets it to null.
	/// </summary>
	List<UIGuildMember_Raid.SGuildMemberRaid> ListMembers;
	public UIGuildMember_Raid[] uiMembers;
	public UIWrapContent WrapContent;
	public UIScrollView MemberScrollView;
	public UILabel LbMyName;
	public UILabel LbMyRank;
	public UILabel LbMyScore;
	public UILabel LbMyBattleCount;
	public UILabel LbMyPracticeCount;
	public UISprite SpRaidGrade;
	public UILabel LbRaidGrade;
	
	public void OpenUI(List<UIGuildMember_Raid.SGuildMemberRaid> InListMembers)
	{
		ListMembers = InListMembers;

		Utility.Game.sharedSB.Length = 0;
		// The practice count is set even when the player is absent from the list.
		LbMyPracticeCount.text = Utility.Game.GetCountFormat(Singleton<AccountInfo>.instance.guild.RaidExercisePlayCount, Singleton<ResourceManager>.instance.GetResGuildInfo().PracticeRaidJoinMax, false);
		
		for (int i=0; i<ListMembers.Count; i++)
		{
			Utility.Game.sharedSB.Length = 0;
			// Only the first matching entry is used; if none matches, the summary labels keep
			// whatever they showed before.
			if (ListMembers[i].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
			{
				LbMyName.text = ListMembers[i].name;
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildRaidMyRank), ListMembers[i].iRank);
				LbMyRank.text = Utility.Game.sharedSB.ToString();

				Utility.Game.sharedSB.Length = 0;
				LbMyScore.text = ListMembers[i].raidScore.ToString("n0");
				LbMyBattleCount.text = Utility.Game.GetCountFormat(ListMembers[i].raidPlayed, Singleton<ResourceManager>.instance.GetResGuildInfo().RaidJoinMax, false);

				if (ListMembers[i].raidRank <= 0)
					SpRaidGrade.cachedGameObject.SetActive(false);
				else
				{
					SpRaidGrade.cachedGameObject.SetActive(true);
					SpRaidGrade.spriteName = Utility.Game.GetRaidRankOfSprite(ListMembers[i].raidRank);
					LbRaidGrade.text = ListMembers[i].raidRank.ToString();
				}
				break;
			}
		}

		LbMyBattleCount.cachedGameObject.SetActive(true);
		LbMyPracticeCount.cachedGameObject.SetActive(true);
		cachedGameObject.SetActive(true);
		
		ResetMemberData();
	}

	public void CloseUI()
	{
		// These labels are hidden here and reshown in OpenUI.
		LbMyBattleCount.cachedGameObject.SetActive(false);
		LbMyPracticeCount.cachedGameObject.SetActive(false);

		ListMembers = null;
		cachedGameObject.SetActive(false);
	}
	
	private void ResetMemberData()
	{
		// Items are indexed from 0 downwards, so minIndex is the negated last index: 25 members
		// give -24, and OnInitializeMemberList turns realIndex -24 back into 24.
		WrapContent.minIndex = -1 * (ListMembers.Count - 1);
		// Registered once; later openings reuse the same handler, which reads ListMembers at call
		// time.
		if (WrapContent.onInitializeItem == null)
			WrapContent.onInitializeItem = OnInitializeMemberList;
		WrapContent.ResetChildPositions();
		
		MemberScrollView.ResetPosition();
		MemberScrollView.DisableSpring();
		
		if (!WrapContent.cachedGameObject.activeSelf)
			WrapContent.cachedGameObject.SetActive(true);
	}

	/// <summary>
	/// wrapIndex picks the pooled row in uiMembers, so that array has to line up with the wrap
	/// content's children; rows past the end of the list are hidden, and SetData gets the entry's
	/// stored iRank as its position.
	/// </summary>
	private void OnInitializeMemberList(GameObject go, int wrapIndex, int realIndex)
	{
		realIndex = Mathf.Abs(realIndex);
		
		if (ListMembers.Count > realIndex)
		{
			if (!uiMembers[wrapIndex].cachedGameObject.activeSelf)
				uiMembers[wrapIndex].cachedGameObject.SetActive(true);
			
			uiMembers[wrapIndex].SetData(ListMembers[realIndex].iRank, ListMembers[realIndex]);
		}
		else
		{
			if (uiMembers[wrapIndex].cachedGameObject.activeSelf)
				uiMembers[wrapIndex].cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Raises the click_ raid grade info event.
	/// </summary>
	public void OnClick_RaidGradeInfo()
	{
		Popup_RaidGradeTable.instance.OpenWindow();
	}
}
