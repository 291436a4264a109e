/*
 * Keeps one summoned minion and brings it in as a reaction to being hit. SetParameters spawns the
 * minion once and deactivates it. When the owner takes a basic hit from an attacker whose melee
 * type matches Param4, PostTakeDamage calls Action. Active then moves the minion to a spot chosen
 * by iAIType, restores its scale and HP, activates it and adds it as a target. Tick drops it once
 * its summon time has passed, and LeaveUnit then shrinks and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class Skill_NormalDmgSummon : Skill
{
	private static readonly string name_ForSeconds		= "Skill_Summon_Seconds";
	
	private CryptoFloat		encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

	private float	fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	int				iSummonIndex;
	Unit			utSummon;
	int				iAIType;
	int				iEffectSpawn;
	int				iEffectDisappear;
	int				iEffectSummon;

	bool			bMeleeAttackType;

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Param2 and Param3 use int.Parse, so they must be plain integers; Param4 sets
		// bMeleeAttackType true for any nonzero value and leaves it false if it does not parse.
		iSummonIndex			= int.Parse(Res_Skill.Param2);
		iAIType					= int.Parse(Res_Skill.Param3);

		int t=0;
		if (int.TryParse(Res_Skill.Param4, out t))
		{
			if (t==0) bMeleeAttackType = false;
			else bMeleeAttackType = true;
		}
		if (int.TryParse(Res_Skill.Param5, out t))
		{
			iEffectSpawn = t;
		}
		if (int.TryParse(Res_Skill.Param6, out t))
		{
			iEffectDisappear = t;
		}
		if (int.TryParse(Res_Skill.Param7, out t))
		{
			iEffectSummon = t;
		}

		if (iEffectSpawn > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectSpawn, 1);
		}
		if (iEffectDisappear > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDisappear, 1);
		}
		if (iEffectSummon > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectSummon, 1);
		}

		// 소환.
		utSummon = GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion, Vector3.zero, Quaternion.identity, Owner, this);
		// 비활성화.
		utSummon.Spawn(false);
	}
	Vector3 GetSpawnPosition()
	{
		Unit target = null;
		if (iAIType == 1)
		{
			target = GC.FindTarget_HighestAttackPower(Owner, false, true); // 적중에서 공격력이 가장 높은 적에게
		}
		else if (iAIType == 2)
		{
			target = GC.FindTarget_LowestDef(Owner, false, true); // 적중에서 방어력이 가장 낮은 적에게
		}
		else if (iAIType == 3)
		{
			target = GC.FindTarget_LowestMaxHP(Owner, false, true); // 적중에서 최대 HP가 가장 낮은 적에게
		}

		// AI 타입에 맞는 유닛이 없으면 기본적을 먼저 스킬 사용자로 타겟으로 설정.
		if (target == null)
		{
			target = Owner;
		}

		Vector3 vPos = target.GetFeetPosition();
		if (iAIType == 0)
		{
			// 기본의 경우 임의의 위치에서 소환.
			vPos += target.tr.right * 0.5f;
		}
		Vector3 vNearestPos = Vector3.zero;
		float fSearchRadius = 10f; // 근처 경로 찾기 범위.
		// The point is replaced by the nearest position GetNearestPositionTarget finds within
		// fSearchRadius. If none is found, it falls back to half a unit right of the target's feet
		// for every AI type, and is then lifted 0.2 on y.
		if (Owner.GetNearestPositionTarget(vPos, ref vNearestPos, fSearchRadius, true, true))
		{
			vPos = vNearestPos;
		}
		else
		{
			vPos = target.GetFeetPosition() + (target.tr.right * 0.5F);
		}
		vPos.y += 0.2f;

		return vPos;
	}

	public override bool IsUsable()
	{
		// 스킬 딜레이나 다른 상태일때 리턴
		if (!Owner.IsCanSkillControl())
			return false;
		
		if (Owner.aiController.IsUsingSkillState())
			return false;
		
		if (!IsUsableCoolTime())
			return false;
		
		if (Owner.GetMoveSpeed()<=0f)
			return false;
		
		if (Owner.isDashing)
			return false;

		return true;
	}
	public override bool IsUsableAI()
	{
		return true;
	}

	// 스킬 시전.
	public override void Action()
	{
		// Without a spawned minion the cast is skipped entirely.
		if (utSummon==null)
		{
			return;
		}

		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
			return false;
		
		utSummon.SetPosition(GetSpawnPosition());
		// ResetScale undoes the 0.01 shrink left by DelayDisappear from the previous summon, and
		// HP is set back to full before the minion acts.
		utSummon.ResetScale();
		utSummon.Spawn(true);
		utSummon.SetHP(utSummon.GetMaxHP());

		// 소환 이펙트 재생
		if (iEffectSpawn>0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectSpawn, utSummon.thisGameObject, true, false, true, 0f, 0f);
			if (eff!=null)
			{
				eff.PlayEffect(utSummon.GetFeetPosition());
			}
		}

		// 소환 이펙트 재생
		if (iEffectSummon>0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectSummon, Owner.thisGameObject, true, false, true, 0f, 0f);
			if (eff!=null)
			{
				eff.PlayEffect(Owner.GetFeetPosition());
			}
		}

		AddTarget(utSummon, null, EPlayEffectPosition.Feet);
		
		return true;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);

		if (Owner!=ut)
		{
			// Coroutines cannot run on an inactive GameObject, so in that case the minion is
			// deactivated at once without the disappear effect.
			if (!gameObject.activeSelf)
			{
				ut.Spawn(false);
			}
			else
			{
				IEnumerator task = DelayDisappear(ut);
				StopCoroutine(task);
				StartCoroutine(task);
			}
		}
	}

	IEnumerator DelayDisappear(Unit ut)
	{
		if (iEffectDisappear>0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDisappear, ut.thisGameObject, true, false, true, 0f, 0f);
			if (eff!=null)
			{
				eff.PlayEffect(ut.GetFeetPosition());
			}
		}
		
		// The minion stays shrunk for Unit.BlendScaleLength seconds before it is deactivated.
		ut.TransformScale(0.01f);
		
		yield return new WaitForSeconds(Unit.BlendScaleLength);
		
		ut.Spawn(false);
	}
	
	// 피해를 입었을때 처리
	public override bool PostTakeDamage(Unit Attacker, Unit Victim, 
	                                    float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (Owner != Victim)
			return true;
		
		// Only the attacker type chosen by Param4 triggers the summon: melee attackers when it is
		// nonzero, others when it is zero.
		if (Attacker.isMeleeType==bMeleeAttackType)
		{
			if (sk==null || !sk.IsSkillAttack())
			{
				if (IsUsable())
				{
					Action();
				}
			}
		}
		return true;
	}

	protected override void Tick()
	{
		for (int i=0; i<Targets.Count; )
		{
			// The owner never expires; other targets expire once StartTime plus
			// GetSummonTime(fForSeconds) has passed. i is not advanced after a successful
			// RemoveTarget, so the entry taking slot i is not skipped, and it is advanced
			// otherwise.
			if (Owner!=Targets[i].Target && Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time)
			{
				if (RemoveTarget(Targets[i].Target))
					continue;
			}
			i++;
		}
	}
}
