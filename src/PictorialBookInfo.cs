/*
 * Tracks which hero groups the player has collected for a picture book, keyed by group ID. Each
 * entry holds awakenState and reward as bit masks, where bit n stands for awaken level n. It also
 * holds flags for owning the group's death knight and for being rewarded for it. SetAwaken fills
 * awakenState with every bit up to the level reached, and SetTakeReward sets reward bits. The
 * CanTake and CanOpen checks compare the two masks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PictorialBookInfo
{
    public Dictionary<int, PictorialBookData> DicBookData = new Dictionary<int, PictorialBookData>();   //key = groupID, value = PictorialBookData

    public PictorialBookInfo()
    {
    }
    public void Clear()
    {
        DicBookData.Clear();
    }
    public bool HasHero(int groupID, int awaken)
    {
        // Awaken level n is bit n; for example, awaken 2 tests mask 4.
        int awakenBit = 1 << awaken;
        if (DicBookData.ContainsKey(groupID) == true && (DicBookData[groupID].awakenState & awakenBit) > 0)
        {
            return true;
        }
        return false;
    }
    public bool HasDeathKnight(int heroindex)
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroindex);
        if (DicBookData.ContainsKey(resCreature.GroupID) == false)
        {
            return false;
        }
        return DicBookData[resCreature.GroupID].isDeathKnightGet;
    }
    /// <summary>
    /// 보상 받기 가능한 상태인지 아닌지 체크 (데스나이트 포함)
    /// </summary>
    public bool CanAllTakeReward_Group(int groupID)
    {
        if (DicBookData.ContainsKey(groupID) == false)
        {
            return false;
        }
        // An unclaimed death knight reward alone makes the group claimable.
        if (DicBookData[groupID].isDeathKnightGet == true && DicBookData[groupID].isDeathKnightReward == false)
        {
            return true;
        }

        // Finds bits that are owned but not yet rewarded: awakenState 7 with reward 3 gives ~3 & 7
        // = 4, so awaken 2 is still claimable.
        int compareBit = ~DicBookData[groupID].reward;
        if ((compareBit & DicBookData[groupID].awakenState) > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 보상 받기 가능한 상태인지 아닌지 체크 (일반 탭을 눌렀는지, 데스나이트 탭을 눌렀는지)
    /// </summary>
    public bool CanTakeReward_Group(int groupID, bool isDeathKnight)
    {
        if (DicBookData.ContainsKey(groupID) == false)
        {
            return false;
        }
        if (isDeathKnight == true)
        {
            return DicBookData[groupID].isDeathKnightGet == true && DicBookData[groupID].isDeathKnightReward == false;
        }

        int compareBit = ~DicBookData[groupID].reward;
        if ((compareBit & DicBookData[groupID].awakenState) > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 해당 성좌 얻었는데 보상 안 받은 상태인지
    /// </summary>
    public bool CanTakeReward(int groupID, int awaken)
    {
        if (DicBookData.ContainsKey(groupID) == false)
        {
            return false;
        }
        int awakenBit = 1 << awaken;
        return (HasHero(groupID, awaken) == true) && ((awakenBit & DicBookData[groupID].reward) <= 0);
    }
    public bool CanOpenStory(int groupID)
    {
        // Owning awaken 1 to 3 opens the story outright; with only awaken 0, the reward for bit 0
        // must already be taken. HasHero also guards the dictionary lookup in the next branch.
        if (HasHero(groupID, 1) == true || HasHero(groupID, 2) == true || HasHero(groupID, 3) == true)
        {
            return true;
        }
        else if (HasHero(groupID, 0) == true && ((1 & DicBookData[groupID].reward) > 0))
        {
            return true;
        }
        return false;
    }
    public bool CanOpenBonusStory(int groupID)
    {
        // Same rule one level up: awaken 2 or 3 opens it, while awaken 1 needs its reward (mask 2)
        // already taken.
        if (HasHero(groupID, 2) == true || HasHero(groupID, 3) == true)
        {
            return true;
        }
        else if (HasHero(groupID, 1) == true && ((2 & DicBookData[groupID].reward) > 0))
        {
            return true;
        }
        return false;
    }

    public void SetTakeReward_DeathKnight(int groupID)
    {
        if (DicBookData.ContainsKey(groupID) == false)
        {
            return;
        }

        PictorialBookData bookData = DicBookData[groupID];
        bookData.isDeathKnightReward = true;
        // Groups not yet in the book are skipped rather than created; only entries made by
        // SetAwaken get the flag.
        DicBookData[groupID] = bookData;
    }
    public void SetTakeReward(int groupID, int awaken)
    {
        if (DicBookData.ContainsKey(groupID) == false)
        {
            return;
        }
        int awakenBit = 1 << awaken;

        PictorialBookData bookData = DicBookData[groupID];
        {
            bookData.reward |= awakenBit;
        }
        DicBookData[groupID] = bookData;
    }
    public void SetAcquireDeathKnight(int heroindex)
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroindex);
        if (DicBookData.ContainsKey(resCreature.GroupID) == false)
        {
            return;
        }

        // Only DeathKnight creatures set the flag, and only for groups already in the book.
        if (resCreature.Type == ResCreature.eType.DeathKnight)
        {
            PictorialBookData bookData = DicBookData[resCreature.GroupID];
            bookData.isDeathKnightGet = true;
            DicBookData[resCreature.GroupID] = bookData;
        }
    }
    public void SetAwaken(int groupID, int awaken)
    {
        PictorialBookData bookData;
        int awakenBit = GetAwakenBit(awaken);
        if (DicBookData.ContainsKey(groupID) == false)
        {
            bookData = new PictorialBookData();
            bookData.groupId = groupID;
            bookData.awakenState = awakenBit;
            bookData.reward = 0;
        }
        else
        {
            bookData = DicBookData[groupID];
            
            // Masks from GetAwakenBit run from bit 0 upward, so a larger value means a higher
            // awaken level, and a lower awaken never shrinks the stored mask.
            if (bookData.awakenState < awakenBit)
            {
                bookData.awakenState = awakenBit;
            }
        }
        DicBookData[groupID] = bookData;
    }
    private int GetAwakenBit(int awaken)
    {
        int awakenBit = 0;
        // Sets every bit from 0 to awaken: awaken 2 gives 1+2+4 = 7, and a negative awaken gives
        // 0. The & 0x1F keeps each shift within 0 to 31.
        for (int pos = awaken; pos >= 0; pos--)
        {
            awakenBit += (1 << (pos & 0x0000001F));
        }

        return awakenBit;
    }

    public void SetAwaken(HeroInfo hInfo)
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
        // Only Character and DeathKnight creatures are recorded.
        if (resCreature.Type != ResCreature.eType.Character && resCreature.Type != ResCreature.eType.DeathKnight)
        {
            return;
        }
        SetAwaken(resCreature.GroupID, hInfo.awakening);
    }

}
