/*
 * A tutorial step on the arena cup party screen that waits until the party is filled enough or
 * until no further hero could be added. Active parses sub_info into iSub_Info, runs the base setup
 * and returns null. The overridden CoCheckPartyCount polls on each WaitSeconds_1 yield. A full
 * party when iCheckPartyCount is -1, or at least iCheckPartyCount members otherwise, reports
 * OnClick_Touch with 4; if ExistCanSelectHeroCount finds no selectable hero it reports 1, and
 * either way the step deactivates and disables itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialObject_ArenaCupParty : TutorialObject_PartyCountWait
{
	int		iSub_Info;
	public override GameObject Active (string sub_info)
	{
		// int.Parse throws when sub_info is not an integer.
		iSub_Info = int.Parse(sub_info);
		base.Active (sub_info);

		return null;
	}

	bool ExistCanSelectHeroCount()
	{
		// ban_heros grows as the loop runs, so each hero is judged against the count of heroes
		// excluded so far rather than the final total.
		int ban_heros = 0;

		int thisweek_pick, thisweek_ban;
		Singleton<AccountInfo>.instance.ArenaCup.GetThisWeekBanPick( out thisweek_pick, out thisweek_ban);

		foreach(System.Collections.Generic.KeyValuePair<long, HeroInfo> iter in Singleton<AccountInfo>.instance.Heroes)
		{
			HeroInfo hero_info = iter.Value;
			ResCreature res_hero = Singleton<ResourceManager>.instance.GetResCreature(hero_info.heroIndex);
			// 전투에 참가할 수 없는 영웅(몬스터)들을 카운팅한다.
			if( res_hero.CanBattle() == false)
			{
				ban_heros ++;
				continue;
			}
			
			// 이미 파티에 들어 있는 영웅도 제외.
			if( Singleton<AccountInfo>.instance.PartyManager.party.ExistPartySlot( hero_info.uid, true) == true)
			{
				ban_heros ++;
				continue;
			}
			
			// Heroes whose UpgradeID matches this week's pick or ban are excluded as well.
			if( res_hero.UpgradeID == thisweek_pick ||
			    res_hero.UpgradeID == thisweek_ban)
			{
				ban_heros ++;
				continue;
			}
			
			int slot_count = Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();
			int exist_slot_count = Singleton<AccountInfo>.instance.PartyManager.party.GetExistSlotCount();

			// If the heroes not yet excluded outnumber the empty slots, a hero can still be
			// picked. For example, 10 heroes with 3 excluded, and 5 slots with 2 filled, gives 7 >
			// 3, which returns true.
			if( Singleton<AccountInfo>.instance.Heroes.Count - ban_heros > slot_count - exist_slot_count)
			{
				return true;
			}
			else
			{
				// 같은 케릭터가 있는지 확인한다.
				int i=0;
				// i reaches the slot count only when no member shares this hero's GroupID, and
				// empty slots or slots whose UID is not an owned hero are skipped.
				for(; i<Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++)
				{
					long party_info_uid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID( i);
					if( party_info_uid <= 0 || !Singleton<AccountInfo>.instance.Heroes.ContainsKey(party_info_uid))   		continue;

					ResCreature res_exist_party_creature = Singleton<ResourceManager>.instance.GetResCreature( Singleton<AccountInfo>.instance.Heroes[party_info_uid].heroIndex);
					if(res_exist_party_creature.GroupID == res_hero.GroupID)	break;
				}
				
				// 파티에 같은 캐릭터가 없다면.
				if(i >= Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount())
				{
					return true;
				}
			}
		}

		// Reached when every hero was excluded or failed both the count test and the group test.
		return false;
	}

	protected override IEnumerator CoCheckPartyCount()
	{
		while(true)
		{
			yield return Utility.Game.WaitSeconds_1;
			
			bool IsOK = false;
			if (iCheckPartyCount == -1)
			{
				IsOK = Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
			}
			else
			{
				IsOK = (Singleton<AccountInfo>.instance.PartyManager.party.GetExistSlotCount() >= iCheckPartyCount);
			}
			
			if (IsOK == true)
			{
				Deactive();
				Singleton<TutorialManager>.instance.OnClick_Touch(this, 4);
				enabled = false;
				yield break;
			}

			
			// 케릭터가 부족해서 파티설정이 불가능할 경우 통과
			if( ExistCanSelectHeroCount() == false)
			{
				Deactive();
				
				Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
				enabled = false;
				yield break;
			}


		}
	}
}
