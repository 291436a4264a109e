/*
 * Describes quests with a category, a type and tiered reward data. GetCurrentLevelInfo turns a raw
 * progress count into the current tier and its progress-bar values, and GetQuestData picks a tier
 * by 1-based level.
 */
using UnityEngine;
using System;

[Serializable]
public class ResQuest
{
    public enum eCategory
    {
        Daily,
        Weekly,
        Achievement,
        MAX,
    }
    public ResQuest.eCategory Category;
    public int Index;
    public eQuestType Type;
    public string TitleKey;
    public string Title
    {
        get { return Localization.Get(TitleKey); }
    }
    public bool IsAccomplish;
    public int OpenMapIndex;
    public eUI MoveToUI;
    public ResQuestData[] Datas;

    /// <summary>
    /// 데일리이면 0, 업적이면 이전 단계 업적의 Qualification을 누적시킨 Level.
    /// </summary>
    public void GetCurrentLevelInfo(int qualification, int rewardLevel, out int dataIndex, out int qulify, out int maxQulify)
    {
        qulify      = 0;
        maxQulify   = 0;

        // When IsAccomplish is false, subtracting prevAccumulateValue makes progress relative to
        // the previous tier. With Qualification 10, 30, 60 and qualification 25, tier 0 is passed,
        // then tier 1 gives dataIndex 1, qulify 15 and maxQulify 20.
        int prevAccumulateValue = 0;

        for (int i = 0; i < Datas.Length; ++i)
        {
            qulify      = qualification   - prevAccumulateValue;
            maxQulify   = Datas[i].Qualification - prevAccumulateValue;

            if (Datas[i].Qualification > qualification)
            {
                dataIndex = i;
                return;
            }
            else if (rewardLevel == i)
            {
                // A reached tier equal to rewardLevel stops here with a full bar. If every tier is
                // reached, the loop falls through to the last tier, also full.
                dataIndex = i;
                qulify = maxQulify;
                return;
            }

            prevAccumulateValue = IsAccomplish ? 0 : Datas[i].Qualification;
        }

        dataIndex = Datas.Length - 1;
        qulify = maxQulify;
    }

    public ResQuestData GetQuestData(int Level)
    {
        // Level is 1-based and clamped: 0 maps to tier 0, and 5 with three tiers maps to tier 2.
        // An empty Datas gives index -1 and throws.
        int Index = Mathf.Min(Mathf.Max(0, Level - 1), Datas.Length - 1);

        return Datas[Index];
    }

    public bool CanDisplayPopupQuest()
    {
        if(Type == eQuestType.STORYMODE_ENTER || 
           Type == eQuestType.STORYMODE_GOLD ||
           Type == eQuestType.STORYMODE_BOSSKILL)
        {
            string activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            return string.Equals(activeScene, LoadingController.MainLobbyScene);
        }

        return true;
    }
}

[Serializable]
public struct ResQuestData
{
    public int Qualification;
    public int RewardIndex;
    public string DescKey;
    public string Desc
    {
        get { return Localization.Get(DescKey); }
    }
}

public class QuestDataStorage : MonoBehaviour
{
    public ResQuest[] Quests;

    public void SetQuestDatas(System.Collections.Generic.List<ResQuest> inData)
    {
        Quests = inData.ToArray();
    }
}
