/*
 * Summons timed bombs around the owner and detonates them later. Active starts the DoAction
 * coroutine, which places iCount bombs half a second apart at random points in a ring around the
 * owner, clamped into the current trigger's box collider. Each bomb is recorded as a BombObject
 * with its start time and optional effect. While bombs exist, Tick runs ProcessBomb and
 * DisplayTimeBomb: once GetBombWaitTime has passed, a bomb explodes when fForSeconds has elapsed,
 * or earlier when fMinWaitSeconds has elapsed and GC.AttackRadius reports a hit. DisableSkill or
 * an ending battle state turns off and clears every bomb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//*************************************************************************
// Declaration Class
//*************************************************************************
public class Skill_WideSummon : Skill
{
	private static readonly string name_DamageRate = "Skill_WideSummon_DamageRate";
	private static readonly string name_Count = "Skill_WideSummon_Count";
	private static readonly string name_SpawnRadius = "Skill_WideSummon_SpawnRadius";
	private static readonly string name_BombRadius = "Skill_WideSummon_BombRadius";
	private static readonly string name_CheckInAtkRadius = "Skill_WideSummon_CheckInAtkRadius";
	private static readonly string name_ForSeconds = "Skill_WideSummon_FS";

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	
	private CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0f);
	
	private int iCount
	{
		get { return (int)encryptedCount.value; }
		set { encryptedCount.value = value; }
	}
	
	private CryptoFloat encryptedSpawnRadius = new CryptoFloat(name_SpawnRadius, 0f);
	
	private float fSpawnRadius
	{
		get { return encryptedSpawnRadius.value; }
		set { encryptedSpawnRadius.value = value; }
	}
	
	private CryptoFloat encryptedBombRadius = new CryptoFloat(name_BombRadius, 0f);
	
	private float fBombRadius
	{
		get { return encryptedBombRadius.value; }
		set { encryptedBombRadius.value = value; }
	}
	
	private CryptoFloat encryptedCheckInAtkRadius = new CryptoFloat(name_CheckInAtkRadius, 0f);
	
	private float fCheckInAtkRadius
	{
		get { return encryptedCheckInAtkRadius.value; }
		set { encryptedCheckInAtkRadius.value = value; }
	}
	
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	
	/// <summary>
	/// These are default effect indices, replaced by Param8 and Param7 when they parse as integers;
	/// an index of zero or below means no bomb or damage effect is spawned.
	/// </summary>
	private int iEffIndex_Bomb = 4012;
	private int iEffIndex_Damage = 2073;
	
	/// <summary>
	/// The angle window in degrees for the next bomb; DoAction shifts it after each spawn so
	/// successive bombs spread around the owner, and it carries over between casts.
	/// </summary>
	private float fMinAngle;
	private float fMaxAngle;
	private float fDeltaAngle;
	
	/// <summary>
	/// The earliest age at which a bomb may explode by proximity; Param9 overrides this 1 second
	/// default when it is not empty.
	/// </summary>
	private float fMinWaitSeconds = 1f;
	
	private List<BombObject> BombObjectList = new List<BombObject>();
	/// <summary>
	/// The cap on live bombs, since IsUsable refuses a cast while BombObjectList holds this many.
	/// </summary>
	private int iMaxCount = 3;
	
	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 1;
		TickTime_AutoAI = 0.3f;
	}
	
	public override void	SetParameters(float fSkillLevel)				
	{
		base.SetParameters(fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;	//(공격력의 OOO)
		iCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);					//Count(소환할 폭탄의 수)
		fSpawnRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);			//generation_range
		fBombRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);				//bomb_range
		fCheckInAtkRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);		//skill_range
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);				//bomb_timing
		
		int i;
		if (int.TryParse(Res_Skill.Param7, out i))
		{
			iEffIndex_Damage = i;
		}
		if (iEffIndex_Damage > 0)
		{
			PrecacheEffect(iEffIndex_Damage, 3);
		}
		
		// Allows one cast's worth of bombs for every cooldown that fits in a bomb's lifetime, and
		// never fewer than one cast's worth. For example, fForSeconds 5, CoolTime 2 and iCount 3
		// give Ceil(2.5) = 3 casts, so the cap is 9.
		iMaxCount = Mathf.Max((int)(Mathf.Ceil(fForSeconds / Res_Skill.CoolTime) * iCount), iCount);
		
		if (int.TryParse(Res_Skill.Param8, out i))
		{
			iEffIndex_Bomb = i;
		}
		if (iEffIndex_Bomb > 0)
		{
			// Precaches as many bomb effects as can be alive at once.
			PrecacheEffect(iEffIndex_Bomb, iMaxCount);
		}
		
		if (string.IsNullOrEmpty(Res_Skill.Param9))
		{
			fMinWaitSeconds = 1f;
		}
		else
		{
			fMinWaitSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param9, fSkillLevel);
		}
		
		fMinAngle = 0f;
		// The first window spans half of one slice of the circle: with iMaxCount 9, fMaxAngle is
		// 360/18 = 20 degrees and fDeltaAngle is (20 - 0) * 2 = 40.
		fMaxAngle = 360f / (iMaxCount * 2);
		fDeltaAngle = ((fMaxAngle - fMinAngle) * 2f);
	}
	
	public override bool IsUsable()
	{
		if (base.IsUsable() == false)
			return false;
		
		if (BombObjectList.Count >= iMaxCount)
			return false;
		
		return true;
	}
	
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;
		return Utility.Math.IsInRandom(0.9f, 1f);
	}
	
	public override bool Active() 
	{
		if (base.Active() == false)
			return false;
		
		StartCoroutine(DoAction());
		return true;
	}
	
	private IEnumerator DoAction()
	{
		// Waits one frame before the first bomb is placed.
		yield return null;
		
		Vector3 vCenterPos = Vector3.zero;
		
		BoxCollider boxColider = null;
		
		if (GC.currentTrigger != null)
		{
			boxColider = GC.currentTrigger.GetComponent<BoxCollider>();
		}
		
		float fRadian = 0f;
		
		float fMinSpawnRadius = 0f;
		// Melee owners place bombs beyond their attack reach, while ranged owners place them just
		// outside their own radius; either way the ring is fSpawnRadius wide.
		if (Owner.isMeleeType == true)
		{
			fMinSpawnRadius = Owner.GetRadius() + Owner.GetAttackRange();
		}
		else
		{
			fMinSpawnRadius = Owner.GetRadius();
		}
		float fMaxSpawnRadius = fMinSpawnRadius + fSpawnRadius;
		
		float fCurRadius = 0f;
		for (int i = 0; i < iCount; i++)
		{
			// The distance is drawn between the inner and outer ring radii in thousandths and
			// scaled back.
			fCurRadius = Random.Range(fMinSpawnRadius * 1000, fMaxSpawnRadius * 1000);
			fCurRadius *= 0.001f;
			
			vCenterPos = Owner.GetFeetPosition();
			
			float fCurAngle = Random.Range(fMinAngle, fMaxAngle);
			
			// 0.0174532924 is pi/180, which converts degrees to radians; the offset is applied on
			// X and Z only, so the bomb keeps the height of the owner's feet.
			fRadian = (0.0174532924f * fCurAngle);
			vCenterPos.x += Mathf.Cos(fRadian) * fCurRadius;
			vCenterPos.z += Mathf.Sin(fRadian) * fCurRadius;
			
			if (boxColider != null)
			{
				// Pulls the point onto or inside the trigger collider's bounds, keeping bombs in
				// the current area.
				vCenterPos = boxColider.ClosestPointOnBounds(vCenterPos);
			}
			
			if (iEffIndex_Bomb > 0)
			{
				// When the pool returns no effect the bomb is not recorded, whereas with no effect
				// index a bomb is still recorded without an effect.
				Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Bomb, null, false, false, true);
				if (eff != null)
				{
					BombObjectList.Add(new BombObject(Time.time, vCenterPos, eff));
					
					eff.PlayEffect(vCenterPos);
				}
			}
			else
			{
				BombObjectList.Add(new BombObject(Time.time, vCenterPos, null));
			}
			
			yield return new WaitForSeconds(0.5f);
			
			// With the numbers above, the window goes from 0..20 to 40..40, then becomes 80..60,
			// which the swap turns into 60..80.
			fMinAngle = (fMinAngle + fDeltaAngle) % 360f;
			fMaxAngle = (fMaxAngle + fDeltaAngle * 0.5f) % 360f;
			
			if (fMinAngle > fMaxAngle)
			{
				float fTemp = fMinAngle;
				fMinAngle = fMaxAngle;
				fMaxAngle = fTemp;
			}
		}
	}
	
	public override	bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Multiplies the incoming damage by the rate GetSkillDamageRate_AddedProperty derives from
		// fDamageRate for this victim, which also fills iStep.
		fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep);
		return true;
	}
	
	public override void DisableSkill()
	{
		// Live bomb effects are turned off and the list is emptied only while the skill is not yet
		// disabled, and the base disable always runs afterwards.
		if (bIsDisable == false)
		{
			for (int i = 0; i < BombObjectList.Count; i++)
			{
				if (BombObjectList[i].effBomb != null)
				{
					BombObjectList[i].effBomb.TurnOffEffect();
				}
			}
			
			BombObjectList.Clear();
		}
		
		base.DisableSkill();
	}
	
	protected override void Tick()
	{
		if (BombObjectList.Count > 0)
		{
			bool IsTickerDisable = false;
			// Boss owners drop their bombs as soon as the battle leaves BattleBegin, while other
			// owners drop them only on BattleExit.
			if (owner.res_Creature.Type == ResCreature.eType.Boss)
			{
				IsTickerDisable = (owner.GC.battleState != GameController.BattleState.BattleBegin);
			}
			else
			{
				IsTickerDisable = (owner.GC.battleState == GameController.BattleState.BattleExit);
			}
			
			if (IsTickerDisable == true)
			{
				for (int i = 0; i < BombObjectList.Count; i++)
				{
					if (BombObjectList[i].effBomb != null)
					{
						BombObjectList[i].effBomb.TurnOffEffect();
					}
				}
				BombObjectList.Clear();
				return;
			}
			
			ProcessBomb();
			DisplayTimeBomb();
		}
	}
	
	/// <summary>
	/// A grace period during which a bomb cannot explode by either rule; subclasses may change it.
	/// </summary>
	virtual protected float GetBombWaitTime()
	{
		return 3.0f;
	}
	
	private void ProcessBomb()
	{
		// Removes exploded bombs by overwriting each exploded slot with the last unprocessed
		// entry, counting removals in iRemainCount, and cutting that many tail entries once at the
		// end. The same index is checked again after a swap because it now holds another bomb. For
		// example, if A explodes in [A,B,C] the list becomes [C,B,C], C is checked at slot 0, and
		// RemoveRange leaves [C,B].
		int iRemainCount = 0;
		int iActiveCount = BombObjectList.Count;
		int i = 0;
		while (i < iActiveCount)
		{
			iActiveCount = BombObjectList.Count - iRemainCount;
			
			if (BombObjectList[i].fStartTime + GetBombWaitTime() < Time.time)
			{
				if (BombObjectList[i].fStartTime + fForSeconds < Time.time)
				{
					// A bomb whose fuse has run out hits everything within fBombRadius of its
					// centre, whether or not anyone is near.
					GC.AttackRadius(Owner, this, BombObjectList[i].vCenterPos, fBombRadius);
					
					ExplodeBomb(i);
					
					iRemainCount++;
					
					BombObjectList[i] = BombObjectList[BombObjectList.Count - iRemainCount];
					
					iActiveCount--;
					continue;
				}
				else if (BombObjectList[i].fStartTime + fMinWaitSeconds < Time.time)
				{
					// AttackRadius receives both the check radius and the blast radius, and the
					// bomb explodes only when it returns true.
					if (GC.AttackRadius(Owner, this, BombObjectList[i].vCenterPos, fCheckInAtkRadius, fBombRadius))
					{
						ExplodeBomb(i);
						
						iRemainCount++;
						
						BombObjectList[i] = BombObjectList[BombObjectList.Count - iRemainCount];
						
						iActiveCount--;
						continue;
					}
				}
			}
			
			i++;
		}
		
		if (iRemainCount > 0)
		{
			BombObjectList.RemoveRange(BombObjectList.Count - iRemainCount, iRemainCount);
		}
	}
	
	private void DisplayTimeBomb()
	{
		for (int i = 0; i < BombObjectList.Count; i++)
		{
			if (BombObjectList[i].fTickTime + 1f < Time.time)
			{
				// Shows the remaining fuse above the bomb about once per second; for example,
				// fForSeconds 5 at age 2.3 shows 2.7.
				float fRemainingTimeCoolTime = fForSeconds - (Time.time - BombObjectList[i].fStartTime);
				if (fRemainingTimeCoolTime > 0f && BombObjectList[i].effBomb != null)
				{
					Singleton<UnitDamageHUDManager>.instance.Active( Owner, BombObjectList[i].effBomb.cachedTransform, fRemainingTimeCoolTime, 1f);
				}
				
				BombObjectList[i].fTickTime = Time.time;
			}
		}
	}
	
	private void ExplodeBomb(int index)
	{
		if (BombObjectList[index].effBomb != null)
		{
			BombObjectList[index].effBomb.TurnOffEffect();
		}
		
		if (iEffIndex_Damage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, null, false, false, true);
			if (eff != null)
			{
				eff.PlayEffect( BombObjectList[index].vCenterPos);
			}
		}
	}
	
	/// <summary>
	/// fTickTime starts at the spawn time, so the first countdown display appears about a second
	/// after the bomb is placed.
	/// </summary>
	private class BombObject
	{
		public Vector3 vCenterPos;
		public Effect effBomb;
		public float fStartTime;
		public float fTickTime;
		
		public BombObject(float InStartTime, Vector3 _vCenterPos, Effect _effBomb)
		{
			fStartTime = InStartTime;
			fTickTime = InStartTime;
			vCenterPos = _vCenterPos;
			effBomb = _effBomb;
		}
	}
}
