// Stand-in for the battle calculation the game server hands the game: the class VersionChecker.className names, loaded from the bytes at VersionChecker.dllURL.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BattleCalc
{
	/// <summary>
	/// Stats are UnitStat's base values changed by the unit's buffs (BuffStatRate, rebuilt by
	/// UpdateBuffer), the account's global buffs, kabbalah and the constellation bonus; rates add
	/// up and multiply the base, values are added after. Damage: attack power x frequency, skill
	/// rate, critical, then defence reduces it by K/(K+defence) (K = balance fDamageCtrlVal)
	/// unless the hit pierces.
	/// </summary>
	public class CalculateGame : ICalculateGame
	{
		readonly HashSet<Unit> ghosts = new HashSet<Unit>();
		bool bChecked;

		public void Init() { ghosts.Clear(); bChecked = false; }
		// The battle's last step (GameController.BattleTick): the controller closes it (result window, end request).
		public IEnumerator End(GameController gc) { yield return null; gc.Exit(); }
		public IEnumerator WhySoSerious() { bChecked = true; yield return null; }
		public void NetEnd(NetWork_Base net)
		{
			net.packet["dyn_ver"] = CalculateGameManager.lastest.ToString();
			net.packet["dyn_check"] = bChecked ? 1 : 0;
		}
		public void Reset(ref GlobalBuffStats buffstat) { buffstat = new GlobalBuffStats(); }
		public float GetDefaultDamageAmplification() { return 1f; }

		static float Amp(Unit ut) { return ut.GC != null ? ut.GC.GetDamageAmplification() : 1f; }
		static ConstellationBuff.Stats Con(Unit ut) { return ut.ConstellationBuffInfo != null ? ut.ConstellationBuffInfo.Stat : null; }

		public void UpdateBuffer(Unit ut)
		{
			BufferStats b = ut.BuffStatRate;
			b.Reset();
			for (int i = 0; i < ut.Buffer.Count; ++i)
			{
				Skill s = ut.Buffer[i];
				b.fAdd_AttackPowerRating += s.GetAddAttackPower_Rating(ut); b.fAdd_AttackPowerValue += s.GetAddAttackPower_Value(ut);
				b.fAdd_AttackSpeedRating += s.GetAddAttackSpeed_Rating(ut);
				b.fAdd_DefenseRating += s.GetAddDefense_Rating(ut); b.fAdd_DefenseValue += s.GetAddDefense_Value(ut);
				b.fAdd_MaxHPRating += s.GetAddMaxHP_Rating(ut); b.fAdd_MaxHPValue += s.GetAddMaxHP_Value(ut);
				b.fAdd_CriticalStrikeRating += s.GetAddCriticalStrike_Rating(ut); b.fAdd_CriticalStrikeValue += s.GetAddCriticalStrike_Value(ut);
				b.fAdd_CriticalStrikeRate_Rating += s.GetAddCriticalStrikeRate_Rating(ut); b.fAdd_CriticalStrikeRate_Value += s.GetAddCriticalStrikeRate_Value(ut);
				b.fAdd_EvasionRating += s.GetAddEvasion_Rating(ut); b.fAdd_EvasionValue += s.GetAddEvasion_Value(ut);
				b.fAdd_HPRegenRating += s.GetAddHpRegen_Rate(ut); b.fAdd_HPRegenValue += s.GetAddHpRegen_Value(ut);
				b.fAdd_ManaRegenRating += s.GetAddManaRegen_Rating(ut); b.fAdd_ManaDecRating += s.GetAddManaDec_Rating(ut);
				b.fAdd_SkillAddManaDecRating += s.GetSkillAddManaDec_Rating(ut);
				b.fAdd_FightBackRating += s.GetAddFightBack_Rating(ut); b.fAdd_FightBackValue += s.GetAddFightBack_Value(ut);
				b.fAdd_FightBackAmplificationRating += s.GetFightBack_AmplificationRating(ut);
				b.fAdd_AttackRangeValue += s.GetAddAttackRange_Value(ut); b.fAdd_MoveSpeed += s.GetAddRunSpeed_Rating(ut);
				b.fAdd_BloodSuckRating += s.GetAddBloodSuck_Rating(ut); b.fAdd_BloodSuckValue += s.GetAddBloodSuck_Value(ut);
				b.fAdd_HitRate_Rating += s.GetAddHitRate_Rating(ut); b.fAdd_HitRate_Value += s.GetAddHitRate_Value(ut);
				b.fAdd_HitRating_DebuffRating += s.GetAddHitRating_Debuff_Rating(ut); b.fAdd_HitRating_Debuff_Value += s.GetAddHitRating_Debuff_Value(ut);
				b.fAdd_PiercingRating += s.GetAddPiercing_Rating(ut); b.fAdd_PiercingValue += s.GetAddPiercing_Value(ut);
				b.fAdd_ResistPiercingRating += s.GetAddResistPiercing_Rating(ut); b.fAdd_ResistPiercingValue += s.GetAddResistPiercing_Value(ut);
				b.fAdd_Resist_CriticalStrike_Value += s.GetAddResistCriticalStrike_Value(ut);
				b.fAdd_Resist_CriticalStrikeRate_Rating += s.GetAddResistCriticalStrikeRate_Rating(ut); b.fAdd_Resist_CriticalStrikeRate_Value += s.GetAddResistCriticalStrikeRate_Value(ut);
				b.fAdd_Resist_DebuffRate += s.GetAddResistDebuff_Rating(ut); b.fAdd_Resist_Debuff_Value += s.GetAddResistDebuff_Value(ut);
				b.fAdd_ResistFreezing_Value += s.GetAddResistFreezing_Value(ut); b.fAdd_ResistParalysis_Value += s.GetAddResistParalysis_Value(ut);
				b.fAdd_ResistPetrifaction_Value += s.GetAddResistPetrifaction_Value(ut); b.fAdd_ResistStun_Value += s.GetAddResistStun_Value(ut);
				b.fAdd_ResistDistract_Value += s.GetAddResistDistract_Value(ut); b.fAdd_ResistAirborne_Value += s.GetAddResistAirborne_Value(ut);
				b.fAdd_ResistOppression_Value += s.GetAddResistOppression_Value(ut);
			}
		}

		/// <summary>Seconds between attacks: base interval over (1 + speed rates), never below MinAttackSpeed.</summary>
		public float GetAttackSpeed(Unit ut)
		{
			float rate = ut.BuffStatRate.fAdd_AttackSpeedRating + (ut.GlobalBuffStatRate != null ? ut.GlobalBuffStatRate.fAdd_AttackSpeedRating : 0f) + (Con(ut) != null ? Con(ut).fAdd_AttackSpeedRating : 0f);
			float interval = ut.stat.AttackSpeed / Mathf.Max(0.1f, 1f + rate);
			return Mathf.Max(interval, ut.stat.MinAttackSpeed);
		}

		public float GetAttackPower(Unit ut)
		{
			float rate = ut.BuffStatRate.fAdd_AttackPowerRating + (ut.GlobalBuffStatRate != null ? ut.GlobalBuffStatRate.fAdd_AttackPowerRating : 0f) + (Con(ut) != null ? Con(ut).fAdd_AttackPowerRating : 0f);
			float atk = ut.stat.AttackPower * (1f + rate) + ut.BuffStatRate.fAdd_AttackPowerValue;
			return Mathf.Max(atk, ut.stat.MinAttackPower) * Amp(ut);
		}

		public float GetDefense(Unit ut)
		{
			float rate = ut.BuffStatRate.fAdd_DefenseRating + (ut.GlobalBuffStatRate != null ? ut.GlobalBuffStatRate.fAdd_DefenseRating : 0f) + (Con(ut) != null ? Con(ut).fAdd_DefenseRating : 0f);
			return Mathf.Max(ut.stat.Defense * (1f + rate) + ut.BuffStatRate.fAdd_DefenseValue, ut.stat.MinDefense);
		}

		public double GetMaxHP(Unit ut)
		{
			float rate = ut.BuffStatRate.fAdd_MaxHPRating + (ut.GlobalBuffStatRate != null ? ut.GlobalBuffStatRate.fAdd_MaxHPRating : 0f)
				+ (Con(ut) != null ? Con(ut).fAdd_MaxHPRating : 0f) + (ut.KabbalahStatsRate != null ? ut.KabbalahStatsRate.fAdd_MaxHPRating : 0f);
			double hp = ut.stat.MaxHP * (1.0 + rate) + ut.BuffStatRate.fAdd_MaxHPValue;
			return System.Math.Max(hp, ut.stat.MinMaxHP) * Amp(ut);
		}

		/// <summary>The ultimate skill's mana cost (100 without one), lowered by mana-cost rates.</summary>
		public float GetMaxMana(Unit ut)
		{
			float mana = ut.UltimateSkill != null && ut.UltimateSkill.Res_Skill != null && ut.UltimateSkill.Res_Skill.Mana > 0f ? ut.UltimateSkill.Res_Skill.Mana : 100f;
			return Mathf.Max(1f, mana * (1f - ut.BuffStatRate.fAdd_ManaDecRating));
		}

		public float GetHPRegen(Unit ut)
		{
			float rate = ut.BuffStatRate.fAdd_HPRegenRating + (Con(ut) != null ? Con(ut).fAdd_HPRegenRating : 0f);
			return ut.stat.HPRegen * (1f + rate) + ut.BuffStatRate.fAdd_HPRegenValue;
		}

		public float GetManaRegen(Unit ut)
		{
			float rate = ut.BuffStatRate.fAdd_ManaRegenRating + (Con(ut) != null ? Con(ut).fAdd_ManaRegenRating : 0f);
			return ut.stat.ManaRegen * (1f + rate) * (ut.GC != null ? ut.GC.GetManaRegenRate() : 1f);
		}

		/// <summary>Extra damage of a critical hit, in percent (150: half as much again and once more).</summary>
		public float GetCriticalStrike(Unit ut)
		{
			float v = ut.stat.CriticalStrike * (1f + ut.BuffStatRate.fAdd_CriticalStrikeRating) + ut.BuffStatRate.fAdd_CriticalStrikeValue;
			return v + (ut.GlobalBuffStatRate != null ? ut.GlobalBuffStatRate.fAdd_CriticalStrikeValue : 0f) + (Con(ut) != null ? Con(ut).fAdd_CriticalStrikeValue : 0f);
		}

		/// <summary>Chance of a critical hit, in percent.</summary>
		public float GetCriticalStrikeRating(Unit ut)
		{
			float r = ut.stat.CriticalStrikeRating;
			float v = r * (1f + ut.BuffStatRate.fAdd_CriticalStrikeRate_Rating + (Con(ut) != null ? Con(ut).fAdd_CriticalStrikeRateRating : 0f)) + ut.BuffStatRate.fAdd_CriticalStrikeRate_Value;
			return v + (ut.GlobalBuffStatRate != null ? ut.GlobalBuffStatRate.fAdd_CriticalStrikeRatingValue : 0f);
		}

		public float GetEvasionRating(Unit ut)
		{
			float e = ut.stat.Evasion;
			return e * (1f + ut.BuffStatRate.fAdd_EvasionRating + (Con(ut) != null ? Con(ut).fAdd_EvasionRating : 0f)) + ut.BuffStatRate.fAdd_EvasionValue;
		}

		public float GetSkillDamageEnhanceRating(Unit ut) { return ut.stat.SkillEnhance_DMG + (Con(ut) != null ? Con(ut).fAdd_SkillDamageRating : 0f); }
		public float GetSkillHealEnhanceRating(Unit ut) { return ut.stat.SkillEnhance_Heal + (Con(ut) != null ? Con(ut).fAdd_SkillHealRating : 0f); }

		public bool GetGhost(Unit ut) { return ghosts.Contains(ut); }
		public void SetGhost(Unit ut, bool value) { if (value) ghosts.Add(ut); else ghosts.Remove(ut); }

		public bool IsInvincible(Unit ut)
		{
			for (int i = 0; i < ut.Buffer.Count; ++i)
				if (ut.Buffer[i].IsInvincible(ut)) return true;
			return false;
		}

		/// <summary>Damage left after the victim's defence (less the attacker's defence cuts): K/(K+defence).</summary>
		static float Defend(Unit Attacker, Unit Victim, Skill sk, float fDamage)
		{
			float def = Mathf.Max(0f, Victim.GetDefense() + Attacker.GetAddEnemyDefense(sk, Victim));
			ResBalanceData bal = Singleton<ResourceManager>.instance.balanceData;
			float k = bal != null && bal.fDamageCtrlVal > 0f ? bal.fDamageCtrlVal : Mathf.Max(1f, Attacker.GetAttackPower());
			return fDamage * k / (k + def);
		}

		public bool Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency)
		{
			if (Attacker == null || Victim == null || Victim.isDied || GetGhost(Victim)) return false;
			float fDamage = Attacker.GetAttackPower() * fFrequency;
			float fOrig = fDamage;
			bool bCrit = false, bEvasion = false, bPiercing = false;
			int iStep = 0;
			if (sk != null)
			{
				if (!sk.CalcSkillDamage(Attacker, Victim, ref fDamage, ref bCrit, ref bEvasion, out iStep, ref fOrig)) return false;
				if (sk.IsSkillAttack()) fDamage *= 1f + GetSkillDamageEnhanceRating(Attacker);
			}
			else
			{
				bEvasion = Random.value < Mathf.Clamp(GetEvasionRating(Victim) - Attacker.GetHitRating(), 0f, 0.9f);
			}
			if (!bCrit && Random.value * 100f < GetCriticalStrikeRating(Attacker) - Victim.GetResistCriticalStrikeRating()) bCrit = true;
			if (bCrit) fDamage *= 1f + Mathf.Max(0f, GetCriticalStrike(Attacker) - Victim.GetResistCriticalStrike()) / 100f;
			bPiercing = Random.value < Attacker.GetPiercing() - Victim.GetResistPiercing();
			if (!bPiercing) fDamage = Defend(Attacker, Victim, sk, fDamage);
			Attacker.PreAttack(Victim, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, ref sk, ref fOrig, ref iStep);
			if (bEvasion) fDamage = 0f;
			Victim.TakeDamage(Attacker, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, sk, ref fOrig, iStep, true);
			Attacker.PostAttack(Victim, fDamage, bCrit, bEvasion, bPiercing, sk, fOrig);
			return !bEvasion;
		}

		public float GetDoT(Unit Attacker, Unit Victim)
		{
			return Defend(Attacker, Victim, null, Attacker.GetAttackPower());
		}

		public void TakeDamage(Unit me, Unit Attacker, ref float fDamage, ref bool bCrit, ref bool bEvasion, ref bool bPiercing, Skill sk, ref float fOrigDamage, int iStep, bool isDirectly)
		{
			if (me.isDied) return;
			me.PreTakeDamage(Attacker, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, ref sk, ref fOrigDamage, ref iStep);
			bool bSkill = sk != null && sk.IsSkillAttack();
			if (bEvasion || GetGhost(me) || IsInvincible(me) || (bSkill && me.isImmunitySkillDamage)) fDamage = 0f;
			else TakeDamage_Buffer(me, Attacker, ref fDamage, bCrit, bEvasion, bPiercing, sk, ref fOrigDamage, isDirectly);
			fDamage = Mathf.Max(0f, fDamage);
			me.SetHP(me.GetHP() - fDamage);
			me.ShowDamageHUD(fDamage, bEvasion, bCrit, bSkill, false, iStep, sk != null ? sk.GetSkillProperty() : Unit.ECrowdControl.None);
			if (me.delegate_TakeDamage != null) me.delegate_TakeDamage(Attacker, me, fDamage, bCrit, bEvasion, bPiercing, sk, fOrigDamage);
			PostTakeDamage(me, Attacker, fDamage, bCrit, bEvasion, bPiercing, sk, fOrigDamage);
			// Fight back: a direct plain hit returns a share of its damage to the attacker.
			float fightBack = me.stat.FightBack * (1f + me.BuffStatRate.fAdd_FightBackRating + (Con(me) != null ? Con(me).fAdd_FightBackRating : 0f)) + me.BuffStatRate.fAdd_FightBackValue;
			if (isDirectly && sk == null && !bEvasion && fDamage > 0f && fightBack > 0f && Attacker != null && !Attacker.isDied && !me.isDied)
			{
				float back = fDamage * fightBack * (1f + me.BuffStatRate.fAdd_FightBackAmplificationRating), fo = back;
				bool c = false, e = false, p = false;
				Attacker.TakeDamage(me, ref back, ref c, ref e, ref p, null, ref fo, 0, false);
			}
			if (!me.isDied && me.GetHP() <= 0.0)
			{
				me.Died();
				me.PostDied_Buffer(Attacker);
				if (Attacker != null) Attacker.iKillCount++;
			}
		}

		public void TakeDamage_Buffer(Unit me, Unit Attacker, ref float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, ref float fOrigDamage, bool isDirectly)
		{
			int i = 0;
			while (i < me.Buffer.Count)
				if (me.Buffer[i].TakeDamage(Attacker, me, ref fDamage, bCrit, sk, bEvasion, bPiercing, ref fOrigDamage, isDirectly)) i++;
		}

		public void PostTakeDamage(Unit me, Unit Attacker, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
		{
			int i = 0;
			while (i < me.Buffer.Count)
				if (me.Buffer[i].PostTakeDamage(Attacker, me, fDamage, bCrit, bEvasion, bPiercing, sk, fOrigDamage)) i++;
		}

		public bool Heal(Unit Healer, Unit HealTarget, double dHealAmount, Skill sk, Unit BloodSuckTarget)
		{
			if (HealTarget == null || HealTarget.isDied) return false;
			HealTarget.Heal(Healer, ref dHealAmount, sk, BloodSuckTarget);
			return dHealAmount > 0.0;
		}

		public void HealMe(Unit Healer, Unit me, ref double dAmount, Skill sk, Unit BloodSuckTarget)
		{
			if (me.isDied) { dAmount = 0.0; return; }
			bool bCrit = false;
			if (sk != null && Healer != null)
			{
				dAmount *= 1.0 + GetSkillHealEnhanceRating(Healer);
				if (Random.value * 100f < GetCriticalStrikeRating(Healer)) { bCrit = true; dAmount *= 1.0 + GetCriticalStrike(Healer) / 100.0; }
			}
			me.PreHeal(Healer, ref dAmount, bCrit, sk, BloodSuckTarget);
			dAmount = System.Math.Max(0.0, dAmount);
			me.SetHP(me.GetHP() + dAmount);
			me.ShowHealHUD((float)dAmount, bCrit);
			me.PostHeal(Healer, ref dAmount, bCrit, sk, BloodSuckTarget);
		}
	}
}
