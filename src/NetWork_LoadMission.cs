/*
 * Requests the player's missions from the server and rebuilds the account's mission data from the
 * reply. Send adds the mission_read value and hands the packet to NetWorkObject. Recv checks the
 * result code, stores the read flag, clears missionInfo, and passes any group array to
 * LoadMissionGroupSets, then fires the callback and ClearData. LoadMissionGroupSets drops groups
 * that are rewarded or outside their activation window, and builds pooled Mission and MissionGroup
 * objects. It buckets the groups by group_set_index, wraps each bucket in a pooled group set added
 * to missionInfo, then sorts. The three static scratch collections are shared by every call, so
 * calls must not overlap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NetWork_LoadMission : NetWork_Base
{
	public NetWork_LoadMission()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_MISSION;
	}

	/// <summary>
	/// Holds the accepted missions of one group at a time and is cleared before each group's
	/// mission list is read.
	/// </summary>
	private static List<MissionInfo.Mission> _tempMissionList = new List<MissionInfo.Mission>();
	private static List<MissionInfo.MissionGroup> _tempMissionGroupList = new List<MissionInfo.MissionGroup>();
	/// <summary>
	/// Buckets the surviving groups by their resource group_set_index so that each set is built
	/// once.
	/// </summary>
	private static Dictionary<int, List<MissionInfo.MissionGroup>> _tempGroupSets = new Dictionary<int, List<MissionInfo.MissionGroup>>();

	public void Send(int read = 0)
	{
		int nRead = read;
		packet.Add( packet_string.mission_read,	nRead );
		Singleton<NetWorkObject>.instance.Send( this );
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);
		
		int nResult = 0;
		jsonRecv.GetField( ref nResult , packet_string.result );
		if (nResult != 0)
		{
			ErrorResult((ErrorCode)nResult);
			return;
		}

		int read = 0;
		jsonRecv.GetField(ref read, packet_string.mission_read);
		Singleton<AccountInfo>.instance.missionInfo.hasNewMission = read;
		// The clear runs before parsing, so a reply without mission_group_list leaves the account
		// with no missions.
		Singleton<AccountInfo>.instance.missionInfo.Clear();

		JSONObject missionGroupList = jsonRecv.GetField(packet_string.mission_group_list);
		if(missionGroupList != null)
		{
			LoadMissionGroupSets(missionGroupList);
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)nResult);
		}
		
		ClearData();
	}

	/// <summary>
	/// Every group built in this call gets the same isNew value; pooled objects that fail Set go
	/// back to MissionInfo instead of being kept.
	/// </summary>
	public static void LoadMissionGroupSets(JSONObject json, bool isNew = false)
	{
		_tempMissionGroupList.Clear();
		_tempGroupSets.Clear();

		for(int i = 0; i < json.Count; i++)
		{
			JSONObject missionGroup = json[i];

			int rewarded = 0;
			missionGroup.GetField(ref rewarded, packet_string.mission_rewarded);
			if(0 < rewarded)
			{
				// 완료되고 보상 받아간 그룹은 건너뜀
				continue;
			}

			int groupIndex = 0;
			missionGroup.GetField(ref groupIndex, packet_string.mission_group_index);

			DateTime completedTime, expiredTime, activatedTime;
			string dateString = string.Empty;

			missionGroup.GetField(ref dateString, packet_string.mission_completed_time);
			if(!DateTime.TryParse(dateString, out completedTime))
			{
				completedTime = DateTime.MinValue;
			}

			missionGroup.GetField(ref dateString, packet_string.mission_expired_time);
			if(!DateTime.TryParse(dateString, out expiredTime))
			{
				expiredTime = DateTime.MinValue;
			}

			missionGroup.GetField(ref dateString, packet_string.mission_activated_time);
			if(!DateTime.TryParse(dateString, out activatedTime))
			{
				activatedTime = DateTime.MinValue;
			}

			var now = AccountInfo.ServerTime;
			// Only groups with a parsed expiry are time-filtered, and such a group is kept only
			// while activatedTime < now < expiredTime. For example, with activation at 10:00 and
			// expiry at 12:00, a group is kept at 11:00 and skipped at 12:00. A group with no
			// parsable expiry is always kept.
			if(expiredTime > DateTime.MinValue)
			{
				if(activatedTime >= now || now >= expiredTime)
				{
					continue;
				}
			}

			_tempMissionList.Clear();
			JSONObject missionList = json[i].GetField(packet_string.mission_list);
			if(missionList != null)
			{
				for(int j = 0; j < missionList.Count; j++)
				{
					JSONObject missionJson = missionList[j];
					
					int index = 0;
					int progress = 0;
					int state = 0;
					missionJson.GetField(ref index,		packet_string.mission_index);
					missionJson.GetField(ref progress,	packet_string.mission_progress);
					// The per-mission state is read from the same mission_rewarded key that the
					// group uses.
					missionJson.GetField(ref state,		packet_string.mission_rewarded);
					
					var mission = MissionInfo.GetMissionInstance();
					if(mission.Set(index, progress, state))
					{
						_tempMissionList.Add(mission);
					}
					else
					{
						MissionInfo.Return(mission);
					}
				}
			}


			// A group whose missions were all rejected produces no MissionGroup.
			if(0 < _tempMissionList.Count)
			{
				var missionGroupData = MissionInfo.GetMissionGroupInstance();
				if(missionGroupData.Set(_tempMissionList, groupIndex, rewarded, activatedTime, expiredTime, completedTime))
				{
					missionGroupData.isNew = isNew;
					_tempMissionGroupList.Add(missionGroupData);
				}
				else
				{
					MissionInfo.Return(missionGroupData);
				}
			}
		}

		if(0 < _tempMissionGroupList.Count)
		{
			for(int i = 0; i < _tempMissionGroupList.Count; i++)
			{
				var missionGroup = _tempMissionGroupList[i];
				// The first group seen for a set index creates that bucket's list.
				if(!_tempGroupSets.ContainsKey(missionGroup.resMissionGroup.group_set_index))
				{
					_tempGroupSets.Add(missionGroup.resMissionGroup.group_set_index, new List<MissionInfo.MissionGroup>());
				}

				_tempGroupSets[missionGroup.resMissionGroup.group_set_index].Add(missionGroup);
			}

			foreach(var groupSetEntry in _tempGroupSets)
			{
				var groupSet = MissionInfo.GetMissionGroupSetInstance();
				if(!groupSet.Set(groupSetEntry.Value))
				{
					MissionInfo.Return(groupSet);
				}
				else
				{
					Singleton<AccountInfo>.instance.missionInfo.AddMissionGroupSet(groupSet);
				}
			}

			// Sorting runs only when at least one group survived filtering.
			Singleton<AccountInfo>.instance.missionInfo.Sort();
		}
	}
}
