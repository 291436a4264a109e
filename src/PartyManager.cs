/*
 * Owns the PartyInfo objects for the active battle mode and the index of the one being edited.
 * ChangePartyType rebuilds the list with GetMultiPartyCount entries, 2 for ARENA and PERSONALRAID
 * and 1 otherwise, configures each party for the mode, and then removes same-group heroes shared
 * across parties unless the mode allows them. Before a battle, CheckPartyForBattle runs either the
 * single-party or the multi-party check; each opens a popup and returns false when the lineup is
 * empty or incomplete. Other helpers scan every party for hero membership, leaders and friends.
 */
using UnityEngine;
using System.Collections.Generic;
using ClientNet;


public class PartyManager
{
	/// <summary>
	/// Parties are indexed by their party number, matching the number each PartyInfo receives at
	/// construction.
	/// </summary>
	List<PartyInfo> ListPartys						= new List<PartyInfo>();
    public int iCurPartyNumber = 0;

    public PartyManager()
    {

    }

    // 현재 파티 인포
    public PartyInfo party
    {
        // Returns null if iCurPartyNumber is out of range.
        get { return GetParty(iCurPartyNumber); }
    }

    /// <summary>
    /// Replaces every PartyInfo with fresh, unconfigured ones and resets the current index to 0;
    /// friend lists held by the old objects are dropped.
    /// </summary>
    void SetMaxPartyCount(int iCount = 1)
    {
        ListPartys.Clear();
        for (int i = 0; i < iCount; ++i)
        {
            ListPartys.Add(new PartyInfo(i));
        }
        iCurPartyNumber = 0;
    }

    public int GetMaxPartyCount()
    {
        return ListPartys.Count;
    }

    /// <summary>
    /// Out-of-range numbers are ignored and the current party stays unchanged.
    /// </summary>
    public void SetCurPartyNumber(int iNumber)
    {
        if (iNumber < 0 || iNumber >= GetMaxPartyCount())
            return;
        iCurPartyNumber = iNumber;
    }

    /// <summary>
    /// True only for ARENA, the one multi-party mode that returns true here, so in ARENA the same
    /// creature group may appear in both parties. PERSONALRAID has two parties but returns false.
    /// </summary>
    public bool CheckSameHeroPartyByMode(eBattleMode Mode)
    {
        if (GetMultiPartyCount(Mode) <= 1)
        {
            return false;
        }

        return Mode == eBattleMode.ARENA;
    }

    public static int GetMultiPartyCount(eBattleMode eMode)
    {
        switch (eMode)
        {
            case eBattleMode.ARENA:
            case eBattleMode.PERSONALRAID:
                return 2;
            default:
                return 1;
        }
    }

    /// <summary>
    /// NONE still leaves one unconfigured PartyInfo with the default keys.
    /// </summary>
    public void ChangePartyType(eBattleMode partyType)
    {
        SetMaxPartyCount(GetMultiPartyCount(partyType));
        if (partyType == eBattleMode.NONE) return;

        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            GetParty(i).ChangePartyType(partyType);
        }

