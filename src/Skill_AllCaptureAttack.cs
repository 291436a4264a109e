/*
 * Pulls up to iMaxCount enemies in front of the owner toward it along chain effects, then strikes
 * an area around the owner. Action picks the targets and sets the step to Capture. The first
 * Active call pulls each target with a dash, damages it and moves the step to AttackRadius. A
 * later Active call, gated by base.Active, plays the area effect and attacks within fAtkRadius,
 * ending at Finished. eActionStep is the shared state that CalcSkillDamage, GetSkillPropertyRate
 * and GetMomentum read to tell pull hits from area hits, and ChainEffList holds the chains until
 * SkillEnd or a dash-end callback destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_AllCaptureAttack : Skill
{
	//----------------------------------------------------------------------------------------//
	private const int		iMaxCount		= 5;
	private const float		fSightAngle		= 90.0f;
	
	private static readonly string	name_PullSec			= "AllCaptureAttack_PullSec";
	private static readonly string	name_PullDamageRate		= "AllCaptureAttack_PullDamageRate";
	private static readonly string	name_RadiusDamageRate	= "AllCaptureAttack_RadiusDamageRate";
	private static readonly string	name_AtkRadius =			"AllCaptureAttack_AtkRadius";
	//----------------------------------------------------------------------------------------//
	
	private CryptoFloat		encryptedPullSec = new CryptoFloat( name_PullSec, 0.0f );
	private CryptoFloat		encryptedPullDamageRate = new CryptoFloat( name_PullDamageRate, 0.0f );
	private CryptoFloat		encryptedRadiusDamageRate = new CryptoFloat( name_RadiusDamageRate, 0.0f );
	private CryptoFloat		encryptedAtkRadius = new CryptoFloat( name_AtkRadius, 0.0f );
	
	private float			fPullSec				{ get { return encryptedPullSec.value;			} set { encryptedPullSec.value = value;				} }
	private float			fPullDamageRate			{ get { return encryptedPullDamageRate.value;	} set { encryptedPullDamageRate.value = value;		} }
	private float			fRadiusDamageRate		{ get { return encryptedRadiusDamageRate.value;	} set { encryptedRadiusDamageRate.value = value;	} }
	private float			fAtkRadius				{ get { return encryptedAtkRadius.value;		} set { encryptedAtkRadius.value = value;			} }
	
	private enum EActionStep
	{
		Ready,
		Capture,
		AttackRadius,
		Finished
	};

	private EActionStep eActionStep;

	private int iEffIndex_Chain		= 3078;
	private int iEffIndex_Radius		= 0;

	private int iEffIndex_Damage		= 0;
	private int iEffIndex_RadiusDamage	= 0;
	
	private Transform trOwnerBone = null;

	private List<Unit> TargetEnemyList = new List<Unit>();
	private List<ChainEffect> ChainEffList = new List<ChainEffect>();

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fPullSec				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// The formula result is truncated to an int before scaling, so 150.7 becomes 150 and then
		// a 1.5 damage multiplier. The area rate and the radius below are truncated the same way.
		fPullDamageRate			= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fRadiusDamageRate		= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		fAtkRadius				= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		
		int iTemp = 0;
		if (int.TryParse(Res_Skill.Param5, out iTemp)) iEffIndex_Chain				= iTemp;
		// The chain, pull-damage and area-damage effects are precached iMaxCount times, one per
		// possible target, while the area effect further down is precached once.
		if (iEffIndex_Chain > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Chain, iMaxCount);
		if (int.TryParse(Res_Skill.Param6, out iTemp)) iEffIndex_Damage				= iTemp;
		if (iEffIndex_Damage > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, iMaxCount);
		if (int.TryParse(Res_Skill.Param7, out iTemp)) iEffIndex_RadiusDamage		= iTemp;
		if (iEffIndex_RadiusDamage > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_RadiusDamage, iMaxCount);
		if (int.TryParse(Res_Skill.Param8, out iTemp)) iEffIndex_Radius				= iTemp;
		if (iEffIndex_Radius > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Radius, 1);
		
		// The chain starts from the second range-skill bone when the controller exists and holds
		// at least two bones, and from the owner's Bip001 bone otherwise.
		if (Owner.acController && Owner.acController.RangeSkillData.Length >= 2)
			trOwnerBone	= Owner.acController.RangeSkillData[1];
		else
			trOwnerBone	= Owner.tr_Bip001;
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.0f;
		TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI()) return false;

		float fCircularSectorAngle = 45.0f;

		Vector3 vOwnerDir = Vector3.zero;

		for (int i=0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			// The AI check also requires IsNoneOrSameProperty, which Action does not, and answers
			// true as soon as one such unit lies within 45 degrees of the owner's facing.
			if (!owner.IsCanTarget(target, false, true, true, true, false))	continue;
			if (!IsNoneOrSameProperty(target))	continue;
			
			// Direction is taken on the horizontal plane only: the y difference is dropped, so
			// height does not change the angle.
			vOwnerDir = new Vector3(target.GetFeetPosition().x - Owner.GetFeetPosition().x, 0.0f,  target.GetFeetPosition().z - Owner.GetFeetPosition().z);
			vOwnerDir.Normalize();
			
			if (Mathf.Abs(Vector3.Angle(vOwnerDir, Owner.tr.forward)) <= fCircularSectorAngle)
			{
				return true;
			}
		}

		return false;
	}

	public override void Action()
	{
		// The step is reset first so that, when no target is found, it stays Ready and Active does
		// nothing for it.
		eActionStep = EActionStep.Ready;
		
		TargetEnemyList.Clear();

		float fCircularSectorAngle = 45.0f;
		
		Vector3 vOwnerDir = Vector3.zero;
		
		for (int i=0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (!owner.IsCanTarget(target, false, true, true, true, false))	continue;

			vOwnerDir = new Vector3(target.GetFeetPosition().x - Owner.GetFeetPosition().x, 0.0f, target.GetFeetPosition().z - Owner.GetFeetPosition().z);
			vOwnerDir.Normalize();
			
			if (Mathf.Abs(Vector3.Angle(vOwnerDir, Owner.tr.forward)) <= fCircularSectorAngle)
			{
				TargetEnemyList.Add(target);

				// Selection follows area order and stops at iMaxCount targets, so a sixth unit
				// inside the cone is ignored.
				if (iMaxCount <= TargetEnemyList.Count)	break;
			}
		}
		
		// With no target, the method returns before base.Action and before the step becomes
		// Capture.
		if (TargetEnemyList.Count == 0) return;
		
		eActionStep = EActionStep.Capture;
		
		base.Action();
	}

	public override bool Active()
	{
		if (eActionStep == EActionStep.Capture)
		{
			// The step is still Capture throughout this loop, so each pull attack made in
			// PullTarget is scored by CalcSkillDamage with fPullDamageRate and gets zero property
			// rate and momentum.
			for (int i=0; i < TargetEnemyList.Count; ++i)
			{
				ChainEffect effChain = new ChainEffect();
				effChain.OwnerUnit = Owner;
				effChain.FromBone = trOwnerBone;
				effChain.TargetUnit = TargetEnemyList[i];
				effChain.ToBone = TargetEnemyList[i].tr_Bip001;
				// Only chains whose pull started are kept and initialised; a failed pull destroys
				// its chain at once.
				if (PullTarget(effChain))
				{
					ChainEffList.Add(effChain);
					effChain.Init(iEffIndex_Chain);
				}
				else
				{
					effChain.Destroy();
					effChain = null;
				}
			}

			TargetEnemyList.Clear();
			eActionStep	= EActionStep.AttackRadius;
		}
		else if (eActionStep == EActionStep.AttackRadius)
		{
			// The area phase runs only when base.Active allows it; a false return leaves the step
			// at AttackRadius, so a later call can still run it.
			if (!base.Active()) return false;
			//공격 이펙트
			if (iEffIndex_Radius > 0) 
			{
				Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Radius, Owner.thisGameObject, false, true, true, 0.0f);
				if (eff != null)
				{
					// The area effect is placed two units ahead of the owner's feet, while the
					// damage itself is centred on the feet.
					Vector3 vPos = Owner.GetFeetPosition() + Owner.tr.forward * 2.0f;
					eff.PlayEffect(vPos);
				}
			}

			GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fAtkRadius);

			eActionStep = EActionStep.Finished;
		}

		return true;
	}

	private bool PullTarget(ChainEffect effChain)
	{
		//-----------------------------------------------------------------
		// Target이 '구르기 공격'을 사용하고 있는 상태였다면, 구르기 공격을 '멈춘다'
		if (effChain.TargetUnit.isDashing)		effChain.TargetUnit.DashEnd();
		// Any dash and skill the target is using are ended before the pull dash starts.
		effChain.TargetUnit.SkillEnd();
		
		//-----------------------------------------------------------------
		// 목표 지점을 정한다.
		//	강제 이동시키고자 하는 적 캐릭터에서 주인공 캐릭터까지 거리를 구한 후,
		//	주인공 캐릭터의 몸집 크기만큼을 뺀다.
		//-----------------------------------------------------------------
		Vector3 vDist = Owner.GetFeetPosition() - effChain.TargetUnit.GetFeetPosition();
		// fDist is the gap left between the two bodies. At 10 units apart with radii 1 and 1.5,
		// fDist is 7.5, and the goal lies 7.5 units toward the owner, where their edges meet.
		float fDist = vDist.magnitude - (Owner.GetRadius() + effChain.TargetUnit.GetRadius());
		Vector3 vTargetPos = effChain.TargetUnit.GetFeetPosition() + vDist.normalized * fDist;
		
		// 이동할 위치에 다른 적이 있는지 체크하여 위치 재조정
		Vector3 vFreePos = Vector3.zero;
		float fRadiusInc = 10.0f;	// radius increment
		// When GetNearestPositionTarget returns true, the goal moves to the free position it
		// found, so the target does not land on another unit.
		if (Owner.GetNearestPositionTarget(vTargetPos, ref vFreePos, fRadiusInc, true, true))
		{
			vTargetPos = vFreePos;
		}

		//-----------------------------------------------------------------
		// 목표 지점으로 가기 위해 '구르기 공격'을 시작시킨다.
		//-----------------------------------------------------------------
		float fPullSpeed = fDist / fPullSec;
		bool bPulled = effChain.TargetUnit.DashEncounter(Owner, vTargetPos, fPullSec, DashController.eCurveType.Knockback, fPullSpeed, new Unit.delegate_Dash(DashEnd_Callback), effChain.Update, null);
		if (!bPulled)
		{
			effChain.TargetUnit.ShowDamageHUD(0.0f, false, false, true, true, 0, GetSkillProperty());
			effChain.TargetUnit = null;
		}

		GC.Attack(Owner, effChain.TargetUnit, this, 1.0f);
		return bPulled;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		
		Owner.canMove	= false;
		Owner.canSearch = false;

		for (int i=0; i < ChainEffList.Count; ++i)
		{
			ChainEffList[i].Destroy();
		}
		ChainEffList.Clear();
	}
	/// <summary>
	/// Does the same teardown as SkillEnd, destroying every chain in the list, so the first target
	/// whose dash ends removes the chains of all pulled targets.
	/// </summary>
	private void DashEnd_Callback(Unit ut)
	{
		Owner.canMove	= false;
		Owner.canSearch = false;

		for (int i=0; i < ChainEffList.Count; ++i)
		{
			ChainEffList[i].Destroy();
		}
		ChainEffList.Clear();
	}
	
	public override float GetSkillPropertyRate()
	{
		// Property rate and momentum apply only to area hits; in Ready, Capture or Finished both
		// return 0.
		if (eActionStep == EActionStep.AttackRadius)		return base.GetSkillPropertyRate();
		return 0;
	}

	public override float GetMomentum(float fVictimWeight)
	{
		if (eActionStep == EActionStep.AttackRadius)		return base.GetMomentum(fVictimWeight);
		return 0;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		float fDamageRate = 0.0f;

		// Any step other than Capture uses the area rate. Only Capture and AttackRadius pick a hit
		// effect, and it plays at the victim's feet.
		if (eActionStep == EActionStep.Capture)		fDamageRate = fPullDamageRate; 
		else										fDamageRate = fRadiusDamageRate;

		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		Effect eff = null;
		if (eActionStep == EActionStep.Capture)
		{
			if (iEffIndex_Damage > 0) 
			{
				eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0.0f);
			}
		}
		else if (eActionStep == EActionStep.AttackRadius)
		{
			if (iEffIndex_RadiusDamage > 0) 
			{
				eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_RadiusDamage, Victim.thisGameObject, true, false, true, 0.0f);
			}
		}
		if (eff != null) eff.PlayEffect(Victim.GetFeetPosition());
	
		return true;
	}
}
