/*
 * Gives its owner a timed area attack: Active starts a coroutine that waits one frame, then
 * attacks around the owner's feet every fTickSeconds for iMaxCount rounds, and registers the owner
 * as its own target. CalcSkillDamage scales each hit by fDamageRate and plays a hit effect at the
 * victim's centre. EnterUnit makes the owner invincible once the base accepts the unit, and
 * IsInvincible answers true for any unit. Tick drops the owner entry after fTickSeconds *
 * iMaxCount seconds, or drops all targets if the owner died. SetParameters must run first, since
 * every rate and timing comes from it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Skill_WideBleedingEx : Skill
{
    private static readonly string name_DamageRate = "Skill_WideBleedingEx_DamageRate";
    private static readonly string name_TickSeconds = "Skill_WideBleedingEx_TickSeconds";
    private static readonly string name_MaxCount = "Skill_WideBleedingEx_MaxCount";
    /// <summary>
    /// Hit effect index. The constructor default stays unless Res_Skill.Param4 parses as an
    /// integer; 0 or below turns the per-hit effect off in CalcSkillDamage.
    /// </summary>
    private int iEffIndex_Damage;
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
    CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0f);

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }
    private int iMaxCount
    {
        // Stored as a float and truncated toward zero on read, so a stored 2.9 reads as 2.
        get { return (int)encryptedMaxCount.value; }
        set { encryptedMaxCount.value = value; }
    }

    public Skill_WideBleedingEx()
    {
        iEffIndex_Damage = 2031;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Percent to multiplier: a Param1 result of 150 at this level becomes 1.5.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        int val = 0;
        // On a failed parse val is only a scratch output and the field keeps its earlier value.
        if (int.TryParse(Res_Skill.Param4, out val))
            iEffIndex_Damage = val;

        PrecacheEffect(iEffIndex_Damage, 3);
        Singleton<EffectPool>.instance.ForcePrecache(1005, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Set after base.Init so this 0.3 second value replaces whatever the base assigned.
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

       	// Only a non-ultimate cast needs a targetable unit in the current area; an ultimate passes
       	// as soon as the base check does.
       	if (Type != ESkillType.Ultimate)
		{
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
			{
				Unit ut = GC.GetCurrentAreaUnit(i);
				if (Owner.IsCanTarget(ut))
				{
					return true;
				}
			}
			return false;
		}
        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // GC.GetCurrentAreaUnitNum() 으로 for check하면 영융지전에서 다른 쪽진영 유닛의 스킬을 만나는게 여기서 체크됨.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut))
                continue;

            // Only the first targetable unit decides. A none-or-same property match returns true,
            // any other returns the IsInRandom(0.8f, 1f) result, and later units are never looked
            // at.
            if (IsNoneOrSameProperty(ut))
                return true;

            return Utility.Math.IsInRandom(0.8f, 1f);
        }
        return false;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        StartCoroutine(StartTickDamage());
        // The owner is the only target added here; Tick uses its StartTime to decide when the
        // entry ends.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect EffectSetting = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, null);
            if (EffectSetting != null)
            {
                EffectSetting.PlayEffect(Victim.GetCenterPosition());
            }
        }
        return true;
    }

    IEnumerator StartTickDamage()
    {
        // Because of this one-frame wait, the first area attack lands fTickSeconds after the next
        // frame, not on the cast frame.
        yield return null;
        int iCurCount = 0;
        while (true)
        {
            yield return new WaitForSeconds(fTickSeconds);
            GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), Owner.GetSight());
            iCurCount++;
            // The count is checked after each attack, so at least one attack always happens. With
            // fTickSeconds 0.5 and iMaxCount 6 the loop attacks six times over about three
            // seconds.
            if (iCurCount >= iMaxCount) break;
        }
    }

    public override bool IsInvincible(Unit ut)
    {
        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut)) return false;
        Owner.SetInvincible();

        return true;
    }

    protected override void Tick()
    {
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }
        // Same length as the coroutine's run: 0.5 * 6 gives a 3 second window.
        float fToltalSec = fTickSeconds * iMaxCount;
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fToltalSec < Time.time)
            {
                // On true the same index is read again, relying on a true result meaning the entry
                // left the list; on false the loop steps past it.
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
