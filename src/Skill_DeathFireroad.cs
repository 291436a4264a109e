/*
 * Fires a line of fire from the owner toward a chosen enemy. Action picks the target and
 * direction, measures how far the line may reach inside the current trigger's box collider, and
 * shows a preview. Active hits enemies near the start, then TickExplodeffect walks explosions
 * along the line. While the skill lasts, Tick rebuilds the enemy list every fTickSeconds and deals
 * max-HP-based damage within the reach of the explosions so far. TargetDir, vSkillStartPos,
 * fMaxDistance and fCurDistance are shared across these steps, so Action must run before Active
 * and the coroutine.
 */
using UnityEngine;

public class Skill_DeathFireroad : Skill
{
	private static readonly string name_AtkRadius		= "Firebreath_InAtkRadius";		// 스킬Atk_X의 반경
	private static readonly string name_ForSeconds		= "Firebreath_FS";				// 스킬Atk_X의 유지 시간
	private static readonly string name_DamageRate		= "Firebreath_DamageRate";		// 스킬Atk_X의 공격력
	private static readonly string name_DecHPRate		= "Firebreath_DecHPRate";		// 스킬Atk_X의 현재 HP 감소 레이트(0 ~ 100%)
	private static readonly string name_TickSeconds		= "Firebreath_DamageRate";
	private static readonly string name_MaxDamageVal	= "Firebreath_MaxDamageVal";		// 최대 현재 체력 참조 데미지 수치

	private CryptoFloat encryptedAtkRadius				= new CryptoFloat(name_AtkRadius, 0.0f);
	protected float fAtkRadius
	{
		get { return encryptedAtkRadius.value; }
		set { encryptedAtkRadius.value = value; }
	}
	private CryptoFloat encryptedForSeconds				= new CryptoFloat(name_ForSeconds, 0.0f);
	protected float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	private CryptoFloat encryptedDamageRate				= new CryptoFloat(name_DamageRate, 0.0f);
	protected float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private CryptoFloat encryptedDecHPRate				= new CryptoFloat(name_DecHPRate, 0.0f);
	protected float fDecHPRate
	{
		get { return encryptedDecHPRate.value; }
		set { encryptedDecHPRate.value = value; }
	}
	private CryptoFloat encryptedTickSeconds			= new CryptoFloat(name_TickSeconds, 0.0f);
	protected float fTickSeconds
	{
		get { return encryptedTickSeconds.value; }
		set { encryptedTickSeconds.value = value; }
	}
	private CryptoFloat encryptedMaxDamageVal			= new CryptoFloat(name_MaxDamageVal, 0.0f);
	protected float fMaxDamageVal
	{
		get { return encryptedMaxDamageVal.value; }
		set { encryptedMaxDamageVal.value = value; }
	}

	protected int iEffIndex_Damage;
	protected int iEffIndex_Explode;
	protected System.Collections.Generic.List<Unit> TargetEnemyList = new System.Collections.Generic.List<Unit>();	
	protected System.Collections.Generic.List<Effect> effExplodeList = new System.Collections.Generic.List<Effect>();

	protected Vector3 TargetDir;
	protected Vector3 vSkillStartPos;

	protected float fCurDistance;
	protected float fMaxDistance;

	protected Effect effPrepareSkill;

	private float fStartTime;
	private float fTickTime;


