/*
 * Shows up to three raid friend-call buttons and one skill button for the friend currently
 * summoned. SetData fills the call buttons and hides the unused ones. callback_MemberSummon
 * refreshes them, shows the summoned friend's skill button and applies the stored auto-skill flag.
 * Update retries auto-summon whenever its timer passes and hides the skill button once that friend
 * dies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIBattleRaidMember : MonoBehaviour 
{
	[SerializeField] private UIGrid				MemberGrid;
	[SerializeField] private UIBattleCallFriend[]	Members = new UIBattleCallFriend[3];
	[SerializeField] private UIBattleSkill			SummonMember;
	
	private bool	isAutoSummon;
	private float	AutoSummonTimer = 0;
	private Unit	SummonFriend = null;
	
	public void SetData(List<Unit_Friend> member_list)
	{
		for( int i = 0; i < Members.Length; ++i ){
			
			if(Members[i] == null)
				continue;
			
			if( member_list.Count <= i ){
				Members[i].cachedGameObject.SetActive(false);
			} else {
				if(member_list[i].UltimateSkill != null)
				{
					// Switches off each listed member's ultimate-skill auto AI as the member is
					// bound to a button.
					member_list[i].UltimateSkill.SetAutoAI(false);
				}
				Members[i].SetData(member_list[i]);
			}
		}
		
		MemberGrid.repositionNow = true;
		
		// Any previous summon's skill button is hidden and its reference dropped whenever the
		// member list is reset.
		SummonMember.cachedGameObject.SetActive(false);
		SummonFriend = null;
	}
	
	public void SetAutoSkill(bool bActive)
	{
		if(SummonMember != null) SummonMember.SetAutoSkill(bActive);
	}
	
	public void SetAutoSummon(bool bActive)
	{
		// Stores the flag and immediately runs a summon pass.
		isAutoSummon = bActive;
		DoAutoSummon();
	}
	
	private void DoAutoSummon()
	{
		for( int i = 0; i < Members.Length; ++i )
		{
			if(Members[i].cachedGameObject.activeSelf == false)
				continue;
				
			if(Members[i].CanSummon()){
				Members[i].DoSummon();
				AutoSummonTimer = Time.time + 33f;
			}
		}
		
		// Every pass ends with the timer one second away, so Update keeps retrying about once per
		// second while auto-summon is on.
		AutoSummonTimer = Time.time + 1f;
	}
	
	public void callback_MemberSummon(Unit summon_friend)
	{
		for( int i = 0; i < Members.Length; ++i )
		{
			if(Members[i] == null)
				continue;
			
			Members[i].UpdateData();
		}
		
		SummonFriend = summon_friend;
		SummonMember.cachedGameObject.SetActive(true);
		SummonMember.SetData(summon_friend, summon_friend.UltimateSkill);
		
		SetAutoSkill( PlayerController.CheckAutoSkillFlag(PlayerController.pc.AutoSkillFlag, 
														  PlayerController.eAutoSkill.GUILDRAID_MEMBER));
	}
	
	void Update()
	{
		if( isAutoSummon && AutoSummonTimer < Time.time ){
			DoAutoSummon();
		}
		
		if(SummonFriend != null)
		{
			// Once the summoned friend dies, the button is hidden, its auto skill is switched off
			// and the reference is cleared so this check stops.
			if(SummonFriend.isDied)
			{
				SummonMember.cachedGameObject.SetActive(false);
				SummonMember.SetAutoSkill(false);
				SummonFriend = null;
			}
		}
	}
}