        // Each party has already pruned itself inside its own ChangePartyType; this pass compares
        // heroes across parties.
        if (partyType != eBattleMode.ARENA_DEFENSEPARTY 
            && partyType != eBattleMode.GUILDWAR_DEFENSEPARTY)
        {
            UpdateValideParty(partyType);
        }
    }

    public PartyInfo GetParty(int iPartyNumber)
    {
        if (iPartyNumber < 0 || iPartyNumber >= GetMaxPartyCount())
            return null;

        return ListPartys[iPartyNumber];
    }

    public bool IsFullParty()
    {
        for(int i=0;i<GetMaxPartyCount();i++)
        {
            if( !GetParty(i).IsFullPartySlot() )
                return false;
        }

        return true;
    }

    public bool IsFullThisParty()
    {
        return (GetParty(iCurPartyNumber).IsFullPartySlot());
    }

    public int GetExistPartyNumber(long HeroUid)
    {
        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            if (GetParty(i).ExistPartySlot(HeroUid))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// For each pair of parties i &lt; j, a hero in party i and a hero in party j with the same
    /// GroupID cannot both stay unless CheckSameHeroPartyByMode allows it; the weaker one, by
    /// CheckBetterHero, is cleared from its party. Single-party modes skip this pass.
    /// </summary>
    public void UpdateValideParty(eBattleMode mode)
    {
        if (GetMaxPartyCount() <= 1)
            return;

        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            PartyInfo thisInfo = GetParty(i);

            for (int slot = 0; slot < thisInfo.GetSlotCount(); ++slot)
            {
                long thisUid = thisInfo.GetPartySlotUID(slot);

                if (thisUid <= 0)
                    continue;

                // thisUid comes from GetPartySlotUID with hero checking on, so it names an owned
                // hero.
                HeroInfo thisHero = Singleton<AccountInfo>.instance.Heroes[thisUid];

                ResCreature thisCreature = Singleton<ResourceManager>.instance.GetResCreature(thisHero.heroIndex);

                if (thisCreature == null)
                    continue;

                for (int jLoop = i + 1; jLoop < GetMaxPartyCount(); jLoop++)
                {
                    PartyInfo thatInfo = GetParty(jLoop);

                    for (int j = 0; j < thatInfo.GetSlotCount(); ++j)
                    {
                        long thatUid = thatInfo.GetPartySlotUID(j);

                        if (thatUid <= 0)
                            continue;

                        HeroInfo thatHero = Singleton<AccountInfo>.instance.Heroes[thatUid];

                        ResCreature thatCreature = Singleton<ResourceManager>.instance.GetResCreature(thatHero.heroIndex);

                        if (thatCreature == null)
                            continue;

                        //파티를 무시하는 모드

                        if (!CheckSameHeroPartyByMode(mode))
                        {
                            // 크리처 ID가 같을 경우
                            if (thisCreature.GroupID != thatCreature.GroupID)
                                continue;

                            // m_HeroSeq는 Unique한 값이므로 다른 의미를 갖는다 
                            // High Hero Left, LowHero Remove.
                            if (thisHero != PartyInfo.CheckBetterHero(thisHero, thatHero))
                            {
                                thisInfo.RemovePartySlot(thisUid);
                            }
                            else
                            {
                                // On a full tie CheckBetterHero returns thisHero, so the hero in
                                // the later party is the one cleared here.
                                thatInfo.RemovePartySlot(thatUid);
                            }
                        }
                    }
                }
            }
        }
    }

    public bool IsLeaderHeroInParty(long HeroUid)
    {
        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            if (GetParty(i).GetLeaderHeroUID() == HeroUid)
                return true;
        }

        return false;
    }

    public void PartyFriendClear()
    {
        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            GetParty(i).PartyFriend.Clear();
        }
    }

    /// <summary>
    /// True if any party holds 3 or more friends, which is the FriendCount set for the guild raid
    /// modes.
    /// </summary>
    bool IsFullGuildRaidFriends()
    {
        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            if ( GetParty(i).PartyFriend.Count >= 3)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the multi-party check when more than one party exists.
    /// </summary>
    public bool CheckPartyForBattle(ResultDelegate popupDelegate)
    {
        if(GetMaxPartyCount() > 1)
        {
            return CheckMultiParty(popupDelegate);
        }
        else
        {
            return CheckNormalParty(popupDelegate);
        }
    }

    bool CheckNormalParty(ResultDelegate popupDelegate)
    {
        // An empty party blocks the battle with a confirm-only popup that has no callback.
        if (party.GetExistSlotCount() == 0)
        {
            // Error: 파티에 등록된 영웅이 없습니다. 영웅을 1명 이상 등록해주세요.
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                MessageBoxType.MBT_Confirm
                , null
                , string.Empty
                , Localization.Get(LocKeys.Msg_EmptyPartySlot),
                null, null, false
            );
            return false;
        }

        // 튜토리얼을  제외하두 파티가 가득차지 않았으면 경고하면서 팝업을 보여줌
        if (false == TutorialManager.isTutorial)
        {
            // Outside the tutorial, an incomplete party opens a two-button popup that carries
            // popupDelegate and a force-battle label, and this method still returns false.
            if (false == party.IsFullPartySlot())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Both
                    , popupDelegate
                    , string.Empty
                    , Localization.Get(LocKeys.Msg_LowPartySlot),
                    Localization.Get(LocKeys.Msg_ForceBattle), // Ok 왼쪽
                    null, false
                );
                return false;
            }
        }

        // Guild raids also warn when no party has 3 friend supporters.
        if (SceneController.Mode == eBattleMode.GUILDRAID || SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE)
        {
            if (false == IsFullGuildRaidFriends())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                   MessageBoxType.MBT_Both
                   , popupDelegate
                   , string.Empty
                   , Localization.Get(LocKeys.Msg_LowGuildRaidSupporter),
                   Localization.Get(LocKeys.Msg_ForceBattle),
                   null, false
               );
                return false;
            }
        }

        return true;
    }

    // true면 정상작동되야함.
    bool CheckMultiParty(ResultDelegate popupDelegate)
    {
        // In ARENA only the currently selected party is checked; other multi-party modes require
        // party 0 to be non-empty and every party to be full.
        if (CheckSameHeroPartyByMode(SceneController.Mode))
        {
            if (GetParty(iCurPartyNumber).GetExistSlotCount() == 0)
            {
                // Error: 파티에 등록된 영웅이 없습니다. 영웅을 1명 이상 등록해주세요.
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Confirm
                    , null
                    , string.Empty
                    , Localization.Get(LocKeys.Msg_EmptyFirstPartySlot),
                    null, null, false
                );
                return false;
            }

            if (!IsFullThisParty())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Both
                    , popupDelegate
                    , string.Empty
                    , Localization.Get(LocKeys.Msg_LowPartySlot),
                    null, null, false
                );

                return false;
            }
        }
        else
        {
            if (GetParty(0).GetExistSlotCount() == 0)
            {
                // Error: 파티에 등록된 영웅이 없습니다. 영웅을 1명 이상 등록해주세요.
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Confirm
                    , null
                    , string.Empty
                    , Localization.Get(LocKeys.Msg_EmptyFirstPartySlot),
                    null, null, false
                );
                return false;
            }

            // 각 파티에 영웅이 차 있지 않다면 경고
            if (false == IsFullParty())
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Both
                    , popupDelegate
                    , string.Empty
                    , Localization.Get(LocKeys.Msg_LowMultiPartySlot),
                    Localization.Get(LocKeys.Msg_ForceBattle),
                    null, false
                );

                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// True when a party has a hero able to use a leader skill but either no valid leader is set or
    /// the chosen leader's own leader skill level is 0; parties with no such hero are skipped.
    /// </summary>
    public bool CheckLeaderSkillWarning()
    {

        for (int i = 0; i < GetMaxPartyCount(); ++i)
        {
            PartyInfo info = GetParty(i);

            PartyInfo partyInfo = info;

            bool canUseLeaderSkill = partyInfo.CheckCanUseLeaderSkill();

            if (!canUseLeaderSkill)
            {
                continue;
            }

            long lLeaderHeroSeq = partyInfo.GetLeaderHeroUID();

            if (lLeaderHeroSeq <= 0)
            {
                return true;
            }

            // The leader UID came from GetLeaderHeroUID, which returns 0 for unowned heroes, so
            // this lookup targets an owned hero.
            HeroInfo leaderHero = Singleton<AccountInfo>.instance.Heroes[lLeaderHeroSeq];
            ResCreature Cre = Singleton<ResourceManager>.instance.GetResCreature(leaderHero.heroIndex);

            int skillLevel = leaderHero.GetSkillLevel(Cre.LeaderSkill);
            if (skillLevel <= 0)
            {
                return true;
            }
        }

        return false;
    }
}