	/// <summary>
	/// Reads the level-scaled values from the skill resource. Param3 and Param4 are percents turned
	/// into fractions, so 150 becomes 1.5. Param7 and Param8 are effect indices that are precached
	/// only when positive; if parsing fails, the earlier index is kept.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fAtkRadius		= (float)	Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fForSeconds		= (float)	Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);	
		fDamageRate		= (float)	Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		fDecHPRate		= (int)		Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fTickSeconds	= (float)	Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
		fMaxDamageVal	= (float)	Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);

		int iTemp = 0;
		if (int.TryParse(Res_Skill.Param7, out iTemp))
		{
			iEffIndex_Damage = iTemp;
		}
		if (iEffIndex_Damage > 0)
		{
			PrecacheEffect(iEffIndex_Damage, 2);
		}	

		if (int.TryParse(Res_Skill.Param8, out iTemp))
		{
			iEffIndex_Explode = iTemp;
		}
		if (iEffIndex_Explode > 0)
		{
			PrecacheEffect(iEffIndex_Explode, 5);
		}	

		EffectPool.instance.ForcePrecache(24, 1);
	}

	/// <summary>
	/// Usable only when at least one unit in the current area passes the owner's targeting check.
	/// </summary>
	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit TargetEnemy = GC.GetCurrentAreaUnit(i);

			if (Owner.IsCanTarget(TargetEnemy, false, true, false, true, false))
			{
				return true;
			}
		}

		return false;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}


		// Beyond the base check, the AI gets a further random check against 0.9 on each query.
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}

	/// <summary>
	/// Chooses the target and direction for the line and sizes the preview effect. If no unit can
	/// be targeted, it returns before base.Action, so nothing else happens.
	/// </summary>
	public override void Action()
	{
		System.Collections.Generic.List<Unit> unitsIn = new System.Collections.Generic.List<Unit>();
		System.Collections.Generic.List<Unit> unitsOut = new System.Collections.Generic.List<Unit>();

		Unit TargetEnemy = null;

		TargetDir = Vector3.zero;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit Unit = GC.GetCurrentAreaUnit(i);

			if (Owner.IsCanTarget(Unit, false, true, false, true, false))
			{
				unitsIn.Add(Unit);

				TargetDir = Unit.GetFeetPosition() - Owner.GetFeetPosition();
				TargetDir.Normalize();

				// A dot product of zero or less means the unit is at or behind the owner's side.
				// These units are preferred as targets.
				float fDot = Vector3.Dot(Owner.tr.forward, TargetDir);
				if (fDot <= 0.0f)
				{
					unitsOut.Add(Unit);
				}
			}
		}
		if (unitsOut.Count > 0)
		{
			// Picks a random unit among those behind or beside the owner, and falls back to any
			// targetable unit.
			TargetEnemy = unitsOut[Random.Range(0, unitsOut.Count)];
		}
		else if (unitsIn.Count > 0)
		{
			TargetEnemy = unitsIn[Random.Range(0, unitsIn.Count)];
		}
		unitsOut.Clear();
		unitsIn.Clear();

		if (TargetEnemy == null)	return;

		vSkillStartPos = Owner.GetFeetPosition();

		TargetDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		TargetDir = TargetDir.normalized;
		// The vertical part is dropped after normalizing, so later steps along TargetDir stay on
		// the ground plane.
		TargetDir.y = 0.0f;

		// Projects a point 30 units along the direction and clamps its x and z to the trigger's
		// bounds. For example, from (0,0,0) toward +x with the bounds ending at x = 20, the point
		// becomes (20,0,0) and fMaxDistance is 20.
		Vector3 vEffectMaxPos = new Vector3(vSkillStartPos.x + TargetDir.x * 30.0f, vSkillStartPos.y, vSkillStartPos.z + TargetDir.z * 30.0f);
		BoxCollider bc = GC.currentTrigger.GetComponent<BoxCollider>();
		if (bc != null)
		{
			if (vEffectMaxPos.x < bc.bounds.min.x)	vEffectMaxPos.x	= bc.bounds.min.x;
			if (vEffectMaxPos.x > bc.bounds.max.x)	vEffectMaxPos.x	= bc.bounds.max.x;
			if (vEffectMaxPos.z < bc.bounds.min.z)	vEffectMaxPos.z	= bc.bounds.min.z;
			if (vEffectMaxPos.z > bc.bounds.max.z)	vEffectMaxPos.z	= bc.bounds.max.z;
		}

		fMaxDistance = Vector3.Distance(vEffectMaxPos, vSkillStartPos);

		Owner.SetLookat(TargetEnemy.GetFeetPosition());
		Owner.unitTarget = null;

		if (effPrepareSkill != null)
		{
			effPrepareSkill.TurnOffEffect();
		}
		Skill.EPlayEffectPosition ePlayEffectPosition;
		// The preview is scaled to fAtkRadius wide and fMaxDistance long, and raised 0.3 above the
		// feet.
		effPrepareSkill = EffectPool.instance.CreateEffect(EffectNumber.eFX.SkillLine, Owner, out ePlayEffectPosition);
		if (effPrepareSkill != null)
		{
			effPrepareSkill.cachedTransform.rotation = Owner.tr.rotation;
			Vector3 pos = vSkillStartPos;
			pos.y += 0.3f;
			effPrepareSkill.PlayEffectScale(pos, new Vector3(fAtkRadius ,1.0f, fMaxDistance));
		}

		base.Action();
	}

	/// <summary>
	/// Removes the preview, does the opening hit and starts the explosion walk. The timestamps set
	/// at the end turn on the timed logic in Tick.
	/// </summary>
	public override bool Active()
	{
		if (!base.Active())		return false;

		if (effPrepareSkill != null)
		{
			effPrepareSkill.TurnOffEffect();
			effPrepareSkill = null;
		}

		UpdateEnemyList();

		// 시작 지점: fAtkRadius * 2.0f / 나머지 다 fAtkRadius
		fCurDistance = fAtkRadius * 2.0f;
		// The opening hit reaches twice the radius from the start point and goes through
		// GC.Attack. Units hit here are removed from TargetEnemyList.
		SimpleAttackRadius(Owner, this, vSkillStartPos, fCurDistance, fAtkRadius, true);
		// Reset so that the reach used by Tick grows from zero as the explosions advance.
		fCurDistance = 0.0f;
		
		StartCoroutine(TickExplodeffect());

		fStartTime = Time.time;
		fTickTime  = Time.time;
		return true;
	}

	/// <summary>
	/// Rebuilds TargetEnemyList from scratch with targetable units whose direction from
	/// vSkillStartPos has a positive dot product with TargetDir, meaning units ahead of the start
	/// point.
	/// </summary>
	private void UpdateEnemyList()
	{
		TargetEnemyList.Clear();

		Vector3 vDir = 	Vector3.zero;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit Unit = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(Unit, false, true, false, true, false))
			{
				vDir = Unit.GetFeetPosition() - vSkillStartPos;
				vDir.Normalize();

				float fDot = Vector3.Dot(TargetDir, vDir);
				if (fDot > 0.0f)
				{
					TargetEnemyList.Add(Unit);
				}
			}
		}
	}

	/// <summary>
	/// Hits every listed enemy within fMaxDist of vPoint that overlaps a circle of fRadius. The
	/// circle is centered on the line at the enemy's own distance. With bSkillAttack it uses
	/// GC.Attack; otherwise it applies percent-of-max-HP damage directly. Hit units leave the list,
	/// so none is hit twice in one call.
	/// </summary>
	private void SimpleAttackRadius(Unit Attacker, Skill sk, Vector3 vPoint, float fMaxDist, float fRadius, bool bSkillAttack)
	{
		int iCurTargetCount					= TargetEnemyList.Count;
		int iTempExplodeCount				= 0;
		Vector3 vRadPoint						= Vector3.zero;
		for (int j = 0; j < iCurTargetCount; )
		{
			float fDist = Vector3.Distance(vPoint, TargetEnemyList[j].GetFeetPosition());
			if (fDist > fMaxDist)
			{
				++j;
				continue;
			}

			// An enemy 4 units from vPoint is tested against a circle centered 4 units along
			// TargetDir. This turns the test into a strip of half-width fRadius around the line.
			vRadPoint = vPoint + TargetDir * fDist;

			if (TargetEnemyList[j].IsInRadius(vRadPoint, fRadius))
			{
				if (bSkillAttack)
				{
					GC.Attack(Owner, TargetEnemyList[j], this);
					++iTempExplodeCount;
					// Overwrites the hit entry with the last unchecked entry and does not advance
					// j, so that moved entry is checked next. The tail of used-up entries is
					// removed in one step after the loop.
					TargetEnemyList[j] = TargetEnemyList[TargetEnemyList.Count - iTempExplodeCount];
					--iCurTargetCount;
				}
				else
				{
					//	예외처리
					float fDamage		= (float)TargetEnemyList[j].GetMaxHP() * fDecHPRate;
					// For example, a max HP of 10000 at a rate of 0.05 gives 500, which is capped
					// to 300 if fMaxDamageVal is 300.
					fDamage				= Mathf.Min(fDamage, fMaxDamageVal);
					float fOrigDamage	= fDamage;
					bool IsCritical             = false;
					bool bEvasion				= false;
					bool bPiercing              = false;
					TargetEnemyList[j].TakeDamage(Attacker, ref fDamage, ref IsCritical, ref bEvasion, ref bPiercing, this, ref fOrigDamage);
					
					++iTempExplodeCount;
					TargetEnemyList[j] = TargetEnemyList[TargetEnemyList.Count - iTempExplodeCount];
					--iCurTargetCount;
				}
			}
			else
			{
				++j;	
			}
		}
		if (iTempExplodeCount > 0)	TargetEnemyList.RemoveRange(TargetEnemyList.Count - iTempExplodeCount, iTempExplodeCount);		
	}

	/// <summary>
	/// Scales the incoming damage by fDamageRate through the shared property-aware rate, plays the
	/// damage effect at the victim's Bip001 position, and always accepts the hit.
	/// </summary>
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		Effect eff = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
		if (eff != null)
		{
			eff.PlayEffect(Victim.GetBip001Position());
		}
		return true;
	}

	/// <summary>
	/// Waits one frame, turns off explosions left from an earlier cast, then every 0.1 seconds
	/// places an explosion and steps forward until the line's length is passed.
	/// </summary>
	protected System.Collections.IEnumerator TickExplodeffect()
	{
		yield return null;

		Vector3 vCurFirePos = vSkillStartPos;
		int i = 0;

		for (i = 0; i < effExplodeList.Count; ++i)
		{
			effExplodeList[i].TurnOffEffect();
		}
		effExplodeList.Clear();

		fCurDistance = 0.0f;

		float fDiameter = fAtkRadius * 2.0f;
		while (true)
		{
			yield return new WaitForSeconds(0.1f);

			Effect effExplode = EffectPool.instance.GetEffect(iEffIndex_Explode, Owner.thisGameObject, false, false, false);
			if (effExplode != null)
			{
				effExplode.PlayEffectScale(vCurFirePos, new Vector3(fAtkRadius, fAtkRadius, fAtkRadius)); 
				effExplodeList.Add(effExplode);
			}

			// The explosion position moves 1.5 radii per step, while fCurDistance grows by only
			// 0.75 radii. Tick doubles fCurDistance, so its reach matches the latest explosion.
			// With a radius of 2, after four steps the fire is 12 ahead, fCurDistance is 6, and
			// the reach is 12.
			vCurFirePos += TargetDir * (fDiameter * 0.75f);					

			fCurDistance += fAtkRadius * 0.75f;
			if (fMaxDistance < fCurDistance)
			{
				break;
			}
		}		
	}

	/// <summary>
	/// Makes sure the preview line does not outlive the skill if it ends before Active.
	/// </summary>
	public override void SkillEnd()
	{
		base.SkillEnd();

		if (effPrepareSkill != null)
		{
			effPrepareSkill.TurnOffEffect();
			effPrepareSkill = null;
		}
	}

	protected override void Tick()
	{
		// A positive fStartTime marks the fire as live. It is set to -1 when the duration runs
		// out, which stops further ticks.
		if (fStartTime > 0.0f)
		{
			if (fStartTime + fForSeconds < Time.time)
			{
				for (int i = 0; i < effExplodeList.Count; ++i)
				{
					effExplodeList[i].TurnOffEffect();
				}
				effExplodeList.Clear();

				fStartTime		= -1.0f;

				RemoveAllTargets();
			}


			// fTickTime advances by a fixed step instead of jumping to the current time, so a late
			// frame catches up one tick per call.
			if (fTickTime + fTickSeconds < Time.time)
			{
				//	Tick 마다 Update
				UpdateEnemyList();

				// Damage reaches only as far along the line as the explosions have travelled; see
				// the doubling noted in TickExplodeffect.
				SimpleAttackRadius(Owner, this, vSkillStartPos, fCurDistance * 2.0f, fAtkRadius, false);

				fTickTime += fTickSeconds;
			}
		}
	}
}
