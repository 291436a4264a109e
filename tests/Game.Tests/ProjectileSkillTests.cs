using System;
using System.Collections.Generic;
using System.Linq;
using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHost;

/// <summary>
/// The rules of the battle's projectiles and of the skills the story stage's goblins carry (Monster_5002/5003 of
/// CharacterDataStorage) or its units are given: story stage 1001 is started as the party screen starts it, and each rule
/// is played on the spawned units.
/// </summary>
public class ProjectileSkillTests
{
	// Story stage 1001 loaded and both sides spawned (the battle still waits to begin).
	static GameController StartStory()
	{
		VersionChecker vc = Singleton<VersionChecker>.instance;
		vc.StartCoroutine(vc.CheckVersion());
		Frames(300, () => vc.isChecked);
		ErrorCode world = ErrorCode.Network_Fail;
		((NetWork_SelectWorld)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, c => world = c))
			.Send(new NetWork_AuthCheck.SServer { WorldIndex = 1, DBIndex = 1, UserSeq = 1001 }, "Guest", 1);
		Frames(300, () => world == ErrorCode.SUCCESS);
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.PartyManager.ChangePartyType(eBattleMode.STORY);
		foreach (long uid in account.Heroes.Keys.ToArray()) account.PartyManager.party.AddPartySlot(uid);
		ResMap map = Singleton<ResourceManager>.instance.GetResMap(1001);
		SceneController.SetMapInfo(map, eBattleMode.STORY);
		LoadingController.SetLoadSceneInfo(map);
		SceneManager.LoadScene(LoadingController.LoadingScene);
		Frames(30 * 60, () => GameController.gc != null && GameController.gc.GetCurrentAreaUnitNum() >= 5);
		Assert.Equal(GameController.BattleState.BattleWaiting, GameController.gc.battleState);
		return GameController.gc;
	}

	// The unit given a skill as Unit.InitSkills gives one: its first table row with that class and those parameters (the rest "0"),
	// on an object of its own, cast without an animation.
	static T Carry<T>(Unit u, params string[] param) where T : Skill
	{
		ResSkill rs = (ResSkill)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(u.Skills[0].Res_Skill, null);
		rs.ClassName = typeof(T).Name;
		for (int i = 0; i < 9; i++) typeof(ResSkill).GetField("Param" + (i + 1)).SetValue(rs, i < param.Length ? param[i] : "0");
		T sk = new GameObject(Skill.name + typeof(T).Name).AddComponent<T>();
		sk.Init(rs, Skill.ESkillType.Normal, "", u, u.GC, 1f);
		u.Skills.Add(sk);
		return sk;
	}

	static List<Unit> Team(GameController gc, int team) => Enumerable.Range(0, gc.GetUnitNum()).Select(gc.GetUnit).Where(u => u.GetTeamIndex() == team).ToList();
	static T SkillOf<T>(Unit u) where T : Skill => u.Skills.OfType<T>().Single();

	// Damage each unit takes from the skill, as the battle reports it.
	static Dictionary<Unit, float> Record(IEnumerable<Unit> units, Func<Skill, bool> which)
	{
		var got = new Dictionary<Unit, float>();
		foreach (Unit u in units)
			u.delegate_TakeDamage += (a, v, d, c, e, p, sk, o) => { if (which(sk)) got[v] = (got.TryGetValue(v, out float x) ? x : 0f) + d; };
		return got;
	}

	[Fact]
	public void SkillProjectile_HitsItsTarget_WithTheDamageTheSkillComputes()
	{
		GameController gc = StartStory();
		Unit goblin = Team(gc, 1).Single(u => u.Skills.OfType<Skill_AbsoluteSword>().Any());
		Skill_AbsoluteSword sword = SkillOf<Skill_AbsoluteSword>(goblin);
		goblin.stat.CriticalStrike = 0f;   // the sword's sure critical stays a small hit: the hero survives both
		Unit hero = Team(gc, 0)[0];
		var got = Record(new[] { hero }, sk => sk == sword);

		// The same strike landed at once (no bullet) and then carried by the skill's projectile (BulletResID 1).
		gc.Attack(goblin, hero, sword);
		float direct = got[hero];
		Projectile shot = Singleton<ProjectilePool>.instance.GetProjectile(sword.Res_Skill.BulletResID);
		shot.Play(goblin, hero, goblin.GetCenterPosition(), sword);
		Assert.True(shot.isPlaying);
		Frames(90, () => !shot.isPlaying);

		Assert.False(shot.isPlaying);
		Assert.True(direct > 0f);
		Assert.Equal(2 * direct, got[hero], 1);
	}

	[Fact]
	public void PiercingShot_HitsEveryEnemyOnItsLine_AndNoOneElse()
	{
		GameController gc = StartStory();
		Unit goblin = Team(gc, 1).Single(u => u.Skills.OfType<Skill_DistanceAttack>().Any());
		Skill_DistanceAttack skill = SkillOf<Skill_DistanceAttack>(goblin);
		List<Unit> heroes = Team(gc, 0);
		// Two heroes on a line ahead of the goblin, the third well off it.
		Vector3 from = goblin.GetFeetPosition(), dir = Vector3.right;
		heroes[0].SetPosition(from + dir * 3f);
		heroes[1].SetPosition(from + dir * 6f);
		heroes[2].SetPosition(from + Vector3.forward * 8f);
		var got = Record(heroes, sk => sk == skill);

		goblin.unitTarget = heroes[0];
		skill.Action();
		Frames(120);

		Assert.True(got.ContainsKey(heroes[0]) && got[heroes[0]] > 0f);
		Assert.True(got.ContainsKey(heroes[1]) && got[heroes[1]] > 0f);
		Assert.False(got.ContainsKey(heroes[2]));
	}

	[Fact]
	public void ChainHeal_JumpsMostHurtFirst_EachJumpHealingLess()
	{
		GameController gc = StartStory();
		List<Unit> goblins = Team(gc, 1);
		Unit healer = goblins.Single(u => u.Skills.OfType<Skill_ChainHeal>().Any()), other = goblins.Single(u => u != healer);
		healer.stat.CriticalStrikeRating = 0f;   // no critical heal
		healer.SetHP(healer.GetMaxHP() * 0.8);
		other.SetHP(other.GetMaxHP() * 0.5);
		double h0 = healer.GetHP(), o0 = other.GetHP();

		SkillOf<Skill_ChainHeal>(healer).Action();
		Frames(60, () => healer.GetHP() > h0);

		// Param1 50% of the healer's attack to the most hurt, Param3 10 points less to the next.
		double first = other.GetHP() - o0, second = healer.GetHP() - h0;
		Assert.Equal(healer.GetAttackPower() * 0.5, first, 1);
		Assert.Equal(healer.GetAttackPower() * 0.4, second, 1);
	}

	[Fact]
	public void CriticalReflect_SendsAShareOfACriticalHitBack()
	{
		GameController gc = StartStory();
		Unit goblin = Team(gc, 1).Single(u => u.Skills.OfType<Skill_CriticalReflect>().Any());
		Unit hero = Team(gc, 0)[0];
		var taken = Record(new[] { goblin }, sk => sk == null);
		var back = Record(new[] { hero }, sk => sk is Skill_CriticalReflect);

		hero.stat.CriticalStrikeRating = 0f;   // a plain hit: nothing comes back
		gc.Attack(hero, goblin, null);
		Assert.False(back.ContainsKey(hero));
		goblin.SetHP(goblin.GetMaxHP());
		taken.Clear();

		hero.stat.CriticalStrikeRating = 100f;   // a sure critical hit (the rating is in percent): Param1 20% of it returns
		gc.Attack(hero, goblin, null);
		Assert.Equal(taken[goblin] * 0.2f, back[hero], 1);
	}

	[Fact]
	public void BossMark_EachMarkAddsItsRateOfTheOriginalDamage()
	{
		GameController gc = StartStory();
		Unit goblin = Team(gc, 1)[0], hero = Team(gc, 0)[0];
		goblin.stat.CriticalStrikeRating = 0f;   // plain hits, neither evaded nor piercing
		goblin.stat.Piercing = 0f;
		hero.stat.Evasion = 0f;
		var got = Record(new[] { hero }, sk => sk == null);
		gc.Attack(goblin, hero, null);
		float plain = got[hero];
		Carry<Skill_BossMarkdamageup>(goblin, "10", "1", "1");   // Param1 10% of the original damage a mark, a mark a hit
		Frames(1);   // its start puts it in the goblin's buffer
		got.Clear();

		gc.Attack(goblin, hero, null);
		Assert.Equal(plain + goblin.GetAttackPower() * 0.1f, got[hero], 1);
	}

	// Story stage 1001 with both sides in one area, a hero's buffs freshly summed.
	static void StartFight(out Unit goblin, out Unit hero)
	{
		GameController gc = StartStory();
		goblin = Team(gc, 1)[0];
		hero = Team(gc, 0)[0];
		Frames(30 * 60, () => gc.battleState == GameController.BattleState.BattleBegin);   // the heroes in the goblins' area
		hero.UpdateBuffer();
	}

	[Fact]
	public void TimedCriticalResistDebuff_LowersTheResistanceByItsPercent()
	{
		StartFight(out Unit goblin, out Unit hero);
		float resist = hero.GetResistCriticalStrikeRating();

		Carry<Skill_DecRCRAlltemp>(goblin, "10", "20").Action();   // 10 s, 20 percent: 0.2 off
		hero.UpdateBuffer();

		Assert.Equal(resist - 0.2f, hero.GetResistCriticalStrikeRating(), 3);
	}

	[Fact]
	public void TimedRegenDebuff_LowersTheRegen_NotTheFightBack()
	{
		StartFight(out Unit goblin, out Unit hero);
		float regen = hero.GetHPRegen();

		Carry<Skill_DecHPRAlltemp>(goblin, "10", "30").Action();   // 10 s, 30 regen points off
		hero.UpdateBuffer();

		Assert.Equal(regen - 30f / Unit.fRegenDivision, hero.GetHPRegen(), 3);
		Assert.Equal(0f, hero.BuffStatRate.fAdd_FightBackValue);
	}

	[Fact]
	public void BloodPact_OnAMeleeOwner_CastsWithoutItsBullet()
	{
		GameController gc = StartStory();
		Unit hero = Team(gc, 0).First(u => u.acController.RangeAttackData.Length == 0);   // melee: no ranged shot to swap
		Skill_Bloodcontract pact = Carry<Skill_Bloodcontract>(hero, "2", "20", "10", "50", "0", "0", "1");   // Param7: bullet 1

		Assert.Null(Xunit.Record.Exception(pact.Action));
	}

	[Fact]
	public void FireRoad_TickDamage_StopsAtItsMaximum()
	{
		GameController gc = StartStory();
		Unit goblin = Team(gc, 1)[0];
		// Radius 3 for 3 s, a tick each 0.5 s of 10% of the victim's max HP (about 375 on a hero), at most 50.
		Skill_DeathFireroad road = Carry<Skill_DeathFireroad>(goblin, "3", "3", "100", "10", "0.5", "50");
		Frames(30 * 60, () => gc.battleState == GameController.BattleState.BattleBegin);   // the heroes in the goblins' area
		var got = new List<float>();
		foreach (Unit hero in Team(gc, 0))
		{
			hero.SetPosition(goblin.GetFeetPosition() + Vector3.right * 2f);   // all on the road, whichever the goblin aims at
			hero.delegate_TakeDamage += (a, v, d, c, e, p, sk, o) => { if (sk == road) got.Add(d); };
		}
		road.Action();
		got.Clear();   // the first strike, a skill attack
		Frames(60);

		Assert.NotEmpty(got);
		Assert.All(got, d => Assert.True(d <= 50f, d.ToString()));
	}

	[Fact]
	public void TeamGrowth_WithAnIntervalUnderASecond_LeavesTheBattleStatsWhole()
	{
		GameController gc = StartStory();
		Carry<Skill_IncAtDfTimeSlowlyAll>(Team(gc, 0)[0], "0.5", "3", "3");   // a step of 3% attack and defence each 0.5 s
		Frames(30 * 60, () => gc.battleState == GameController.BattleState.BattleBegin);
		Frames(30);

		Assert.Equal(GameController.BattleState.BattleBegin, gc.battleState);
		foreach (Unit u in Team(gc, 0)) Assert.Null(Xunit.Record.Exception(u.UpdateBuffer));
	}
}
