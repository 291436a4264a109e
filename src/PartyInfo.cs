/*
 * Stores one party lineup for one battle mode in EncryptedPlayerPrefs, with one string value per
 * slot holding a hero UID, plus a leader key and a formation key. Friend heroes live only in the
 * in-memory PartyFriend list. ChangePartyType must run first: it sets the slot and friend limits
 * for the mode, builds the key names from the user sequence and the party number, and then prunes
 * invalid entries. The slot methods rebuild each per-slot key from PartySlotKey and treat a
 * missing, unparsable or "0" value as an empty slot. Leader, formation and ban checks read those
 * same keys together with AccountInfo heroes and ResourceManager creature data.
 */
using UnityEngine;
using System.Collections.Generic;
using ClientNet;
public class PartyInfo
{
    /// <summary>
    /// Index of this party inside PartyManager; any value above 0 makes ChangePartyType append an
    /// "_n" suffix to every key, so parties of one mode do not share storage.
    /// </summary>
    private int iPartyNumber = 0;
    /// <summary>
    /// Friend heroes are kept only in memory and cleared on every ChangePartyType; each entry's
    /// slotNum is either a shared slot index or a separate friend index, depending on
    /// CheckMyParty_WithFriend.
    /// </summary>
    public List<FriendHeroInfo> PartyFriend = new List<FriendHeroInfo>(); //친구파티

    private int FriendCount = 0; // 라이프일 경우 0, 아니면 최대친구수까지만 셋팅

    private int PartyCount = 0;   // 최대 파티수

    private int LeaderMaxSlot = 0;  // 파티장을 포함하는 최대 파티수

    /// <summary>
    /// Base key for slot storage; each slot key is built from it and the slot index. These defaults
    /// hold until ChangePartyType sets mode-specific keys.
    /// </summary>
    private string PartySlotKey = "PartySlot";
    private string LeaderSlotKey = "Leader";
    private string PartyFormationKey = "Formation";

    /// <summary>
    /// When true, friends occupy the same slot numbers as owned heroes, so AddPartySlot skips their
    /// slots and GetExistSlotCount counts them toward the party size.
    /// </summary>
    private bool CheckMyParty_WithFriend = false;

    /// <summary>
    /// Stored as its integer value under PartyFormationKey.
    /// </summary>
    public enum Formation
    {
        FormationA,
        FormationB,
        FormationC,
        FormationD,
    }

	public PartyInfo(int InPartyNumber)
	{
        iPartyNumber = InPartyNumber;
    }

