/*
 * Attacks the owner's current target and turns the damage into a heal for the ally returned by
 * GC.GetUnit_LowHPRate, with two chain visuals. Active stores both units and starts
 * StartChainEffect. That coroutine attacks, draws a chain from the enemy to the owner's hand, then
 * a chain from the owner to the ally, and finally heals by dHealAmount. CalcSkillDamage sets
 * dHealAmount, and the coroutine clears all per-cast state at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_Transfusion : Skill
{
	/// <summary>
	/// Holds one chain visual: the pooled effect, its stretchable texture parts, the unit it
	/// follows, and the bones it spans. ListChainEff holds two of these: index 0 runs from the
	/// enemy to the owner's right hand, and index 1 from the owner to the heal target.
	/// </summary>
	private class ChainEffect
	{
		public Effect effChain = null;
		public FX_DragableTexture[] dragableTextures = null;
		public Unit TargetUnit = null;
		public Transform ToBone = null;
		public Transform FromBone = null;
	}
	private List<ChainEffect> ListChainEff = new List<ChainEffect>();

	private enum eEffChainType
	{
		TargetEnemty = 0,
		TargetAlly = 1,
	}
	/// <summary>
	/// These defaults are replaced in SetParameters when Param3 or Param4 parse as integers. A
	/// value of 0 or less turns that effect off.
	/// </summary>
	private int iEffIndex_Chain = 3274;
	private int iEffIndex_Damage = 2078;

	private static readonly string name_DamageRate = "Skill_Transfusion_DamageRate";
	private static readonly string name_HealRate = "Skill_Transfusion_HealRate";
	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	private CryptoFloat encryptedHealRate = new CryptoFloat(name_HealRate, 0f);

	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private float fHealRate
	{
		get { return encryptedHealRate.value; }
		set { encryptedHealRate.value = value; }
	}

	Unit TargetEnemy = null;
	Unit TargetHeal = null;
	Transform trOwnerRHandBone;
	double dHealAmount = 0d;

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0f;
		TickTime_AutoAI = 0.3f;
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fHealRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

		// 이펙트.
		int iIndex = 0;
		if (int.TryParse(Res_Skill.Param3, out iIndex))
			iEffIndex_Chain = iIndex;
		if (iEffIndex_Chain > 0)
			PrecacheEffect(iEffIndex_Chain, 1);
		if (int.TryParse(Res_Skill.Param4, out iIndex))
			iEffIndex_Damage = iIndex;
		if (iEffIndex_Damage > 0)
			PrecacheEffect(iEffIndex_Damage, 1);

		// Owner and its model must already exist here. The bone found here is reused by every
		// cast.
		trOwnerRHandBone = Owner.model.transform.FindChild(Unit.StringKeys.BonePath_RHand);
	}

	public override bool IsUsableAI()
	{
		if (false == base.IsUsableAI())
			return false;

		Unit ally = GC.GetUnit_LowHPRate(Owner, true, Owner);
		if (null == ally)
			return false;
		
		// For the AI to cast, that ally must be at or below 80% HP; 700 of 1000 HP gives 0.7 and
		// passes. Active itself applies no HP threshold.
		float HPRate = (float)(ally.GetHP() / ally.GetMaxHP());
		if (0.8f >= HPRate)
			return true;

		return false;
	}

	public override void Action()
	{
		// 사용대상이 없을 때에는 일단 캔슬한다.
		if (Owner.unitTarget == null)
			return;

		base.Action();
	}

	public override Unit GetLookatTarget()
	{
		return Owner.unitTarget;
	}

	public override bool Active()
	{
		if (false == base.Active())
			return false;

		// 사용대상이 없을 때에는 일단 캔슬한다.
		if (Owner.unitTarget == null)
			return false;

		TargetHeal = GC.GetUnit_LowHPRate(Owner, true, Owner);
		if (null == TargetHeal)
			return false;
		TargetEnemy = Owner.unitTarget;

		StartCoroutine(StartChainEffect());

		return true;
	}

	private void SetupEffect()
	{
		ChainEffect c = new ChainEffect();
		c.TargetUnit = TargetEnemy;
		c.effChain = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Chain, Owner.gameObject, false);
		if (null != c.effChain)
		{
			c.effChain.PlayEffect(Vector3.zero);
			c.dragableTextures = c.effChain.GetComponentsInChildren<FX_DragableTexture>();
		}
		c.ToBone = trOwnerRHandBone;
		// If the pool returns no effect, dragableTextures stays null and UpdateChainEffect draws
		// nothing for that entry.
		c.FromBone = TargetEnemy.tr_Bip001;
		ListChainEff.Add(c);

		c = new ChainEffect();
		c.TargetUnit = TargetHeal;
		c.effChain = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Chain, Owner.gameObject, false);
		if (null != c.effChain)
		{
			c.effChain.PlayEffect(Vector3.zero);
			c.dragableTextures = c.effChain.GetComponentsInChildren<FX_DragableTexture>();
		}
		c.ToBone = TargetHeal.tr_Bip001;
		c.FromBone = Owner.tr_Bip001;
		ListChainEff.Add(c);
	}

	private IEnumerator StartChainEffect()
	{
		SetupEffect();

		float fTime = 0f;
		int index = 0;
		// The attack goes out before either chain animates. The heal at the end uses dHealAmount,
		// which only CalcSkillDamage sets.
		GC.Attack(Owner, TargetEnemy, this);

		while(true)
		{
			if (fTime > 1.5f)
				break;
			yield return new WaitForSeconds(0.01f);

			if (Owner.isDied)
				break;
			// fTime grows at eight times frame time, so each phase passes 1.5 after about 0.19 s.
			// Mathf.Lerp clamps its input, so the chain reaches full length once fTime reaches 1,
			// after about 0.125 s.
			fTime += Time.deltaTime * 8f;
			if (ListChainEff[index].TargetUnit == null || ListChainEff[index].TargetUnit.isDied)
			{
				TurnOffChainEffect(index);
				continue;
			}
			UpdateChainEffect(index, fTime);
		}
		TurnOffChainEffect(index);

		index = 1;
		fTime = 0f;
		// If the enemy died during the first phase, the heal chain starts from the owner's right
		// hand instead of its Bip001 bone.
		if (TargetEnemy.isDied)
			ListChainEff[index].FromBone = trOwnerRHandBone;

		while(true)
		{
			if (fTime > 1.5f)
			{
				// The heal happens only when the second phase runs out its time. An owner death
				// breaks the loop first and skips it, and so does a heal amount of zero.
				if (dHealAmount > 0d)
				{
					GC.Heal(Owner, TargetHeal, dHealAmount, this);
					Skill.EPlayEffectPosition pep;
					Effect effHeal = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, TargetHeal, out pep);
					if (null != effHeal)
						effHeal.PlayEffect(TargetHeal, pep);
				}
				break;
			}
			yield return new WaitForSeconds(0.01f);

			if (Owner.isDied)
				break;
			fTime += Time.deltaTime * 8f;
			UpdateChainEffect(0, 1f);

			if (ListChainEff[index].TargetUnit == null || ListChainEff[index].TargetUnit.isDied)
			{
				TurnOffChainEffect(index);
				continue;
			}
			UpdateChainEffect(index, fTime);
		}

		// Resets per-cast state so the next Active starts with an empty list.
		for (int i = 0; i < ListChainEff.Count; ++i)
			TurnOffChainEffect(i);
		ListChainEff.Clear();
		TargetEnemy = null;
		TargetHeal = null;
		dHealAmount = 0d;
	}

	private void UpdateChainEffect(int index, float fTime)
	{
		if (null != ListChainEff[index].dragableTextures)
		{
			Vector3 EndPos = ListChainEff[index].TargetUnit.GetBip001Position();
			Vector3 StartPos = Owner.GetBip001Position();
			if (null != ListChainEff[index].FromBone)
				StartPos = ListChainEff[index].FromBone.position;
			if (null != ListChainEff[index].ToBone)
				EndPos = ListChainEff[index].ToBone.position;
			Vector3 dir = EndPos - StartPos;
			Quaternion Dir = Quaternion.FromToRotation(Vector3.forward, dir);
			float Dist = dir.magnitude;
			// Chain length grows from the owner's radius to the full span. Radius 0.5, a span of
			// 4.5 and fTime 0.5 give 2.5.
			Dist = Mathf.Lerp(Owner.GetRadius(), Dist, fTime);
			for (int j = 0; j < ListChainEff[index].dragableTextures.Length; j++)
			{
				if (false == ListChainEff[index].dragableTextures[j].gameObject.activeSelf)
					ListChainEff[index].dragableTextures[j].gameObject.SetActive(true);
				ListChainEff[index].dragableTextures[j].cachedTransform.rotation = Dir;
				ListChainEff[index].dragableTextures[j].cachedTransform.position = StartPos;
				ListChainEff[index].dragableTextures[j].Dist = Dist;
			}
		}
	}

	private void TurnOffChainEffect(int index)
	{
		// Entries that are already turned off are skipped, so repeated calls on one index do
		// nothing more.
		if (null == ListChainEff[index].effChain)
			return;
		ListChainEff[index].effChain.TurnOffEffect();
		ListChainEff[index].effChain = null;
		if (null != ListChainEff[index].dragableTextures)
		{
			for (int j = 0; j < ListChainEff[index].dragableTextures.Length; j++)
			{
				ListChainEff[index].dragableTextures[j].Dist = 0f;
				ListChainEff[index].dragableTextures[j].cachedTransform.localScale = Vector3.one;
			}
			ListChainEff[index].dragableTextures = null;
		}
		ListChainEff[index].TargetUnit = null;
		ListChainEff[index].ToBone = null;
		ListChainEff[index].FromBone = null;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		if (iEffIndex_Damage > 0)
		{
			Effect effDamage = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, TargetEnemy.thisGameObject, true);
			if (null != effDamage)
				effDamage.PlayEffect(TargetEnemy.GetBip001Position());
		}

		if (null != TargetHeal)
			dHealAmount = fDamage * Owner.GetBloodSuck() * fHealRate;
		return true;
	}
}
