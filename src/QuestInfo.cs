/*
 * Keeps the quests whose rewards are ready. CompleteQuests holds claimable entries, and
 * DisplayQuestList holds those whose map unlock condition is met; each entry is stamped with the
 * server time it was added. AddComplete reads a server quest packet and fills these lists, or,
 * when Popup_Quest is open, updates the popup's quest table instead, then reads the daily and
 * weekly reset times. CheckExpiredQuest drops entries created before the matching reset time, and
 * HasCompleteQuest runs it before answering. TakeQuestReward removes a claimed level and asks
 * CheckCompleteQuest whether the next level is already earned.
 */
using System;
using System.Collections.Generic;

public class QuestInfo
{
    public struct SCompleteQuest
    {
        public int index;
        public int level;
        public DateTime CreateTime;
    }

    public DateTime ResetTime_Daily;
    public DateTime ResetTime_Weekly;

    public List<SCompleteQuest> CompleteQuests = new List<SCompleteQuest>();
    public List<SCompleteQuest> DisplayQuestList = new List<SCompleteQuest>();

    public QuestInfo()
    {
    }

    public void Clear()
    {
        CompleteQuests.Clear();
        DisplayQuestList.Clear();
    }

    public void AddComplete(JSONObject json)
    {
        JSONObject _field_Quest = json.GetField(packet_string.quest);
        if (_field_Quest == null)
            return;

        JSONObject _field_QuestComplets = _field_Quest.GetField(packet_string.quest_complete);
        if (_field_QuestComplets != null)
        {
            for (int i = 0; i < _field_QuestComplets.Count; ++i)
            {
                SCompleteQuest data = new SCompleteQuest();

                _field_QuestComplets[i].GetField(ref data.index, packet_string.quest_index);
                _field_QuestComplets[i].GetField(ref data.level, packet_string.quest_level);
                // This stamp is what CheckExpiredQuest compares with the reset times.
                data.CreateTime = AccountInfo.ServerTime;

                // With the popup closed, the entry goes straight into CompleteQuests; with it
                // open, CheckCompleteQuest below decides whether to add it.
                if (false == Popup_Quest.IsInstantiate())
                {
                    CompleteQuests.Add(data);
                }

                ResQuest _resQuest = Singleton<ResourceManager>.instance.GetResQuest(data.index);
                // Shown only if the quest has no OpenMapIndex or the map one past it can be
                // entered.
                if (0 == _resQuest.OpenMapIndex || Singleton<AccountInfo>.instance.stage.CanEnterMap(_resQuest.OpenMapIndex + 1))
                {
                    DisplayQuestList.Add(data);
                }

                if (Popup_Quest.IsInstantiate())
                {
                    if (Popup_Quest.instance.DicNetQuestInfos.ContainsKey(_resQuest.Index) == true)
                    {
                        // Marks the popup's copy as completed, fills its progress to the maximum
                        // and moves qualification on by one before rechecking.
                        Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index].quest_state = NetWork_LoadQuest.NetQuestInfo.eQuestState.CompleteProgress;
                        Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index].qulify = Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index].maxQulify;
                        Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index].qualification =
                        Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index].qualification + 1;