    /// <summary>
    /// Configures limits and keys for a mode; modes without a case keep the previous counts and
    /// keys. Every key the switch builds starts with the user sequence, so different accounts store
    /// separate lineups.
    /// </summary>
    public void ChangePartyType(eBattleMode partyType)
    {
        PartyFriend.Clear();

        // The shared StringBuilder is reset before use because other code also appends to it.
        Utility.Game.sharedSB.Length = 0;
        switch (partyType)
        {
            case eBattleMode.STORY:
            case eBattleMode.EVENTMAP:
                {
                    PartyCount = 4;
                    FriendCount = 1;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.StorySlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.StoryLeaderHeroKey);
                }
                break;
            case eBattleMode.STAR_AWAKEN_DUNGEON:
            case eBattleMode.STAR_HERO_DUNGEON:
                {
                    PartyCount = 5;
                    FriendCount = 0;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.StarDSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.StarDLeaderHeroKey);
                }				
                break;
            case eBattleMode.GUILDRAID:
            case eBattleMode.GUILDRAID_PRACTICE:
                {
                    PartyCount = 4;
                    FriendCount = 3;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.GuildRaidSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.GuildRaidLeaderHeroKey);
                }
                break;
            case eBattleMode.BIGBOSS:
                {
                    PartyCount = 5;
                    FriendCount = 1;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.BigBossSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.BigBossLeaderHeroKey);
                }
                break;
            case eBattleMode.ARENA:
                {
                    PartyCount = 5;
                    FriendCount = 0;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaLeaderHeroKey);
                }
                break;
            case eBattleMode.ARENA_DEFENSEPARTY:
                {
                    PartyCount = 5;
                    FriendCount = 0;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaDefSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaDefLeaderHeroKey);
                }
                break;
            case eBattleMode.TREASURE:
                {
                    PartyCount = 5;
                    FriendCount = 0;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.TreasureSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.TreasureLeaderHeroKey);
                }
                break;
            case eBattleMode.PERSONALRAID:
                {
                    PartyCount = 5;
                    FriendCount = 0;
                    LeaderMaxSlot = PartyCount;
                    // Personal raid lineups are kept per boss race by appending "_" and the race
                    // name; with no last boss race, the slot and leader keys keep their previous
                    // values.
                    if(Singleton<AccountInfo>.instance.PersonalRaid.LastBossRace != eRaceType.None)
                    {
                        PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.PersonalRaidSlotKey);
                        Utility.Game.sharedSB.Length = 0;
                        Utility.Game.sharedSB.Append(PartySlotKey);
                        Utility.Game.sharedSB.Append('_');
                        Utility.Game.sharedSB.Append(Singleton<AccountInfo>.instance.PersonalRaid.LastBossRace.ToString());
                        PartySlotKey = Utility.Game.sharedSB.ToString();
                        
                        LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.PersonalRaidLeaderSlotKey);
                        Utility.Game.sharedSB.Length = 0;
                        Utility.Game.sharedSB.Append(LeaderSlotKey);
                        Utility.Game.sharedSB.Append('_');
                        Utility.Game.sharedSB.Append(Singleton<AccountInfo>.instance.PersonalRaid.LastBossRace.ToString());
                        LeaderSlotKey = Utility.Game.sharedSB.ToString();
                        Utility.Game.sharedSB.Length = 0;
                    }
                }                
                break;
            case eBattleMode.GUILDWAR:
                {
                    PartyCount = 10;
                    FriendCount = 0;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.GuildWarSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.GuildWarLeaderSlotKey);
                }
                break;
            case eBattleMode.GUILDWAR_DEFENSEPARTY:
                {
                    PartyCount = 10;
                    FriendCount = 10;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.GuildWarDefSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.GuildWarDefLeaderSlotKey);
                }
                break;
            case eBattleMode.ARENACUP:
                {
                    PartyCount = 7;
                    FriendCount = 7;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaCupSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaCupLeaderSlotKey);
                }
                break;
            case eBattleMode.ARENACUP_DEFENSEPARTY:
                {
                    PartyCount = 7;
                    FriendCount = 7;
                    LeaderMaxSlot = PartyCount;
                    PartySlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaCupDefSlotKey);
                    LeaderSlotKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), Utility.PrefKeys.ArenaCupDefLeaderSlotKey);
                }
                break;
        }

        // Reads SceneController.Mode rather than partyType, so the flag follows the scene's
        // current mode.
        CheckMyParty_WithFriend = (SceneController.Mode == eBattleMode.BIGBOSS || SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY ||
                                        SceneController.Mode == eBattleMode.ARENACUP ||
                                        SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY);

        // The formation key is the user sequence, the mode name and PartyFormationKey joined
        // together; personal raid adds the boss race suffix the same way the slot keys do.
        if (SceneController.Mode == eBattleMode.PERSONALRAID)
        {
            if (Singleton<AccountInfo>.instance.PersonalRaid.LastBossRace != eRaceType.None)
            {
                PartyFormationKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), partyType.ToString());
                PartyFormationKey = Utility.Game.AppendString(PartyFormationKey, Utility.PrefKeys.PartyFormationKey);
                
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.Append(PartyFormationKey);
                Utility.Game.sharedSB.Append('_');
                Utility.Game.sharedSB.Append(Singleton<AccountInfo>.instance.PersonalRaid.LastBossRace.ToString());
                PartyFormationKey = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
            }
        }
        else
        {
            PartyFormationKey = Utility.Game.AppendString(Singleton<NetWorkObject>.instance.m_UserSeq.ToString(), partyType.ToString());
            PartyFormationKey = Utility.Game.AppendString(PartyFormationKey, Utility.PrefKeys.PartyFormationKey);
        }

        // Party 0 keeps the base keys; party 1 of the same mode gets "_1" appended to its slot,
        // leader and formation keys.
        if (iPartyNumber > 0)
        {
            const char UnderBar = '_';
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(UnderBar);
            Utility.Game.sharedSB.Append(iPartyNumber.ToString());
            PartySlotKey = Utility.Game.AppendString(PartySlotKey, Utility.Game.sharedSB.ToString());
            LeaderSlotKey = Utility.Game.AppendString(LeaderSlotKey, Utility.Game.sharedSB.ToString());
            PartyFormationKey = Utility.Game.AppendString(PartyFormationKey, Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
        }

        // Defense lineups are not pruned here, so their stored slots stay as saved.
        if (partyType != eBattleMode.ARENA_DEFENSEPARTY
            && partyType != eBattleMode.GUILDWAR_DEFENSEPARTY)
        {
            UpdateValideParty(partyType);
        }
    }

    /// <summary>
    /// Deletes the slot keys and the leader key outright, unlike RemoveAllSlot, which writes "0";
    /// both make GetPartySlotUID return 0.
    /// </summary>
    public void ClearPartySlot()
    {
        for (int i = 0; i < PartyCount; ++i) 
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());
            EncryptedPlayerPrefs.DeleteKey (sKey);          
        }
        // 리더
        EncryptedPlayerPrefs.DeleteKey(LeaderSlotKey);
    }

    public int GetFriendCount()
    {
        return FriendCount;
    }

    public int GetSlotCount()
    {
        return PartyCount;
    }

    /// <summary>
    /// True only when the hero sits in a slot below LeaderMaxSlot and its creature data has a
    /// nonzero LeaderSkill; unlike UpdateAutoSelectLeaderHero, this does not check the skill level.
    /// </summary>
    public bool CanLeaderSelect(long InHeroSeq)
    {
        for (int i = 0; i < PartyCount; ++i)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

            long FindHeroSeq = 0;
            if (EncryptedPlayerPrefs.HasKey(sKey) &&
                long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out FindHeroSeq))
            {
                if (InHeroSeq == FindHeroSeq)
                {
                    if (i >= LeaderMaxSlot)
                        break;

                    // Heroes is indexed directly here, so the found UID is expected to belong to
                    // an owned hero.
                    ResCreature Creature = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.Heroes[InHeroSeq].heroIndex);
                    if (Creature.LeaderSkill > 0)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for an empty slot: a missing key, a value that does not parse as long, the stored
    /// "0", or, when checkHeroes is true, a UID the account no longer owns.
    /// </summary>
    public long GetPartySlotUID(int slot, bool checkHeroes = true)
    {
        string sKey = Utility.Game.AppendForamtString(PartySlotKey, slot.ToString());

        long uid = 0;
        if (EncryptedPlayerPrefs.HasKey(sKey) &&
             long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out uid))
        {
            if (checkHeroes && !Singleton<AccountInfo>.instance.Heroes.ContainsKey(uid))
            {
                return 0;   //オウナーのマスターデータにそのヒーローが削除されていた場合
            }
            else
            {
                return uid;
            }
        }
        else
        {
            return 0;
        }
    }
    // 이 UID가 지금 파티상에 존재하는가?
    public bool ExistPartySlot(long CheckUid, bool checkHeroes = true)
    {
        // When checkHeroes is true, matching entries whose hero is no longer owned are skipped, so
        // a stale UID reads as absent.
        for (int i = 0; i < PartyCount; ++i)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

            long FindHeroSeq = 0;
            if (EncryptedPlayerPrefs.HasKey(sKey) &&
                long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out FindHeroSeq) &&
                FindHeroSeq == CheckUid)
            {
                if (checkHeroes && !Singleton<AccountInfo>.instance.Heroes.ContainsKey(FindHeroSeq))
                {
                    continue;   //オウナーのマスターデータにそのヒーローが削除されていた場合
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }
    // 파티에 존재하는가?
    public int GetPartySlotNum(long CheckUid, bool checkHeroes = true)
    {
        // Same search as ExistPartySlot, but returns the slot index, or -1 when the UID is absent
        // or found only as an unowned hero.
        for (int i = 0; i < PartyCount; ++i)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

            long FindHeroSeq = 0;
            if (EncryptedPlayerPrefs.HasKey(sKey) &&
                long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out FindHeroSeq) &&
                FindHeroSeq == CheckUid)
            {
                if(checkHeroes && !Singleton<AccountInfo>.instance.Heroes.ContainsKey(FindHeroSeq))
                {
                    continue;   //オウナーのマスターデータにそのヒーローが削除されていた場合
                }
                else
                {
                    return i;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Writes the UID without checks, so it can overwrite an occupied slot or duplicate a UID held
    /// in another slot.
    /// </summary>
    public void AddPartySlot(int i, long uid)
    {
        string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

        EncryptedPlayerPrefs.SetString(sKey, uid.ToString());
    }
    /// <summary>
    /// Places the hero in the lowest empty slot and returns its index, or -1 when the hero is
    /// already placed or no slot is free. A slot holding an unowned UID counts as empty and is
    /// overwritten.
    /// </summary>
    public int AddPartySlot(long uid)
    {
        if ( ExistPartySlot(uid) )
            return -1;

        for (int i = 0; i < PartyCount; ++i)
        {
            if (0 == GetPartySlotUID(i) )
            {
                // Friend slots are not written to prefs, so they read as empty and must be skipped
                // here.
                if(CheckMyParty_WithFriend)
                {
                    bool bSkip = false;
                    for(int jLoop = 0; jLoop < PartyFriend.Count; ++jLoop)
                    {
                        if(i == PartyFriend[jLoop].slotNum)
                        {
                            bSkip = true;
                            break;
                        }
                    }

                    if (bSkip)
                        continue;
                }

                AddPartySlot(i, uid);
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Clears only the first slot holding the UID by writing "0", and matches the UID even if the
    /// hero is no longer owned. Returns the cleared index or -1.
    /// </summary>
    public int RemovePartySlot(long RemoveUid)
    {
        for (int i = 0; i < PartyCount; ++i)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

            long FindHeroSeq = 0;
            if (EncryptedPlayerPrefs.HasKey(sKey) &&
                long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out FindHeroSeq) &&
                FindHeroSeq == RemoveUid)
            {
                EncryptedPlayerPrefs.SetString(sKey, "0");
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Empties every slot by storing "0"; the leader key is left in place.
    /// </summary>
    public void RemoveAllSlot()
    {
        for (int i = 0; i < PartyCount; ++i)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());
            EncryptedPlayerPrefs.SetString(sKey, "0");
        }
    }
    /// <summary>
    /// With CheckMyParty_WithFriend set, friends count too: 3 owned heroes plus 1 friend in a
    /// 5-slot BIGBOSS party gives 4, so IsFullPartySlot is false.
    /// </summary>
    public int GetExistSlotCount()
    {
        int nCount = 0;

        for (int i = 0; i < PartyCount; ++i)
        {
            if (0 != GetPartySlotUID(i))
                nCount++;
        }

        if(CheckMyParty_WithFriend)
        {
            return nCount + PartyFriend.Count;
        }

        return nCount;
    }

    public bool IsFullPartySlot()
    {
        return (GetExistSlotCount() == PartyCount);
    }

	//--------------------------------------------
	// 트라이브 및 길드 레이드 파티

    public int AddFriendPartySlot(FriendHeroInfo.EType type, long ownerUID, int heroIndex)
    {
        // Returns -1 once FriendCount friends are held, which also covers modes where FriendCount
        // is 0.
        if(PartyFriend.Count >= FriendCount)
        {
            return -1;
        }

        // In shared-slot modes, the friend takes the lowest slot whose stored UID reads as 0, and
        // that slot number is recorded in the friend entry.
        if (CheckMyParty_WithFriend)
        {
            for (int i = 0; i < PartyCount; ++i)
            {
                if (0 != GetPartySlotUID(i))
                    continue;

                FriendHeroInfo info = new FriendHeroInfo();
                info.type = type;
                info.ownerUID = ownerUID;
                info.heroIndex = heroIndex;
                info.slotNum = i;

                PartyFriend.Add(info);

                return i;
            }

            return -1;
        }

        // Otherwise friends use their own numbering from 0 to FriendCount-1 and take the lowest
        // unused number. With FriendCount 3 and friends at 0 and 2, the search marks 0 as taken,
        // accepts 1 and returns 1.
        int newSlotNum = 0;

        for (int i = 0; i < FriendCount; ++i)
        {
            newSlotNum = i;
            for (int jLoop = 0; jLoop < PartyFriend.Count; jLoop++)
            {
                //이미 할당된 슬롯일 경우
                if (PartyFriend[jLoop].slotNum == newSlotNum)
                {
                    newSlotNum = -1;
                    break;
                }
            }

            if (newSlotNum != -1)
                break;
        }

        if (newSlotNum > -1)
        {
            FriendHeroInfo info = new FriendHeroInfo();
            info.type = type;
            info.ownerUID = ownerUID;
            info.heroIndex = heroIndex;
            info.slotNum = newSlotNum;

            PartyFriend.Add(info);
        }
        
        return newSlotNum;
    }
    /// <summary>
    /// Removes the first friend from that owner and returns its slot number, or -1 if none matches.
    /// </summary>
    public int RemoveFriendPartySlot(long OwnerUID)
    {
        int SlotNum = -1;
        for (int i = 0; i < PartyFriend.Count; ++i)
        {
            if(PartyFriend[i].ownerUID == OwnerUID)
            {
                SlotNum = PartyFriend[i].slotNum;

                //해당 슬롯 삭제
                PartyFriend.RemoveAt(i);

                break;
            }
        }
        return SlotNum;
    }

    public bool ExistFriendPartySlot(long CheckOwnerUID)
    {
        for (int i = 0; i < PartyFriend.Count; ++i)
        {
            if(PartyFriend[i].ownerUID == CheckOwnerUID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 when the owner has no friend in this party.
    /// </summary>
    public int GetFriendHeroIndex(long OwnerUID)
    {
        for (int i = 0; i < PartyFriend.Count; ++i)
        {
            if (PartyFriend[i].ownerUID == OwnerUID)
            {
                return PartyFriend[i].heroIndex;
            }
        }

        return 0;
    }

    /// <summary>
    /// Uses &gt;= so it reports full for modes where FriendCount is 0.
    /// </summary>
    public bool IsFullFriendParty()
    {
        return (PartyFriend.Count >= FriendCount);
    }

    /// <summary>
    /// Returns 0 when no leader is stored or the stored hero is no longer owned; the stored key
    /// itself is not deleted.
    /// </summary>
    public long GetLeaderHeroUID()
    {
        long uid = 0;
        if (EncryptedPlayerPrefs.HasKey(LeaderSlotKey) &&
             long.TryParse(EncryptedPlayerPrefs.GetString(LeaderSlotKey), out uid))
        {
            if (!Singleton<AccountInfo>.instance.Heroes.ContainsKey(uid))
            {
                return 0;   //オウナーのマスターデータにそのヒーローが削除されていた場合
            }
            else
            {
                return uid;
            }
        }
        else
        {
            return 0;
        }
    }

    public void SetLeaderHero(long UID)
    {
        EncryptedPlayerPrefs.SetString(LeaderSlotKey, UID.ToString());
    }

    /// <summary>
    /// True when any slotted, owned hero has its creature's leader skill at level 1 or higher.
    /// </summary>
    public bool CheckCanUseLeaderSkill()
    {
        for (int i = 0; i < PartyCount; ++i)
        {
            long heroUid = GetPartySlotUID(i);
            if (heroUid == 0)
                continue;

            ResCreature creature = Singleton<ResourceManager>.instance.GetResCreature( Singleton<AccountInfo>.instance.Heroes[heroUid].heroIndex );
            int skillLevel = Singleton<AccountInfo>.instance.Heroes[heroUid].GetSkillLevel(creature.LeaderSkill);

            if(skillLevel > 0)  // 리더 스킬 레벨이 1 이상이면 나간다
            {
                return true;
            }
        }
        return false;
    }

    //파티장 미지정시에 자동 지정하는 방식
    //특정 스킬을 가진 영웅만 파티장으로 임명되는 방식으로 추후 수정될 수있음
    public void UpdateAutoSelectLeaderHero()
    {
        //리더설정이 없는것일 경우만 임명
        if (GetLeaderHeroUID() != 0)
            return;

        // Picks the first slot, in index order, whose owned hero has a leader skill with a level
        // above 0; if none qualifies, no leader is stored.
        for (int i = 0; i < PartyCount; ++i)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

            long HeroSeq = 0;
            if (EncryptedPlayerPrefs.HasKey(sKey) &&
                  long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out HeroSeq) &&
                  Singleton<AccountInfo>.instance.Heroes.ContainsKey(HeroSeq))
            {
                ResCreature Creature = Singleton<ResourceManager>.instance.GetResCreature(Singleton<AccountInfo>.instance.Heroes[HeroSeq].heroIndex);
                if (Creature.LeaderSkill > 0 && Singleton<AccountInfo>.instance.Heroes[HeroSeq].GetSkillLevel(Creature.LeaderSkill) > 0)
                {
                    SetLeaderHero(HeroSeq);
                    break;
                }
            }
        }
    }

    // 진영 
    public void SetFormation(PartyInfo.Formation eFormation)
    {
        // Stored as the enum's integer so GetFormation can parse it back.
        EncryptedPlayerPrefs.SetString(PartyFormationKey, ((int)eFormation).ToString());
    }
    /// <summary>
    /// Falls back to FormationA when nothing is stored or the value does not parse.
    /// </summary>
    public PartyInfo.Formation GetFormation()
    {
        int iFormation = 0;

        if (EncryptedPlayerPrefs.HasKey(PartyFormationKey) &&
            int.TryParse(EncryptedPlayerPrefs.GetString(PartyFormationKey), out iFormation))
        {
            return (PartyInfo.Formation)iFormation;
        }

        return PartyInfo.Formation.FormationA;
    }

    /// <summary>
    /// Prunes stored slots in place. Slots with unowned heroes or creatures that cannot battle are
    /// set to "0". Then, among heroes sharing a GroupID in this party, the weaker one per
    /// CheckBetterHero is removed unless CheckSameHeroPartyByMode(mode) allows duplicates. An empty
    /// PartySlotKey skips everything.
    /// </summary>
    private void UpdateValideParty(eBattleMode mode)
    {
        if(string.IsNullOrEmpty(PartySlotKey))
        {
            return;
        }

        for (int i=0;i<PartyCount;i++)
        {
            string sKey = Utility.Game.AppendForamtString(PartySlotKey, i.ToString());

            long FindHeroSeq=0;
            if (EncryptedPlayerPrefs.HasKey(sKey) &&
                long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out FindHeroSeq) )
            {
                if(!Singleton<AccountInfo>.instance.Heroes.ContainsKey(FindHeroSeq))
                {
                    // Writing "0" rather than deleting keeps the slot key present but empty.
                    EncryptedPlayerPrefs.SetString(sKey, "0");
                    continue;
                }

                HeroInfo heroInfo = Singleton<AccountInfo>.instance.Heroes[FindHeroSeq];
                
                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);

                if(false == resCreature.CanBattle())
                {
                    EncryptedPlayerPrefs.SetString(sKey, "0");
                    continue;
                }

                // Each later slot is compared with slot i; RemovePartySlot clears the first slot
                // that holds the weaker UID.
                for (int jLoop = i + 1; jLoop < PartyCount; jLoop++)
                {
                    sKey = Utility.Game.AppendForamtString(PartySlotKey, jLoop.ToString());

                    long jFindHeroSeq = 0;
                    if (EncryptedPlayerPrefs.HasKey(sKey) &&
                          long.TryParse(EncryptedPlayerPrefs.GetString(sKey), out jFindHeroSeq) &&
                          Singleton<AccountInfo>.instance.Heroes.ContainsKey(jFindHeroSeq))
                    {
                        //파티를 무시하는 모드가 아닐 경우
                        if(!Singleton<AccountInfo>.instance.PartyManager.CheckSameHeroPartyByMode(mode))
                        {
                            HeroInfo Info = Singleton<AccountInfo>.instance.Heroes[jFindHeroSeq];
                            ResCreature jResCreature = Singleton<ResourceManager>.instance.GetResCreature(Info.heroIndex);
                            //생성그룹 ID가 같을 경우
                            if (resCreature.GroupID == jResCreature.GroupID)
                            {
                                //high 영웅을 남기고 low 영웅을 제거
                                long removeHeroUid = (heroInfo == PartyInfo.CheckBetterHero(heroInfo, Info)) ? jFindHeroSeq : FindHeroSeq;
                                RemovePartySlot(removeHeroUid);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only when this party is full and every hero in the manager's current party has a grade
    /// of at least Arena.iBanHeroGrade.
    /// </summary>
    public bool IsEnableBanHero()
    {
        if (!IsFullPartySlot())
            return false;

        for (int i=0;i< Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount();i++)
        {
            long lheroUid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i);
            if (lheroUid == 0)
                continue;
            HeroInfo heroInfo = Singleton<AccountInfo>.instance.Heroes[lheroUid];

            // Any filled slot below the ban grade disables banning; empty slots are ignored.
            if (heroInfo.grade < Singleton<AccountInfo>.instance.Arena.iBanHeroGrade)
                return false;
        }

        return true;
    }

    //밴 당한 영웅인가?
    public bool IsBannedMyHero(int iHeroIndex, int iHeroGrade)
    {
        // An index of 0 means no ban hero is selected.
        if (0 == UIParty_SelectBanHero.iSelectedBanHeroIndex)
            return false;

        if (iHeroGrade < Singleton<AccountInfo>.instance.Arena.iBanHeroGrade)
            return false;

        if(false == IsEnableBanHero())
            return false;

        ResCreature resBanCreature = Singleton<ResourceManager>.instance.GetResCreature(UIParty_SelectBanHero.iSelectedBanHeroIndex);
        
        ResCreature resMyCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);

        // A hero is banned when its creature shares UpgradeID with the selected ban creature, not
        // only when the hero index matches.
        return (resBanCreature.UpgradeID == resMyCreature.UpgradeID);
    }

    /// <summary>
    /// Only refreshes the account's constellation buff data; no party slots are read here.
    /// </summary>
    public void UpdatePartyBuff()
    {
        Singleton<AccountInfo>.instance.ConstellationBuffInfo.Update();
    }

    /// <summary>
    /// Orders heroes by grade, then awakening, then level, and returns h1 on a full tie. Example:
    /// with both at grade 5 and awakening 2 against 3, it returns h2 without looking at level.
    /// </summary>
    public static HeroInfo CheckBetterHero(HeroInfo h1, HeroInfo h2)
    {
        if (h1.grade > h2.grade) return h1;
        if (h1.grade < h2.grade) return h2;

        if (h1.awakening > h2.awakening) return h1;
        if (h1.awakening < h2.awakening) return h2;

        if (h1.level > h2.level) return h1;
        if (h1.level < h2.level) return h2;

        return h1;
    }
}
