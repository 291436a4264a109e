using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the battle rests on: the spawn table of a map, and the battle calculation the server
/// hands in (loaded the game's way, CalculateGameManager.bytes + VersionChecker.className).
/// </summary>
public class BattleTests
{
	static ICalculateGame Calc()
	{
		if (CalculateGameManager.instance.GetCalculateGame() == null)
		{
			Singleton<VersionChecker>.instance.className = "BattleCalc.CalculateGame";
			CalculateGameManager.instance.bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "BattleCalc.dll"));
		}
		return CalculateGameManager.instance.GetCalculateGame();
	}

	static Unit MakeUnit(float atk, float def, float interval)
	{
		Unit ut = new GameObject("unit").AddComponent<Unit>();
		ut.stat.AttackPower = atk; ut.stat.MinAttackPower = atk * 0.1f;
		ut.stat.Defense = def; ut.stat.MinDefense = 0f;
		ut.stat.AttackSpeed = interval; ut.stat.MinAttackSpeed = interval * 0.25f;
		return ut;
	}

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

	[Fact]
	public void AttackPower_BuffRatesThenValues_NeverBelowTheFloor()
	{
		ICalculateGame calc = Calc();
		Unit ut = MakeUnit(100f, 0f, 1f);
		ut.BuffStatRate.fAdd_AttackPowerRating = 0.5f;
		ut.BuffStatRate.fAdd_AttackPowerValue = 20f;
		Assert.Equal(170f, calc.GetAttackPower(ut), 3);
		ut.BuffStatRate.fAdd_AttackPowerRating = -2f;
		Assert.Equal(10f, calc.GetAttackPower(ut), 3);   // MinAttackPower
	}

	[Fact]
	public void AttackSpeed_HasteShortensTheInterval_DownToItsFloor()
	{
		ICalculateGame calc = Calc();
		Unit ut = MakeUnit(100f, 0f, 1.2f);
		ut.BuffStatRate.fAdd_AttackSpeedRating = 0.5f;
		Assert.Equal(0.8f, calc.GetAttackSpeed(ut), 3);
		ut.BuffStatRate.fAdd_AttackSpeedRating = 10f;
		Assert.Equal(0.3f, calc.GetAttackSpeed(ut), 3);   // MinAttackSpeed
	}

	[Fact]
	public void DamageOverTime_ReducedByTheVictimsDefence()
	{
		ICalculateGame calc = Calc();
		Unit attacker = MakeUnit(200f, 0f, 1f), victim = MakeUnit(100f, 0f, 1f);
		Assert.Equal(200f, calc.GetDoT(attacker, victim), 3);
		victim.BuffStatRate.fAdd_DefenseValue = 50f;   // a defence buff
		float k = Singleton<ResourceManager>.instance.balanceData != null && Singleton<ResourceManager>.instance.balanceData.fDamageCtrlVal > 0f
			? Singleton<ResourceManager>.instance.balanceData.fDamageCtrlVal : 200f;
		Assert.Equal(200f * k / (k + 50f), calc.GetDoT(attacker, victim), 2);
	}
}
