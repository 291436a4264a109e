/*
 * Turns the owner into a timed bomb. StartSkill registers the owner as a target and attaches the
 * bomb effect above it. StartBattleState stamps that target's StartTime when the battle begins.
 * Tick, on a 0.3 s TickTime, detonates every target whose timer has run out: it damages each unit
 * the bomber may target within fBombRadius of its feet, plays an explosion on every unit hit and
 * on the bomber, then calls Died on the bomber and removes it from Targets. If the owner is
 * already dead when Tick runs, the targets are cleared and nothing explodes.
 */
using System;
using UnityEngine;

/// <summary>
/// 직접 죽으면, 주변 유닛들에게 광역 데미지를 공격
/// </summary>
public class Skill_CountSuicidebomb : Skill
{
    static readonly string name_BombSeconds = "Skill_CountSuicidebomb_BombSeconds";
    static readonly string name_BombRadius = "Skill_CountSuicidebomb_BombRadius";
    static readonly string name_DamageRate = "Skill_CountSuicidebomb_DamageRate";

    /// <summary>
    /// These values are held in CryptoFloat wrappers and read only through the properties below.
    /// All three stay 0 until SetParameters runs.
    /// </summary>
    CryptoFloat encryptedBombSeconds = new CryptoFloat(name_BombSeconds, 0);
    CryptoFloat encryptedBombRadius = new CryptoFloat(name_BombRadius, 0);
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

    private float fBombSeconds { get { return encryptedBombSeconds.value; } set { encryptedBombSeconds.value = value; } }
    private float fBombRadius { get { return encryptedBombRadius.value; } set { encryptedBombRadius.value = value; } }
    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

    /// <summary>
    /// These are the effect pool indices used when Param4 or Param5 does not parse as an integer. A
    /// value of 0 or less only skips precaching.
    /// </summary>
    int iEffIndex_Bomb = 1020;
    int iEffIndex_Explode = 2002;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fBombSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fBombRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Param3 is a percentage: 25 becomes 0.25 of the bomber's max HP per hit.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;

        int iValue = 0;
        // When the text is not an integer, TryParse fails and the field is not assigned, so the
        // default index stays in use.
        if (int.TryParse(Res_Skill.Param4, out iValue))
        {     
            iEffIndex_Bomb = iValue;
        }
        if (iEffIndex_Bomb > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Bomb);

        if (int.TryParse(Res_Skill.Param5, out iValue))
        {
            iEffIndex_Explode = iValue;
        }
        if (iEffIndex_Explode > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Explode, ResourceTable.ePreCachePool.MinPerTeam_Mid);
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime_AutoAI = 0.0f;
        TickTime = 0.3f;        
    }

    protected override void StartSkill()
    {
        base.StartSkill();

        if(AddTarget(Owner, null, EPlayEffectPosition.Feet, true) == true)
        {
            // The bomb effect is only created when AddTarget reports success.
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Bomb, Owner.thisGameObject, true, false, true, Owner.GetHeight() + 1f);
            if (effect != null)
                effect.PlayEffect(Owner.GetCenterPosition());            
        }
    }

    public override void Action()
    {
    }

    public override bool IsUsable()
    {
        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void StartBattleState(GameController.BattleState State)
    {
        if (State == GameController.BattleState.BattleBegin)
        {
            // The timer counts from battle start, not from StartSkill. If there is no element for
            // the owner, nothing is stamped.
            TargetElement element = FindTarget(Owner);
            if (element != null)
                element.StartTime = Time.time;            
        }
    }
    
    protected override void Tick()
    {
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }
        
        float fDamage = 0.0f;
        float fDamageReal = 0.0f;
        bool IsCritical = false;
        bool bEvasion = false;
        bool bPiercing = false;

        Effect effExplode = null;
        
        for(int i=0; i<Targets.Count; )
        {
            // Example: StartTime 10 and fBombSeconds 5 detonate on the first Tick at or after time
            // 15. The index only advances in the else branch, because a detonated entry is removed
            // and slot i is read again.
            if(Targets[i].StartTime + fBombSeconds <= Time.time)
            {
                for (int iArea = 0; iArea < GC.GetCurrentAreaUnitNum(); iArea++)
                {
                    Unit target = GC.GetCurrentAreaUnit(iArea);
                    if (Targets[i].Target.IsCanTarget(target, false, true, false, false, false) == false)
                        continue;
                    
                    float fDistance = Vector3.Distance(Targets[i].Target.GetFeetPosition(), target.GetFeetPosition());
                    if (fDistance <= fBombRadius)
                    {
                        // Damage comes from the bomber's max HP, not the victim's: 2000 max HP at
                        // a 0.25 rate gives 500 per unit in range, before TakeDamage applies its
                        // own changes.
                        fDamage = (float)Targets[i].Target.GetMaxHP() * fDamageRate;
                        fDamageReal = fDamage;

                        // The flags are reset for each victim because TakeDamage takes them by ref
                        // and may change them.
                        IsCritical = false;
                        bEvasion = false;
                        bPiercing = false;

                        target.TakeDamage(Targets[i].Target, ref fDamage, ref IsCritical, ref bEvasion, ref bPiercing, this, ref fDamageReal);
                        
                        effExplode = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Explode);
                        if (effExplode != null)
                            effExplode.PlayEffect(target.GetFeetPosition());                        
                    }
                }

                effExplode = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Explode);
                if (effExplode != null)
                    effExplode.PlayEffect(Targets[i].Target.GetFeetPosition());

                // The bomber dies only after every unit in range has been damaged.
                Targets[i].Target.Died();
                RemoveTarget(Targets[i].Target);                
            }
            else
            {
                i++;
            }
        }
    }    

}
