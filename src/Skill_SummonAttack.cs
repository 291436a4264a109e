/*
 * Keeps one hidden minion and, each time the skill fires, places it near a unit picked by a search
 * mode, restores its HP and, after a delay, deals area damage around it. SetParameters reads the
 * skill table values, precaches effects and creates the minion hidden. Active moves and shows the
 * minion only if it is hidden or dead, then registers it as a target. EnterUnit starts
 * DelayAppear, which holds the minion's AI in Wait, fires the area hit and then lets it seek
 * targets. Tick expires the minion after the summon time, and LeaveUnit hides it or shrinks it
 * away through DelayDisappear.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class Skill_SummonAttack : Skill 
{
	static readonly string name_DamageRate = "SummonAttack_DamageRate";
	static readonly string name_DamageRadius = "SummonAttack_DamageRadius";
	static readonly string name_ForSeconds = "SummonAttack_Seconds";
	protected float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	protected float fDamageRadius { get { return encryptedDamageRadius.value; } set { encryptedDamageRadius.value = value; } }
	protected float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	/// <summary>
	/// Chooses the search in GetSpawnPosition: 1 highest attack power, 2 lowest defence, 3 lowest
	/// max HP, 4 most crowded, 5 a near position from GetNearPostion; 0 and any other value use the
	/// owner, and only 0 adds the half-unit sidestep.
	/// </summary>
	int iAIType;
	int iSummonIndex;
	int iEffIndex_Spawn;
	int iEffIndex_Damage;
	float fDelayAttackRadiusTime;
	/// <summary>
	/// The 1.5 default is kept unless Param9 is given, and it only feeds the crowded search of type
	/// 4.
	/// </summary>
	float fMeleeWeight = 1.5f;

	Unit utSummon;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Param2 is a percentage: 150 becomes a 1.5 damage multiplier.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		// int.Parse throws on a missing or non-numeric Param4 or Param5, while the TryParse reads
		// below just leave their fields at 0 when parsing fails.
		iSummonIndex = int.Parse(Res_Skill.Param4);
		iAIType = int.Parse(Res_Skill.Param5);
		
		int tempInt;
		if(int.TryParse(Res_Skill.Param6, out tempInt))
			iEffIndex_Spawn = tempInt;
		if(int.TryParse(Res_Skill.Param7, out tempInt))
			iEffIndex_Damage = tempInt;
		float tempFloat;
		if(float.TryParse(Res_Skill.Param8, NumberStyles.Float, CultureInfo.InvariantCulture, out tempFloat))
			fDelayAttackRadiusTime = tempFloat;
		if(!string.IsNullOrEmpty(Res_Skill.Param9))
			fMeleeWeight = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param9, fSkillLevel);

		// An index of 0 skips both the precache here and the matching effect playback later.
		if(iEffIndex_Spawn > 0)
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Spawn, 1);
		if(iEffIndex_Damage > 0)
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 1);

		Singleton<EffectPool>.instance.ForcePrecache(3108, 1);

		// The one minion is created here at the origin and hidden; Active later moves and shows
		// it, and Action does nothing while it is null.
		utSummon = GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion, Vector3.zero, Quaternion.identity, Owner, this);
		utSummon.Spawn(false);
	}

	Vector3 GetSpawnPosition()
	{
		// 찾기 방식.
		Unit ut = null;
		bool bFindTargetFormation = true;
		if(iAIType == 1)
			ut = GC.FindTarget_HighestAttackPower(Owner, false, true);
		else if(iAIType == 2)
			ut = GC.FindTarget_LowestDef(Owner, false, true);
		else if(iAIType == 3)
			ut = GC.FindTarget_LowestMaxHP(Owner, false, true);
		else if(iAIType == 4)
			ut = GC.FindTarget_VeryCrowded(Owner, fMeleeWeight, false, true);
		else if(iAIType == 5)
			bFindTargetFormation = false;

		// Failed searches fall back to the owner, as do types 0 and 5 and any unlisted type.
		if(ut == null)
			ut = Owner;
		
		// 소환 시켜준다.
		// 방식은 대상 앞쪽으로 X축을
		Vector3 SpawnPos = Vector3.zero;

		// 기본적으로 탐색 대상의 전방에.
		// 특정한 진형에서 찾는 경우.
		if(bFindTargetFormation)
		{
			SpawnPos = ut.GetFeetPosition();
			
			// 회전 우선인 개체들은 좌우를 선택하여 캐릭터를 보지 못하는걸 방지.
			if(iAIType == 0)
				SpawnPos += ut.tr.right * 0.5f;
		}
		else
		{
			Vector3 tempPos;
			GC.GetNearPostion(Owner, false, out SpawnPos, out tempPos);
		}

		Vector3 pos = Vector3.zero;
		float dist = 10f;
		// The candidate is snapped to the nearest valid position within 10 units; if none is
		// found, it becomes the feet of ut plus half a unit to its right, whatever the type.
		if(Owner.GetNearestPositionTarget(SpawnPos, ref pos, dist, true, true))
			SpawnPos = pos;
		else
			SpawnPos = ut.GetFeetPosition() + ut.tr.right * 0.5f;
		
		// y 값을 올려준다. Field에 박히는 것을 방지.
		SpawnPos.y += 0.2f;
		return SpawnPos;
	}

	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1f);
	}
	
	public override void Action()
	{	
		if(utSummon == null)
		{
			return;
		}

		base.Action();
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;

		// A minion that is still shown and alive stays where it is; a hidden or dead one is moved,
		// shown, stopped and has its scale reset, which also undoes the shrink from
		// DelayDisappear.
		if(utSummon.isSpawn && !utSummon.isDied)
		{
		}
		else
		{
			utSummon.SetPosition(GetSpawnPosition());
			utSummon.Spawn(true);
			utSummon.MoveStop(false);
			utSummon.ResetScale();
		}
		
		// 힐!
		utSummon.SetHP(utSummon.GetMaxHP());

		// 소환 이펙트.
		// 때에 따라서 필요하면 넣을 수 있다.
		if(iEffIndex_Spawn > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Spawn, utSummon.thisGameObject, true, false, true);
			if(eff != null)
				eff.PlayEffect(utSummon.GetFeetPosition());
		}

		// Registering the minion as a target gives it the start time that Tick compares against
		// the summon time.
		AddTarget(utSummon, null, Skill.EPlayEffectPosition.Feet, false);
		
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if(!base.EnterUnit(ut))
			return false;
	
		IEnumerator co = DelayAppear(ut);
		StopCoroutine(co);
		StartCoroutine(co);

		return true;
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	
		// Unity cannot start a coroutine on an inactive GameObject, so the minion is hidden at
		// once instead of shrinking.
		if(gameObject.activeSelf == false)
		{
			ut.Spawn(false);
		}
		else
		{
			IEnumerator co = DelayDisappear(ut);
			StopCoroutine(co);
			StartCoroutine(co);
		}
	}

	IEnumerator DelayAppear(Unit ut)
	{
		utSummon.PlayAnimation("Spawn");
		// Sized so the whole sequence lasts the animation length plus 0.1 seconds: with a 1.2
		// second animation and a 0.5 second delay, the hit lands at 0.5 and the AI resumes 0.8
		// seconds later.
		float fWaitTime = utSummon.currentAnimState.length+0.1f - fDelayAttackRadiusTime;
		utSummon.ChangeAIState(AIController.State.Wait);

		// 공격 범위 대기시간 끝나면.
		yield return new WaitForSeconds(fDelayAttackRadiusTime);
		GC.AttackRadius(Owner, this, utSummon.GetFeetPosition(), fDamageRadius);

		yield return new WaitForSeconds(fWaitTime);
		utSummon.ChangeAIState(AIController.State.FindTarget);
	}

	IEnumerator DelayDisappear(Unit ut)
	{
		Skill.EPlayEffectPosition pep = Skill.EPlayEffectPosition.AttachBone;
		// CreateEffect writes the position to use into pep, replacing the AttachBone start value.
		Effect effDisappear = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.SummonDisappear, ut, out pep);
		if(effDisappear != null)
		{
				effDisappear.PlayEffect(ut, pep);
		}

		ut.TransformScale(Skill_Summon.fDiableScale);
		// After the shrink has blended, the minion grows back if FindTarget still finds it,
		// otherwise it is hidden.
		yield return new WaitForSeconds(Unit.BlendScaleLength);
		
		// 일단은 대상이 없다면 사라진다고 해둔다.
		if(FindTarget(ut) != null)
			ut.TransformScale(Skill_Summon.fInverseDiableScale);
		else
			ut.Spawn(false);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if(iEffIndex_Damage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
			if(eff != null)
				eff.PlayEffect(Victim.GetBip001Position());
		}
		
		return true;
	}

	protected override void Tick()
	{
		// Once the owner is dead every target is dropped and the expiry loop is skipped for this
		// tick.
		if(Owner.isDied && Targets.Count > 0)
		{
			RemoveAllTargets();
			return;
		}

		// The index only advances when nothing was removed, since a removal shifts the next entry
		// into slot i; removal is tried only for entries past their summon time.
		for(int i=0; i<Targets.Count; )
		{
			if(Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time && RemoveTarget(Targets[i].Target))
				continue;
			i++;
		}
	}
}
