/*
 * Loads the player's quest progress. Send stores the caller's dictionary in
 * NetDataManager.DicNetQuestInfos so that Recv can fill it. Recv resets Quest, builds a
 * NetQuestInfo for each quest index known to ResourceManager, adds it to that dictionary, reports
 * it to CheckCompleteQuest, and then sets the shared dictionary back to null. NetQuestInfo derives
 * a quest's level position and state from its qualification and reward counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NetWork_LoadQuest : NetWork_Base
{
	public NetWork_LoadQuest()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_QUEST;
	}

	public void Send(Dictionary<int, NetQuestInfo> InDicNetQuestInfos)
	{
		// Passing null is allowed; Recv then only updates AccountInfo.Quest.
		NetDataManager.DicNetQuestInfos = InDicNetQuestInfos;
		Singleton<NetWorkObject>.instance.Send( this );
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);

		int nNetResult = 0;
		jsonRecv.GetField( ref nNetResult , packet_string.result );
		if (nNetResult != 0)
		{
			ErrorResult((ErrorCode)nNetResult);
			return;
		}

		Singleton<AccountInfo>.instance.Quest.Clear();
		JSONObject jsonDataList = jsonRecv.GetField( packet_string.quest_list );
		for(int i = 0; i < jsonDataList.Count; i ++)		//유저의 모든 누적 정보가 온다
		{
			int nIndex = 0;
			jsonDataList[i].GetField( ref nIndex , packet_string.quest_index );

			ResQuest Quest = Singleton<ResourceManager>.instance.GetResQuest(nIndex);
			// Indexes with no quest resource are skipped entirely and are neither stored nor
			// checked.
			if( null == Quest )
				continue;

			int nQualification = 0;
			short nQuestReward = 0;
			jsonDataList[i].GetField( ref nQualification , packet_string.qualification );
			jsonDataList[i].GetField( ref nQuestReward , packet_string.quest_reward );

			NetQuestInfo NetData = new NetQuestInfo(Quest, nQualification, nQuestReward);

			// Dictionary.Add throws if the same quest index arrives twice or if the caller's
			// dictionary already holds it.
			if(null != NetDataManager.DicNetQuestInfos)
				NetDataManager.DicNetQuestInfos.Add(nIndex, NetData);

			Singleton<AccountInfo>.instance.Quest.CheckCompleteQuest(nIndex, NetData.qualification, NetData.quest_reward);
		}

		// Clearing the shared reference keeps later responses from writing into this caller's
		// dictionary.
		NetDataManager.DicNetQuestInfos = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}

	/// <summary>
	/// Holds one quest's server counts together with the level data and state that
	/// GetCurrentLevelInfo derives from them.
	/// </summary>
	public class NetQuestInfo
	{
		public enum eQuestState
		{
			Complete,
			InProgress,
			CompleteProgress,
		}

		public int dataIndex;
		public int qulify;
		public int maxQulify;
		
		public int qualification;
		public short quest_reward;

		public eQuestState quest_state;
		
	    public NetQuestInfo(ResQuest Quest, int InQualification, int InQuest_Reward)
		{
			qualification = InQualification;
			quest_reward = (short)InQuest_Reward;

			Quest.GetCurrentLevelInfo(qualification, quest_reward, out dataIndex, out qulify, out maxQulify);

			// When progress is full, the state depends on whether dataIndex >= quest_reward. For
			// example, with quest_reward 2, a dataIndex of 2 gives CompleteProgress and a
			// dataIndex of 1 gives Complete.
			if(qulify == maxQulify)
			{
				if(dataIndex > quest_reward - 1)
				{
					quest_state = eQuestState.CompleteProgress;
				}
				else
				{
					quest_state = eQuestState.Complete;
				}
			}
			else
			{
				quest_state = eQuestState.InProgress;
			}
		}

        /// <summary>
        /// Takes the reward count from Popup_Quest's dictionary, or 0 when the quest is absent.
        /// Full progress here always yields CompleteProgress.
        /// </summary>
        public NetQuestInfo(ResQuest Quest, int InQualification)
		{
			qualification = InQualification;

			if( false == Popup_Quest.instance.DicNetQuestInfos.ContainsKey( Quest.Index ) )
			{
				quest_reward = 0;
			}
			else
			{
				quest_reward = Popup_Quest.instance.DicNetQuestInfos[Quest.Index].quest_reward;
			}

			Quest.GetCurrentLevelInfo(qualification, quest_reward, out dataIndex, out qulify, out maxQulify);

			if(qulify == maxQulify)
			{
				quest_state = eQuestState.CompleteProgress;
			}
			else
			{
				quest_state = eQuestState.InProgress;
			}
		}
	}
}
