/*
 * Heals the owner by a share of its max HP when the owner's delegate_ChangeModel fires with the
 * owner as both Target and Operator and the cooldown allows it. StartSkill subscribes the handler
 * once, and the handler does the work while Action stays empty.
 */
using UnityEngine;

public class Skill_TransformationEffect : Skill
{
	private bool bRegisted = false;

	private static readonly string name_HPRate = "TransformationEffect_HPRate";
	private CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0f);

	private float fHPRate
	{
		get { return encryptedHPRate.value; }
		set { encryptedHPRate.value = value; }
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0f;
		TickTime_AutoAI = 0f;
	}

	public override void Action()
	{
	}

	public override bool IsUsable()
	{
		return IsUsableCoolTime();
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
		// bRegisted stops repeated StartSkill calls from adding the handler more than once.
		if (false == bRegisted)
		{
			Owner.delegate_ChangeModel += delegate_ChangeModel;
			bRegisted = true;
		}
	}

	private void delegate_ChangeModel(Unit Target, Unit Operator, Skill sk)
	{
		// 자기 체크
		if ((Target != Owner) || (Operator != Owner))
			return;

		// 스킬 사용조건 체크
		if (IsUsable())
		{
			// Max HP 2000 with Param1 at 25 heals 500. StartTime is then set to now as the time of
			// this use.
			double healamount = Owner.GetMaxHP() * fHPRate;
			GC.Heal(Owner, Owner, healamount, this);
			StartTime = Time.time;
		}
	}
}
