using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ResMission
{
	public int mission_index;

	public string mission_name_key;
	public string mission_name
	{
		get { return Localization.Get(mission_name_key); }
	}

	public string mission_description_key;
	public string mission_description
	{
		get { return Localization.Get(mission_description_key); }
	}

	// 미션 그룹 포인터
	public int group_index;

	// 미션 타입 (enum)
	public eQuestType mission_type;

	// 미션 달성 양
	public int mission_value;

	// 보상 타입 (enum)
	public eMissionRewardType reward_type;

	// 보상 지정 값
	public int reward_index;

	// 선행 미션 번호 (없으면 0)
	public int pre_mission_index;

	// 미션에서 이동 할 수 있는 UI
	public eUI move_to_ui;

	// 인게임 그룹 내 우선순위 (세이브 및 로드시 필요)
	public int calculatedOrderInGroup;

	public ResMission() { }
}

[Serializable]
public class ResMissionGroup
{
	// 미션 그룹 인덱스
	public int group_index;

	// 미션 그룹 세트 정렬 번호
	public int group_set_index;

	// 미션 그룹 리스트 정렬에 표시되는 미션 그룹 이름
	public string group_name_key;

	public string group_name
	{
		get { return Localization.Get(group_name_key); }
	}

	// 미션 그룹 타입
	public eMissionGroupType group_type;

	// 미션 그룹 진행 조건 값
	public int group_type_value;

	// 미션 그룹 포함 미션 타입
	public int group_mission_type;

	// 계정 레벨 제한
	public int open_account_lv;

	// 선행 미션 그룹 클리어 제한
	public int open_complete_group_index;

	// 스테이지 클리어 제한
	public int open_stageclear_index;

	// 튜토리얼 스테이지 클리어 제한
	public int open_tutorial_stage_index;

	// 남은 시간 제한
	public string open_remain_time;

	// 시스템 기간 시작 날짜
	public string start_time;

	// 시스템 기간 종료 날짜
	public string end_time;

	// 반복 주기
	public int period;

	// 신규 유저 경험 가능
	public int coexist_newbie;

	// 복귀 유저 경험 가능
	public int coexist_returnee;

	// 출석 보상 SET 사용중 경험 가능
	public int coexist_attendance;

	// Cost 이벤트 참여후 경험 가능
	public int coexist_general;

	// 특별 이벤트 참여 후 경험 가능
	public int coexist_special;

	// 그룹 보상 사용 유무
	public int is_group_reward;

	// 미션 그룹 보상 이름
	public string group_reward_name_key;

	public string group_reward_name
	{
		get { return Localization.Get(group_reward_name_key); }
	}

	// 미션 그룹 보상 설명
	public string group_reward_description_key;
	public string group_reward_description
	{
		get { return Localization.Get(group_reward_description_key); }
	}

	// 미션 그룹 보상 타입
	public eMissionGroupRewardType group_reward_type;

	// 미션 그룹 보상 지정 값
	public int group_reward_index;

	// 다음 미션 그룹 번호
	public int next_mission_group_index;

	// 인게임 그룹 내 우선순위 (0 ~)
	public int calculatedOrderInSet;

	// 미션
	public ResMission[] missions;

	// 인게임 미션 데이터 추출시 필요
	private Dictionary<int, ResMission> _dicMissions;

	#region UTILITY_METHODS

	public DateTime GetStartTime() { return _GetTime(start_time); }
	public DateTime GetEndTime() { return _GetTime(end_time); }
	public DateTime GetOpenRemainTime() { return _GetTime(open_remain_time); }

	/// <summary>
	/// Unparseable or null text gives DateTime.MinValue rather than throwing.
	/// </summary>
	private DateTime _GetTime(string time)
	{
		DateTime result;

		if (!DateTime.TryParse(time, out result))
			result = DateTime.MinValue;

		return result;
	}

	#endregion

	/// <summary>
	/// Replaces the missions array with the list order, then reorders it into its chain; a false
	/// result leaves the array partly reordered.
	/// </summary>
	public bool SetMissions(List<ResMission> list)
	{
		missions = list.ToArray();

		return _SortMissions();
	}

