/*
 * Taunts an enemy that lands a normal melee hit on an ally. StartSkill subscribes
 * BattleResultCallback to GC.BattleResultCallbacks, and DisableSkill removes it. The callback
 * casts only when the hit ally is the unit GC.FindTarget_LowestDef picks for the owner, and the
 * attacker becomes TargetEnemy. Active then hits that enemy with a projectile or a direct attack.
 * CalcSkillDamage scales the damage and tracks the victim with a taunt effect, and Tick keeps
 * taunting tracked units until each one's time runs out.
 */
using UnityEngine;


public class Skill_GrabYou : Skill
{
    Unit TargetEnemy;

    /// <summary>
    /// This is one shared next-taunt time for all entries, not a separate time for each target.
    /// </summary>
    float fNextTickTaunt = 0.0f;

    protected CryptoFloat encryptedDamageRate = new CryptoFloat("GrabYou_DamageRate", 0.0f);
    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    protected CryptoFloat encryptedForSeconds = new CryptoFloat("GrabYou_FS", 0.0f);
    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage and becomes a damage multiplier. Param2 is the taunt duration in
        // seconds.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        // 아군 도발 이펙트
        Singleton<EffectPool>.instance.ForcePrecache(1022, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim,
        Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.5f;

        TickTime_AutoAI = 0.0f;
    }

    protected override void StartSkill()
    {
        // This subscription stays active until DisableSkill removes it.
        GC.BattleResultCallbacks += new BattleResultDelegate(BattleResultCallback);
    }

	
	public override void DisableSkill()
	{
        // The check stops a second DisableSkill call from removing the handler again. Delegates
        // built from the same method on the same object are equal, so the removal matches the one
        // added in StartSkill.
        if (!bIsDisable)
        {
            GC.BattleResultCallbacks -= new BattleResultDelegate(BattleResultCallback);
        }
        base.DisableSkill();
	}

    public override bool IsUsable()
    {
        // The skill is usable only when the owner accepts skill control, its AI is not already in
        // a skill state, and the cooldown is ready.
        if (!Owner.IsCanSkillControl()) { return false; }

        if (Owner.aiController.IsUsingSkillState()) { return false; }

        if (!IsUsableCoolTime()) { return false; }

        return true;
    }
    
	public override bool IsUsableAI()	{ return true; }

    void BattleResultCallback(Unit Attacker, Unit Victim, float InDamage, Skill sk)
    {
		if (Owner.isDied) { return; }

		if (Victim.GetTeamIndex() == Owner.GetTeamIndex())
		{
			// A null skill counts as a normal attack, so plain hits as well as non-attack skills
			// pass this check.
			if (sk == null || sk.IsSkillAttack() == false) {
				if (Attacker.isMeleeType)
				{
					if (IsUsable())
					{
						Unit FindVic = GC.FindTarget_LowestDef(Owner, true, true);
						if (FindVic != null)
						{
							// The owner steps in only for the ally that FindTarget_LowestDef
							// picks, and only when the attacker is targetable with these flags.
							if (FindVic == Victim && Owner.IsCanTarget(Attacker, false, true, true, true, false))
							{
								TargetEnemy = Attacker;

								Action();
							}
						}
					}
				}
			}
		}
    }

    public override Unit GetLookatTarget() { return TargetEnemy; }
	
	public override void Action()
	{
		// Without a target, base.Action is not called, so no cast starts.
		if (TargetEnemy == null) { return; }

		base.Action();
	}
	
	public override bool Active()
	{
        if (!base.Active()) { return false; }

        if (TargetEnemy == null) { return false; }

        // 도발 인터벌
        fNextTickTaunt = 0.0f;


        // If BulletResID is positive, a projectile fires from skill event bone 0 with a damage
        // factor of 1.0. Otherwise GC.Attack applies the hit directly.
        if (Res_Skill.BulletResID > 0)
        {
            Projectile Proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            Proj.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0.0f, 0.0f, 1.0f);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this, 1.0f);
        }

        return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();

        TargetEnemy = null;
	}

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Every hit tracks the victim with a newly created effect, and the damage uses the Param1
        // rate.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // 중첩 불가이펙트 - 도발 이펙트
        EPlayEffectPosition pep;
        Effect Eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.AllTarget, Victim, out pep);

        AddTarget(Victim, Eff, pep);
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Expiry is checked before taunting, so an entry past its duration is removed without
            // being taunted. The continue keeps the same index after a removal.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }

            // 도발 유지 처리
            if (fNextTickTaunt < Time.time)
            {
                Targets[i].Target.TryTaunt();
                fNextTickTaunt = Time.time + 1.0f;
            }

            ++i;
        }
    }
}
