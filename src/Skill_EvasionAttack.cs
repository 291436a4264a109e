/*
 * Counterattack triggered by evasion: when PostTakeDamage is told a hit was evaded, the owner
 * dashes toward its current target and strikes it with this skill. The dash ends in
 * DashEnd_Callback, which freezes movement and searching and calls Action. Action drops a dead
 * target before deferring to the base action. Active attacks the stored target through the game
 * controller, and CalcSkillDamage scales that hit, plays the damage effect and clears the target.
 * TargetEnemy is the state these methods share, and while it is set GetAddRunSpeed_Rating reports
 * 100.
 */
using UnityEngine;

public class Skill_EvasionAttack : Skill
{
	private Unit TargetEnemy;		// 회피시 대상 적

	private static readonly string name_DamageRate = "Skill_EvasionAttack_DamageRate";

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

	private float fDamageRate		// 데미지 비율
	{
		get 
		{
			return encryptedDamageRate.value;
		}
		set
		{
			encryptedDamageRate.value = value;
		}
	}

	int iEffIndex_Dmg = 2013;	//피닉스 알까기 회피 스킬 속성에 따라 달라짐

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		int iEffIndex;
		// Param2 overrides the default effect index only when it parses as an integer.
		if( int.TryParse( Res_Skill.Param2, out iEffIndex ) == true )
			iEffIndex_Dmg = iEffIndex;

		if( iEffIndex_Dmg > 0 )
			Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Dmg );
	}

	public override void Init(ResSkill rs,
							ESkillType InType,
							string strAnim, 
							Unit InOwner, 
							GameController InGC,
							float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	public override bool IsUsable()
	{
		if (Owner.IsCanSkillControl() == false)
			return false;
		if (Owner.aiController.IsUsingSkillState())
			return false;
		if (IsUsableCoolTime() == false)
			return false;
		if (Owner.GetMoveSpeed() <= 0.0f)		// 스킬 상태이상 등에 의해 이동속도가 0이하가 되면 사용 하지 않는다.
			return false;
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	public override bool Active()				
	{
		if (base.Active() == false)
			return false;

		if (TargetEnemy == null)
			return false;

		GC.Attack(Owner, TargetEnemy, this);
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Param1 results are percentages, so 150 gives 1.5. GetSkillDamageRate_AddedProperty
		// adjusts that rate for the victim before it multiplies the damage.
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dmg, Victim.thisGameObject, true, false, true);
		if (eff != null)
			eff.PlayEffect(Victim.GetBip001Position());

		// Clearing the target after the hit ends the run speed bonus and lets a later evasion
		// choose a new target.
		TargetEnemy = null;

		return true;
	}

	public override float GetAddRunSpeed_Rating(Unit ut)
	{
		if (TargetEnemy != null)
			return 100.0f;
		return 0.0f;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();

		TargetEnemy = null;
		Owner.DashEnd();
	}

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (bEvasion == true && IsUsable() == true && Owner.unitTarget != null && Owner.IsCanTarget(Owner.unitTarget, false, true, false))
		{
			TargetEnemy = Owner.unitTarget;

			Vector3 dir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
			// The dash stops short of the target by half the attack range plus both radii. At
			// distance 10, attack range 4 and radii 0.5 each, fDist is 10 - (2 + 0.5 + 0.5) = 7,
			// leaving 3 to the target's centre.
			float fDist = dir.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius());
			Vector3 pos = Owner.GetFeetPosition() + dir.normalized * fDist;

			Vector3 NearestPoint = Vector3.zero;
			float searchRange = 5.0f;
			// If a nearest position is found within 5 units of that point, it replaces the raw
			// point.
			if (Owner.GetNearestPositionTarget(pos, ref NearestPoint, searchRange))
				pos = NearestPoint;

			Owner.Dash(pos, 0.0f, DashController.eCurveType.Basic, Owner.GetMoveSpeed(), DashEnd_Callback);
		}

		return true;
	}

	public override void Action()
	{
		if (TargetEnemy == null)
			return;

		if (TargetEnemy.isDied)
		{
			TargetEnemy = null;
			return;
		}

		base.Action();
	}

	private void DashEnd_Callback(Unit ut)
	{
		// Movement and searching are turned off when the dash arrives, before the attack starts.
		ut.canMove = false;
		ut.canSearch = false;
		Action();
	}
}
