/*
 * Runs a guild-war variant of the party-count tutorial step. It reuses the base Active, which
 * starts this class's checking coroutine because the coroutine is virtual. Once a second, it
 * completes with result 4 when the party condition is met. It completes with result 1 when no
 * remaining hero could still be added, so the player is not stuck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialObject_GuildWarParty : TutorialObject_PartyCountWait
{
    public override GameObject Active(string sub_info)
    {
        // The base Active parses the target count, raises the panels and starts CoCheckPartyCount,
        // which resolves to the override below.
        base.Active(sub_info);

        return null;
    }

    /// <summary>
    /// Returns true when at least one hero can battle, is not already in the party, and shares no
    /// group ID with any hero in a party slot.
    /// </summary>
    bool ExistCanSelectHeroCount()
    {
        foreach (var info in Singleton<AccountInfo>.instance.Heroes)
        {
            var hInfo = info.Value;
            var resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
            // Heroes that cannot battle are never counted as selectable.
            if (resCreature.CanBattle() == false)
                continue;

            //이미 파티에 있다면 패스~ㅈㅈ
            if (Singleton<AccountInfo>.instance.PartyManager.party.ExistPartySlot(hInfo.uid))
                continue;

            var selected = false; 
            for (var i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++i)
            {
                var samedUID = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i);
                // A slot UID of 0 or below means the slot is empty.
                if (samedUID <= 0)
                    continue;

                if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(samedUID))
                {
                    var otherhInfo = Singleton<AccountInfo>.instance.Heroes[samedUID];
                    var otherResCreature =
                        Singleton<ResourceManager>.instance.GetResCreature(otherhInfo.heroIndex);
                    // If a slotted hero has the same group ID, this hero counts as blocked. For
                    // example, with a group-5 hero already slotted, another group-5 hero is not
                    // selectable.
                    if (otherResCreature.GroupID == resCreature.GroupID)
                    {
                        selected = true;
                        break;
                    }
                }
            }

            //한번도 일치되는 그룹아이디를 찾지 못했다는것은 고를 수 있다는것이다.
            if (selected == false)
            {
                // One unblocked hero is enough, so the search stops at the first one found.
                return true;
            }
        }
        return false;
    }

    protected override IEnumerator CoCheckPartyCount()
    {
        while (true)
        {
            yield return Utility.Game.WaitSeconds_1;

            bool IsOK = false;

            // A target of -1 means the party must be completely full.
            if( -1 == iCheckPartyCount )
            {
                IsOK = Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
            }
            else
            {
                IsOK = Singleton<AccountInfo>.instance.PartyManager.party.GetExistSlotCount() >= iCheckPartyCount;
            }

            if (IsOK)
            {
                Deactive();
                // Result 4 reports that the party condition was met in this variant.
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 4);
                enabled = false;

                yield break;
            }

            //파워업 이벤트 전투력 제한 (2016.02.01) : 도저히 고를 수가 없다면 구출해준다.
            if (ExistCanSelectHeroCount() == false )
            {
                Deactive();
                Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
                enabled = false;

                yield break;
            }
        }
    }
}
