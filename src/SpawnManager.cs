using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the spawn set of the battle's map (SpawnDataStorage rows with that index), split by
/// area, and the spawn groups.
/// </summary>
public class SpawnManager : Singleton<SpawnManager>
{
	SpawnDataStorage storage;
	readonly List<List<SpawnData>> areas = new List<List<SpawnData>>();
	readonly Dictionary<int, SpawnGroupData[]> groups = new Dictionary<int, SpawnGroupData[]>();

	/// <summary>The boss cinematic of the current spawn set (0: none).</summary>
	public int iCurBossCinemaData;

	SpawnDataStorage Storage
	{
		get
		{
			if (storage == null)
			{
				GameObject go = ResourceManager.LoadData<GameObject>(AssetBundleNames.Gd_7, typeof(SpawnDataStorage).Name);
				storage = go != null ? go.GetComponent<SpawnDataStorage>() : null;
				groups.Clear();
				if (storage != null && storage.dataGroup != null)
					foreach (SpawnGroup g in storage.dataGroup) groups[g.GroupIndex] = g.datas ?? new SpawnGroupData[0];
			}
			return storage;
		}
	}

	public void SetSpawnData(int spawnIndex)
	{
		areas.Clear();
		iCurBossCinemaData = 0;
		if (Storage == null || storage.data == null) return;
		foreach (SpawnData sd in storage.data)
		{
			if (sd.Index != spawnIndex) continue;
			int area = sd.AreaIndex;
			while (areas.Count <= area) areas.Add(new List<SpawnData>());
			areas[area].Add(sd);
		}
	}

	/// <summary>The area's rows; empty for an area without any.</summary>
	public List<SpawnData> GetAreaSpawnData(int area)
	{
		return area >= 0 && area < areas.Count ? areas[area] : new List<SpawnData>();
	}

	public int GetMaxArea() { return Mathf.Max(0, areas.Count - 1); }

	public SpawnGroupData[] GetSpawnGroupDatas(int groupIndex)
	{
		SpawnGroupData[] g;
		return Storage != null && groups.TryGetValue(groupIndex, out g) ? g : new SpawnGroupData[0];
	}
}