                        // data.level - 1 is passed as rewardLevel; CheckCompleteQuest adds an
                        // entry at that level only if the quest's level info says it is earned.
                        Singleton<AccountInfo>.instance.Quest.CheckCompleteQuest(_resQuest.Index,
                                                                                Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index].qualification,
                                                                                data.level - 1);
                    }
                }
            }
        }

        JSONObject _field_QuestUpdate = _field_Quest.GetField(packet_string.quest_update);
        if (_field_QuestUpdate != null)
        {
            for (int i = 0; i < _field_QuestUpdate.Count; ++i)
            {
                int quest_index = 0;
                int quest_level = 0;
                int qualification = 0;
                int quest_category = 0;

                DateTime tempDate = DateTime.MinValue;

                _field_QuestUpdate[i].GetField(ref quest_index, packet_string.quest_index);
                _field_QuestUpdate[i].GetField(ref quest_level, packet_string.quest_level);
                _field_QuestUpdate[i].GetField(ref qualification, packet_string.qualification);
                _field_QuestUpdate[i].GetField(ref quest_category, packet_string.quest_category);
                tempDate = AccountInfo.ServerTime;

                // Progress updates only touch the popup's table; with the popup closed they are
                // read but not stored.
                if (Popup_Quest.IsInstantiate())
                {
                    ResQuest _resQuest = Singleton<ResourceManager>.instance.GetResQuest(quest_index);
                    NetWork_LoadQuest.NetQuestInfo _netInfo = new NetWork_LoadQuest.NetQuestInfo(_resQuest, qualification);
                    if (Popup_Quest.instance.DicNetQuestInfos.ContainsKey(quest_index) == true)
                    {
                        // An existing entry is replaced by a fresh NetQuestInfo built from the
                        // resource and the new qualification.
                        Popup_Quest.instance.DicNetQuestInfos[_resQuest.Index] = _netInfo;
                    }
                    else
                    {
                        Popup_Quest.instance.DicNetQuestInfos.Add(_resQuest.Index, _netInfo);
                    }
                }
            }
        }

        // Expiry is checked only when the packet carried reset times.
        if (ReadQuestResetTime(_field_Quest))
        {
            CheckExpiredQuest();
        }
    }

    public bool ReadQuestResetTime(JSONObject json)
    {
        JSONObject _fields = json.GetField(packet_string.quest_reset);
        if (_fields != null)
        {
            string _strDaily = string.Empty;
            string _strWeekly = string.Empty;

            _fields.GetField(ref _strDaily, packet_string.daily_quest_update_time);
            _fields.GetField(ref _strWeekly, packet_string.weekly_quest_update_time);

            // A daily time that fails to parse becomes DateTime.MinValue, so no daily entry counts
            // as expired.
            if (!DateTime.TryParse(_strDaily, out ResetTime_Daily))
            {
                ResetTime_Daily = DateTime.MinValue;
            }

            // A weekly time that fails to parse becomes DateTime.MaxValue, so every weekly entry
            // counts as expired.
            if ( !DateTime.TryParse(_strWeekly, out ResetTime_Weekly) )
                ResetTime_Weekly = DateTime.MaxValue;

            return true;
        }

        return false;
    }

    public void CheckExpiredQuest()
    {
        int cont_complete = 0;
        // The index advances only when nothing was removed, so the entry that slides into a
        // removed slot is still checked.
        while (cont_complete < CompleteQuests.Count)
        {
            ResQuest _resQuest = Singleton<ResourceManager>.instance.GetResQuest(CompleteQuests[cont_complete].index);
            if (ResQuest.eCategory.Daily == _resQuest.Category)
            {
                if (CompleteQuests[cont_complete].CreateTime < ResetTime_Daily)
                {
                    CompleteQuests.RemoveAt(cont_complete);
                    continue;
                }
            }
            if (ResQuest.eCategory.Weekly == _resQuest.Category)
            {
                if (CompleteQuests[cont_complete].CreateTime < ResetTime_Weekly)
                {
                    CompleteQuests.RemoveAt(cont_complete);
                    continue;
                }
            }
            ++cont_complete;
        }

        int count_display = 0;
        while (count_display < DisplayQuestList.Count)
        {
            ResQuest _resQuest = Singleton<ResourceManager>.instance.GetResQuest(DisplayQuestList[count_display].index);
            if (ResQuest.eCategory.Daily == _resQuest.Category)
            {
                if (DisplayQuestList[count_display].CreateTime < ResetTime_Daily)
                {
                    DisplayQuestList.RemoveAt(count_display);
                    continue;
                }
            }
            if (_resQuest.Category == ResQuest.eCategory.Weekly)
            {
                if (DisplayQuestList[count_display].CreateTime < ResetTime_Weekly)
                {
                    DisplayQuestList.RemoveAt(count_display);
                    continue;
                }
            }
            ++count_display;
        }
    }

    public void ShowCompleteQuest()
    {
    }

    public void CheckCompleteQuest(int quest_index, int qualification, int rewardLevel)
    {
        ResQuest _resQuest = Singleton<ResourceManager>.instance.GetResQuest(quest_index);

        int _resultType = 0;
        int _realQulification = 0;
        int _totalLevelCount = 0;
        _resQuest.GetCurrentLevelInfo(qualification, rewardLevel, out _resultType, out _realQulification, out _totalLevelCount);

        // Added when the real qualification reaches the level's total and the result type is at
        // least rewardLevel; for example, rewardLevel 2 needs _resultType of 2 or more.
        if (_realQulification == _totalLevelCount && _resultType > rewardLevel - 1)
        {
            SCompleteQuest data = new SCompleteQuest();

            data.index = quest_index;
            data.level = rewardLevel;
            data.CreateTime = AccountInfo.ServerTime;
            CompleteQuests.Add(data);
        }
    }

    public void TakeQuestReward(int quest_index, int qualification, int rewardLevel)
    {
        for (int i = 0; i < CompleteQuests.Count; ++i)
        {
            // Only the first entry with the same index and level is removed.
            if (CompleteQuests[i].index == quest_index && CompleteQuests[i].level == rewardLevel)
            {
                CompleteQuests.RemoveAt(i);
                break;
            }
        }

        // After claiming, the next level may already be earned with the same qualification.
        CheckCompleteQuest(quest_index, qualification, rewardLevel + 1);
    }

    public bool HasCompleteQuest()
    {
        // Expired entries are pruned first, so stale daily or weekly quests do not count.
        CheckExpiredQuest();

        bool isComplete = false;
        for (int i = 0; i < CompleteQuests.Count; ++i)
        {
            ResQuest _resQuest = Singleton<ResourceManager>.instance.GetResQuest(CompleteQuests[i].index);

            // The result is overwritten on every pass, and the loop stops at the first quest whose
            // map condition holds, so the answer is true only if one does.
            isComplete = (
                            0 == _resQuest.OpenMapIndex ||
                            Singleton<AccountInfo>.instance.stage.CanEnterMap(_resQuest.OpenMapIndex + 1)
            );
            if (isComplete)
                break;
        }

        return isComplete;
    }
}