	/// <summary>
	/// Orders missions as a chain: the one with pre_mission_index 0 first, then each mission
	/// followed by the one naming it as its predecessor. Returns false when no start exists or the
	/// chain breaks before the end.
	/// </summary>
	private bool _SortMissions()
	{
		// Zero or one mission needs no ordering and keeps calculatedOrderInGroup unchanged.
		if (missions.Length <= 1)
			return true;

		// 선행 미션이 없는 첫번째 미션 찾기
		bool hasFirstMission = false;
		for (int i = 0; i < missions.Length; i++)
		{
			ResMission m = missions[i];
			// Only the first mission with no predecessor is used; others with 0 are treated as
			// ordinary entries.
			if (m.pre_mission_index == 0)
			{
				hasFirstMission = true;
				_SwapMission(0, i);
				m.calculatedOrderInGroup = 0;
				break;
			}
		}

		if (!hasFirstMission)
			return false;

		// Position i is already fixed, so only later slots are searched for its successor, and the
		// first match wins.
		for (int i = 0; i < missions.Length - 1; i++)
		{
			bool hasNextMission = false;

			for (int j = i + 1; j < missions.Length; j++)
			{
				if (missions[i].mission_index == missions[j].pre_mission_index)
				{
					// 후행 미션 발견시
					hasNextMission = true;
					int targetIdx = i + 1;
					_SwapMission(targetIdx, j);
					missions[targetIdx].calculatedOrderInGroup = targetIdx;
					break;
				}
			}

			if (!hasNextMission)
				return false;
		}

		return true;
	}

	private void _SwapMission(int first, int second)
	{
		ResMission temp = missions[first];
		missions[first] = missions[second];
		missions[second] = temp;
	}

	/// <summary>
	/// Must run after SetMissions; GetMission fails with a null reference before this has been
	/// called once. Duplicate mission_index values throw from Dictionary.Add.
	/// </summary>
	public void GenerateMissionDictionary()
	{
		if (_dicMissions == null)
			_dicMissions = new Dictionary<int, ResMission>();
		else
			_dicMissions.Clear();

		for (int i = 0; i < missions.Length; i++)
		{
			_dicMissions.Add(missions[i].mission_index, missions[i]);
		}
	}

	public ResMission GetMission(int missionIndex)
	{
		if (!_dicMissions.ContainsKey(missionIndex))
			return null;

		return _dicMissions[missionIndex];
	}

	/// <summary>
	/// Set index weighs 100 per step, so an order of 100 or more in a set overlaps the next set.
	/// Example: set 2, order 3 gives 203.
	/// </summary>
	public int GetSortingValue()
	{
		return group_set_index * 100 + calculatedOrderInSet;
	}
}

public class MissionDataStorage : MonoBehaviour
{
	public ResMissionGroup[] datas;

	#region GETTER

	/// <summary>
	/// Sorts groups by GetSortingValue, so calculatedOrderInSet should already be filled by
	/// VerifyGroupSet for the order inside a set to mean anything.
	/// </summary>
	public bool SetDatas(List<ResMissionGroup> list)
	{
		datas = list.ToArray();

		// 미션 그룹의 세트 인덱스 순으로 정렬
		Array.Sort(datas, (g1, g2) => 
		{
			// Subtraction comparer; very large sorting values could overflow and invert the order.
			return g1.GetSortingValue() - g2.GetSortingValue(); 
		});

		return true;
	}

	#endregion

	/// <summary>
	/// Builds the chain backwards: the group with next_mission_group_index 0 goes last, then each
	/// slot before it takes the group pointing at the one after it.
	/// </summary>
	private static bool _SortGroups(List<ResMissionGroup> groups)
	{
		if (groups.Count <= 1)
			return true;

		// 마지막 미션 그룹 찾기
		bool hasFirstIndex = false;
		for (int i = 0; i < groups.Count; i++)
		{
			ResMissionGroup g = groups[i];
			if (g.next_mission_group_index == 0)
			{
				hasFirstIndex = true;
				int second = groups.Count - 1;
				_SwapGroup(groups, i, second);
				g.calculatedOrderInSet = second;
				break;
			}
		}

		if (!hasFirstIndex)
			return false;

		// The inner loop does not stop at a match, so when several groups point at the same next
		// group, each one is swapped into i - 1 in turn and the last one found stays there.
		for (int i = groups.Count - 1; i >= 1; i--)
		{
			bool hasNextIndex = false;

			for (int j = i - 1; j >= 0; j--)
			{
				if (groups[j].next_mission_group_index == groups[i].group_index)
				{
					// 선행 미션 발견시
					hasNextIndex = true;
					int targetIdx = i - 1;
					_SwapGroup(groups, targetIdx, j);
					groups[targetIdx].calculatedOrderInSet = targetIdx;
				}
			}

			if (!hasNextIndex)
			{
				// 선행 미션 없음, 오류
				return false;
			}
		}

		return true;
	}

	private static void _SwapGroup(List<ResMissionGroup> groups, int first, int second)
	{
		ResMissionGroup temp = groups[first];
		groups[first] = groups[second];
		groups[second] = temp;
	}

	/// <summary>
	/// Orders every set's list in place and stops at the first set whose chain is incomplete,
	/// leaving later sets untouched.
	/// </summary>
	public static bool VerifyGroupSet(Dictionary<int, List<ResMissionGroup>> dic)
	{
		foreach (var kv in dic)
		{
			if (!_SortGroups(kv.Value))
				return false;
		}

		return true;
	}
}
