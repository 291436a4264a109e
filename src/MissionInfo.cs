/*
 * Holds the player's missions in three levels: a set holds groups ordered by their resource's
 * calculatedOrderInSet, and each group holds missions with progress and a taken-reward state, each
 * tied to its resource row when Set runs. Objects of all three levels come from static stacks
 * through the Get...Instance methods and go back through Return, which clears only their resource
 * links. Callers add filled sets with AddMissionGroupSet and order them by set index with Sort.
 * The queries look at the first group of each set only. Replies add rewardable mission indexes to
 * a buffer that keeps each index once.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's missions from the server: group sets, their groups and missions (pooled), plus the
/// missions that became rewardable since the last notice.
/// </summary>
public class MissionInfo
{
    public class Mission
    {
        public int index;
        public int progress;
        public int state;      // 1 = reward taken
        public ResMission resMission;

        /// <summary>
        /// Fields are stored even when the lookup fails; the method then returns false and
        /// resMission stays null, so IsRewardable is false for that mission.
        /// </summary>
        public bool Set(int inIndex, int inProgress, int inState)
        {
            resMission = Singleton<ResourceManager>.instance.GetMission(inIndex);
            index = inIndex; progress = inProgress; state = inState;
            return resMission != null;
        }

        public bool IsRewarded() { return state > 0; }
        /// <summary>
        /// For example, progress 5 against a mission_value of 5 is rewardable, while 4 is not, and
        /// neither is once state is above zero.
        /// </summary>
        public bool IsRewardable() { return !IsRewarded() && resMission != null && progress >= resMission.mission_value; }
    }

    public class MissionGroup
    {
        public int index;
        public bool isNew;
        public int rewarded;
        public DateTime activatedTime, expiredTime, completedTime;
        public ResMissionGroup resMissionGroup;
        /// <summary>
        /// Set copies the entries of the caller's list into this list, so later changes to that
        /// list don't reach the group, though the Mission objects are shared.
        /// </summary>
        readonly List<Mission> missions = new List<Mission>();

        /// <summary>
        /// An unknown group index returns false before any field changes, so the group keeps its
        /// earlier contents.
        /// </summary>
        public bool Set(List<Mission> list, int groupIndex, int inRewarded, DateTime activated, DateTime expired, DateTime completed)
        {
            resMissionGroup = Singleton<ResourceManager>.instance.GetMissionGroup(groupIndex);
            if (resMissionGroup == null) return false;
            index = groupIndex; rewarded = inRewarded;
            activatedTime = activated; expiredTime = expired; completedTime = completed;
            missions.Clear();
            missions.AddRange(list);
            return true;
        }

        public List<Mission> GetMissions() { return missions; }
        /// <summary>
        /// An expiry of DateTime.MinValue means no time limit, and such a group never counts as
        /// expired.
        /// </summary>
        public bool IsTimeLimited() { return expiredTime > DateTime.MinValue; }
        public bool IsExpired() { return IsTimeLimited() && AccountInfo.ServerTime >= expiredTime; }
        public bool IsRewarded() { return rewarded > 0; }
        /// <summary>The group's own reward is claimable once every mission's reward is taken.</summary>
        public bool CanRequestReward() { return !IsRewarded() && missions.Count > 0 && GetRewardedMissionCount() == missions.Count; }
        public int GetTotalMissionCount() { return missions.Count; }
        /// <summary>
        /// FindAll builds a new list on each call; with 3 of 5 rewards taken it gives 3, and
        /// CanRequestReward waits for 5.
        /// </summary>
        public int GetRewardedMissionCount() { return missions.FindAll(m => m.IsRewarded()).Count; }
        public bool HasRewardableMission() { return missions.Exists(m => m.IsRewardable()); }
        /// <summary>Locked while the mission's pre-mission (0 = none) in this group is not rewarded.</summary>
        public bool IsMissionLocked(Mission m)
        {
            // A mission with no resource row or with pre_mission_index 0 is never locked.
            if (m.resMission == null || m.resMission.pre_mission_index == 0) return false;
            Mission pre = missions.Find(x => x.index == m.resMission.pre_mission_index);
            // A pre-mission that isn't in this group doesn't lock the mission.
            return pre != null && !pre.IsRewarded();
        }
    }

    public class MissionGroupSet
    {
        public int setIndex;
        public readonly List<MissionGroup> groups = new List<MissionGroup>();

        /// <summary>
        /// A null or empty list returns false and leaves groups as they were. The sort reads
        /// resMissionGroup of every group, so each group must have been Set successfully; setIndex
        /// comes from the first group after sorting.
        /// </summary>
        public bool Set(List<MissionGroup> list)
        {
            if (list == null || list.Count == 0) return false;
            groups.Clear();
            groups.AddRange(list);
            groups.Sort((a, b) => a.resMissionGroup.calculatedOrderInSet.CompareTo(b.resMissionGroup.calculatedOrderInSet));
            setIndex = groups[0].resMissionGroup.group_set_index;
            return true;
        }
    }

    /// <summary>
    /// Static, so one pool is shared by every MissionInfo; Return doesn't reset progress, times or
    /// other fields, so the next Set must overwrite them.
    /// </summary>
    static readonly Stack<Mission> poolMission = new Stack<Mission>();
    static readonly Stack<MissionGroup> poolGroup = new Stack<MissionGroup>();
    static readonly Stack<MissionGroupSet> poolSet = new Stack<MissionGroupSet>();

    public static Mission GetMissionInstance() { return poolMission.Count > 0 ? poolMission.Pop() : new Mission(); }
    public static MissionGroup GetMissionGroupInstance() { return poolGroup.Count > 0 ? poolGroup.Pop() : new MissionGroup(); }
    public static MissionGroupSet GetMissionGroupSetInstance() { return poolSet.Count > 0 ? poolSet.Pop() : new MissionGroupSet(); }
    public static void Return(Mission m) { m.resMission = null; poolMission.Push(m); }
    public static void Return(MissionGroup g) { g.resMissionGroup = null; g.isNew = false; poolGroup.Push(g); }
    /// <summary>
    /// Clearing a set's groups doesn't push those groups, or their missions, back into their pools.
    /// </summary>
    public static void Return(MissionGroupSet s) { s.groups.Clear(); poolSet.Push(s); }

    /// <summary>
    /// Any nonzero value makes HasNotice true whatever the missions' states.
    /// </summary>
    public int hasNewMission;
    readonly List<MissionGroupSet> sets = new List<MissionGroupSet>();
    readonly List<int> rewardableNotifyBuffer = new List<int>();

    public void Clear()
    {
        foreach (MissionGroupSet s in sets) Return(s);
        sets.Clear();
    }

    public void AddMissionGroupSet(MissionGroupSet set) { sets.Add(set); }

    public void Sort() { sets.Sort((a, b) => a.setIndex.CompareTo(b.setIndex)); }

    /// <summary>The first group of each set: the one the player works on.</summary>
    public List<MissionGroup> GetMissionGroups()
    {
        // Sets left with no groups add nothing, so the list has one group per non-empty set.
        var list = new List<MissionGroup>();
        foreach (MissionGroupSet s in sets)
            if (s.groups.Count > 0) list.Add(s.groups[0]);
        return list;
    }

    public int GetTotalMissionGroupCount() { return GetMissionGroups().Count; }

    /// <summary>
    /// Only the first group of each set is checked, so a later group of a set is not found.
    /// </summary>
    public bool HasMissionGroup(int groupIndex) { return GetMissionGroups().Exists(g => g.index == groupIndex); }

    public bool HasNotice() { return hasNewMission != 0 || GetMissionGroups().Exists(g => g.HasRewardableMission()); }

    public List<MissionGroup> GetTimeLimitedGroups() { return GetMissionGroups().FindAll(g => g.IsTimeLimited()); }

    public bool HasTimeLimitedMissionGroup() { return GetTimeLimitedGroups().Count > 0; }

    /// <summary>
    /// Appends to the caller's list without clearing it first.
    /// </summary>
    public void GetExpiredTimeLimitedGroups(List<int> result)
    {
        foreach (MissionGroup g in GetMissionGroups())
            if (g.IsExpired()) result.Add(g.index);
    }

    /// <summary>
    /// A matching group is removed from any position in its set, so when the first group goes, the
    /// next one in set order becomes the active one. Sets left empty are then dropped; neither the
    /// groups nor the sets go back to the pools here.
    /// </summary>
    public void RemoveExpiredTimeLimitedGroups(List<int> groupIndexes)
    {
        foreach (MissionGroupSet s in sets)
            s.groups.RemoveAll(g => groupIndexes.Contains(g.index));
        sets.RemoveAll(s => s.groups.Count == 0);
    }

    /// <summary>Queues the missions a reply reports as newly rewardable (mission_list of mission_index).</summary>
    public void AddRewardables(JSONObject json)
    {
        JSONObject list = json.GetField(NetWork_Base.packet_string.mission_list);
        // A reply without mission_list leaves the buffer unchanged.
        if (list == null) return;
        for (int i = 0; i < list.Count; ++i)
        {
            int index = 0;
            list[i].GetField(ref index, NetWork_Base.packet_string.mission_index);
            // Index 0 is skipped and an index already queued is ignored; a list of 7, 7 and 0 adds
            // only 7.
            if (index > 0 && !rewardableNotifyBuffer.Contains(index)) rewardableNotifyBuffer.Add(index);
        }
    }

    /// <summary>
    /// Returns the live buffer, not a copy, so whatever a caller does to it changes the queue.
    /// </summary>
    public List<int> GetRewardableNotifyBuffer() { return rewardableNotifyBuffer; }
}
