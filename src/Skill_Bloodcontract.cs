/*
 * Area buff and heal link. Active adds every unit in the current area that the owner can target as
 * a target, with an optional buff effect. It swaps the projectile of the owner's first range
 * attack entry and starts a coroutine that draws a chain from the owner to each other target. Tick
 * drops each target fForSeconds after it was added. The chains run until no target is left or the
 * owner dies. Each attack by the owner heals every current target from the original damage.
 * LeaveUnit and PostDied put the old projectile back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Skill_Bloodcontract : Skill
{
    /// <summary>
    /// Per-target chain visuals. The texture and renderer arrays are fetched once from the effect,
    /// so per-frame updates do not search the children again.
    /// </summary>
    private class ChainEffect
    {
        public Effect effChain = null;
        public FX_DragableTexture[] dragableTextures = null;
        public Renderer[] dragableRenderers = null;
        public Unit TargetUnit = null;
    }

    private static readonly string name_ForSeconds = "Skill_Bloodcontract_FS";
    private static readonly string name_AttackSpeedRate = "Skill_Bloodcontract_AS";
    private static readonly string name_BloodSuckVal = "Skill_Bloodcontract_BV";
    private static readonly string name_IncHealRate = "Skill_Bloodcontract_IHR";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private float fForSeconds // 적용 시간(초단휘로 생각해서 3초 이상은 주지 마시길~)
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_AttackSpeedRate, 0f);
    private float fAttackSpeedRate // 적용된 유닛의 공격속도 증가량
    {
        get { return encryptedAttackSpeedRate.value; }
        set { encryptedAttackSpeedRate.value = value; }
    }

    private CryptoFloat encryptedBloodSuckVal = new CryptoFloat(name_BloodSuckVal, 0f);
    private float fBloodSuckVal // 적용된 유닛의 흡혈력 증가량
    {
        get { return encryptedBloodSuckVal.value; }
        set { encryptedBloodSuckVal.value = value; }
    }

    private CryptoFloat encryptedIncHealRate = new CryptoFloat(name_IncHealRate, 0f);
    private float fIncHealRate // 시전자의 Heal증가량의 계산에 사용.
    {
        get { return encryptedIncHealRate.value; }
        set { encryptedIncHealRate.value = value; }
    }

    /// <summary>
    /// One entry per non-owner target. Entries are removed by swapping with the last one, so their
    /// order is not stable.
    /// </summary>
    private List<ChainEffect> ListChainEff = new List<ChainEffect>();

    private int iEffIndex_Buff = 1004;
    private int iEffIndex_Chain = 3272;

    private Transform trOwnerBone;
    /// <summary>
    /// Replacement projectile from Param7. iOldBulletIndex holds the index it replaced and is
    /// restored when the owner leaves or dies.
    /// </summary>
    private int iBulletIndex;
    private int iOldBulletIndex;
    /// <summary>
    /// One scroll value shared by all chains; it is reduced once for each chain updated.
    /// </summary>
    private float fOffset;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is in seconds; Param2 to Param4 are percentages scaled by 0.01.
        fForSeconds = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));	// 적용 시간(초단휘로 생각해서 3초 이상은 주지 마시길~)
        fAttackSpeedRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f; // 적용된 유닛의 공격속도 증가량
        fBloodSuckVal = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * 0.01f;

        fIncHealRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * 0.01f;

        int val = 0;
        if (int.TryParse(Res_Skill.Param5, out val))
        {
            iEffIndex_Buff = val;
        }
        if (iEffIndex_Buff > 0)
        {
            PrecacheEffect(iEffIndex_Buff);
        }
        if (int.TryParse(Res_Skill.Param6, out val))
        {
            iEffIndex_Chain = val;
        }
        if (iEffIndex_Chain > 0)
        {
            PrecacheEffect(iEffIndex_Chain);
        }
        if (int.TryParse(Res_Skill.Param7, out val))
        {
            iBulletIndex = val;
        }

        if (iBulletIndex > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(iBulletIndex);
            if (Owner.acController && Owner.acController.RangeAttackData != null && Owner.acController.RangeAttackData.Length > 0)
            {
                // The restore value is read at setup, before Active swaps the index.
                iOldBulletIndex = Owner.acController.RangeAttackData[0].Index;
            }
        }

        // Bone used as the start of the chains; when it is not found, UpdateChainEffect falls back
        // to the owner's Bip001 position.
        trOwnerBone = Owner.model.transform.FindChild(Unit.StringKeys.BonePath_Prop2);
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        // The attack-speed and blood-suck bonuses go only to the owner, not to the other targets.
        if (Owner == ut)
        {
            return fAttackSpeedRate;
        }
        return 0f;
    }

    public override float GetAddBloodSuck_Value(Unit ut)
    {
        if (Owner == ut)
        {
            return fBloodSuckVal;
        }
        return 0f;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
        {
            return false;
        }

        // The AI decision depends on the count GC.GetCount_LowestHPRate returns for the 0.75
        // threshold: 3 or more means always use, 2 means 70%, 1 means 30%, and 0 means never.
        int iLowestCount = GC.GetCount_LowestHPRate(Owner, 0.75f);
        if (iLowestCount >= 3)
        {
            return true;
        }
        if (iLowestCount >= 2)
        {
            return Utility.Math.IsInRandom(0.7f);
        }
        if (iLowestCount >= 1)
        {
            return Utility.Math.IsInRandom(0.3f);
        }
        return false;
    }

    public override bool Active()
    {
        if (!base.Active())
        {
            return false;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut))
            {
                continue;
            }

            Skill.EPlayEffectPosition posAlign = Skill.EPlayEffectPosition.AttachBone;
            Effect eff = null;
            if (iEffIndex_Buff > 0)
            {
                eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Buff, ut, out posAlign);
            }
            // A target is added even when no buff effect was created (effect index 0 or less).
            AddTarget(ut, eff, posAlign, true);
        }

        if (iBulletIndex > 0 && Owner.acController && Owner.acController.RangeAttackData != null && Owner.acController.RangeAttackData.Length > 0)
        {
            Owner.acController.RangeAttackData[0].Index = iBulletIndex;
        }

        // Started after the targets are added, because the coroutine builds its chains from
        // Targets only once, at its start.
        StartCoroutine(StartChainEffect());
        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);
        // Only the owner leaving restores the projectile; other units leaving only lose their
        // chain.
        if (ut == Owner && iBulletIndex > 0 && Owner.acController)
        {
            Owner.acController.RangeAttackData[0].Index = iOldBulletIndex;
        }

        bool bChainRemoveUsed = false;
        for (int i = 0; i < ListChainEff.Count; ++i)
        {
            if (ListChainEff[i].TargetUnit == ut)
            {
                TurnOffChainEffect(i);
                // The matching entry is overwritten by the last one and the last slot is trimmed
                // below. Because of the break, at most one chain is removed per call.
                ListChainEff[i] = ListChainEff[ListChainEff.Count - 1];
                bChainRemoveUsed = true;
                break;
            }
        }
        if (bChainRemoveUsed)
        {
            ListChainEff.RemoveRange(ListChainEff.Count - 1, 1);
        }
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        if (Victim == Owner)
        {
            if (iBulletIndex > 0 && Owner.acController)
            {
                Owner.acController.RangeAttackData[0].Index = iOldBulletIndex;
            }
        }
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        if (Attacker != Owner)
        {
            return true;
        }

        // For the owner's attacks with a positive property rate, a null skill is replaced by this
        // skill so later hooks see the attack as coming from it; the attack is never cancelled.
        float fPropertyRate = GetSkillPropertyRate();
        if (fPropertyRate <= 0f)
        {
            return true;
        }

        if (sk == null)
        {
            sk = this;
        }
        return true;
    }

    public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Owner == Attacker)
        {
            // Worked out once for all targets. Example: an original damage of 200, blood suck 0.1
            // and fIncHealRate 0.5 heal 10 to each target. A heal of zero or less skips both the
            // heal and the effect.
            double dHeal = fOrigDamage * Owner.GetBloodSuck() * fIncHealRate;
            for (int i = 0; i < Targets.Count; ++i)
            {
                if (dHeal > 0)
                {
                    GC.Heal(Owner, Targets[i].Target, dHeal, this);

                    Skill.EPlayEffectPosition posAlign;
                    Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BloodHeal, Targets[i].Target, out posAlign);
                    if (eff != null)
                    {
                        eff.PlayEffect(Targets[i].Target, posAlign);
                    }
                }
            }
        }
        return true;
    }

    private IEnumerator StartChainEffect()
    {
        // Chains need at least two targets; the owner's entry is skipped and every other target
        // gets one chain.
        int iChainCount = Targets.Count - 1;
        if (iChainCount > 0)
        {
            for (int i = 0; i < Targets.Count; ++i)
            {
                if (Targets[i].Target == Owner)
                {
                    continue;
                }
                ChainEffect tmpEffect = new ChainEffect();
                // If the pool returns no effect, the entry is still added with null arrays:
                // UpdateChainEffect skips it, but LeaveUnit can still find it by unit.
                tmpEffect.effChain = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Chain, Owner.gameObject, false);
                if (tmpEffect.effChain != null)
                {
                    tmpEffect.effChain.PlayEffect(Vector3.zero);
                    tmpEffect.dragableTextures = tmpEffect.effChain.GetComponentsInChildren<FX_DragableTexture>();
                    tmpEffect.dragableRenderers = tmpEffect.effChain.GetComponentsInChildren<Renderer>();
                }
                tmpEffect.TargetUnit = Targets[i].Target;
                ListChainEff.Add(tmpEffect);
            }
        }

        while (true)
        {
            // Polls about every 0.01 seconds. The loop ends once Tick has removed every target or
            // the owner has died; then the remaining chains are turned off and the list is
            // cleared.
            yield return new WaitForSeconds(0.01f);
            if (Targets.Count <= 0 || Owner.isDied)
            {
                break;
            }
            for (int i = 0; i < ListChainEff.Count; ++i)
            {
                UpdateChainEffect(i);
            }
        }
        for (int i = 0; i < ListChainEff.Count; ++i)
        {
            TurnOffChainEffect(i);
        }
        ListChainEff.Clear();
    }

    private void UpdateChainEffect(int index)
    {
        if (ListChainEff[index].dragableTextures != null)
        {
            Vector3 vStartPos = Owner.GetBip001Position();
            if (trOwnerBone != null)
            {
                vStartPos = trOwnerBone.position;
            }

            Vector3 vGap = ListChainEff[index].TargetUnit.GetBip001Position() - vStartPos;
            // The texture's forward axis is turned onto the owner-to-target vector. Its drawn
            // length is that distance minus the owner's radius.
            Quaternion qRotation = Quaternion.FromToRotation(Vector3.forward, vGap);

            float fMagni = vGap.magnitude;
            // Width is 3 divided by the distance, clamped to 0.7 to 1. A distance of 2 gives 1.5,
            // clamped to 1; a distance of 6 gives 0.5, clamped to 0.7.
            float range = Mathf.Clamp(3f / fMagni, 0.7f, 1f);
            for (int i = 0; i < ListChainEff[index].dragableTextures.Length; ++i)
            {
                if (!ListChainEff[index].dragableTextures[i].gameObject.activeSelf)
                {
                    ListChainEff[index].dragableTextures[i].gameObject.SetActive(true);
                }
                ListChainEff[index].dragableTextures[i].cachedTransform.rotation = qRotation;
                ListChainEff[index].dragableTextures[i].cachedTransform.position = vStartPos;
                ListChainEff[index].dragableTextures[i].vScale = new Vector3(range, range, ListChainEff[index].dragableTextures[i].vScale.z);
                ListChainEff[index].dragableTextures[i].Dist = fMagni - Owner.GetRadius();
            }

            fOffset -= Time.deltaTime;
            for (int i = 0; i < ListChainEff[index].dragableRenderers.Length; ++i)
            {
                // Renderer.material returns this renderer's own material instance, so the scroll
                // does not touch shared materials.
                ListChainEff[index].dragableRenderers[i].material.mainTextureOffset = new Vector2(fOffset, 0f);
            }
        }
    }

    /// <summary>
    /// Returns the effect through TurnOffEffect and clears its references. The entry stays in the
    /// list, so the caller must remove or clear it.
    /// </summary>
    private void TurnOffChainEffect(int index)
    {
        if (ListChainEff[index].effChain != null)
        {
            ListChainEff[index].effChain.TurnOffEffect();
            ListChainEff[index].effChain = null;
        }
        if (ListChainEff[index].dragableTextures != null)
        {
            ListChainEff[index].dragableTextures = null;
        }
        ListChainEff[index].dragableRenderers = null;
        ListChainEff[index].TargetUnit = null;
    }

    protected override void Tick()
    {
        // i advances only when nothing was removed, since RemoveTarget shifts the next entry into
        // slot i. Example: with fForSeconds 2, a target added at 10 s is dropped on the first tick
        // after 12 s.
        for (int i = 0; i < Targets.Count;)
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }
            ++i;
        }
    }
}
