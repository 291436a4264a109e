using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the battle rests on: the spawn table of a map.
/// </summary>
public class BattleTests
{
	[Fact]
	public void SpawnSet_SplitByAreaWithItsUnits()
	{
		SpawnManager sm = Singleton<SpawnManager>.instance;
		sm.SetSpawnData(3);
		List<SpawnData> area0 = sm.GetAreaSpawnData(0);
		Assert.Equal(3, area0.Count);
		Assert.Equal(new[] { 5001, 5001, 233001001 }, area0.ConvertAll(s => s.UnitIndex).ToArray());
		Assert.Equal(3, area0[2].UnitLevel);
		Assert.Empty(sm.GetAreaSpawnData(1));
		Assert.Equal(233001001, sm.GetSpawnGroupDatas(1)[1].CharIndex);
	}
}
