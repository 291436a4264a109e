/*
 * Implements a dash-and-chain attack. It picks the enemy with the lowest maximum HP, ties the
 * caster to it with a stretched chain effect, and lands one scaled hit. It then dashes in and
 * deals a set number of periodic damage ticks, followed by a weight-based knockback. IsUsable or
 * Action choose TargetEnemy, SkillAction starts the chain coroutine, and Active starts the dash,
 * whose callback starts the tick coroutine. TargetEnemy is shared by all of these and cleared by
 * SkillActionEnd. The chain coroutine checks it each step, while the tick coroutine keeps its own
 * copy.
 */
using System;
using System.Collections;
using UnityEngine;
using Utility;
using System.Globalization;

public class Skill_Assassination : Skill
{
    /// <summary>
    /// Child path used as the chain's start point; when it is not found, UpdateChainEffect starts
    /// the chain at the owner's center instead.
    /// </summary>
    private static readonly string name_BoneName = "Bip001/Bip001 Prop1";    
    /// <summary>
    /// Names handed to the CryptoFloat wrappers below; each wrapper holds one tuning value that is
    /// read and written through the matching property.
    /// </summary>
    private static readonly string name_ArrowDamageRate = "Skill_Assassination_ArrowDamageRate";
    private static readonly string name_DamageRate = "Skill_Assassination_DamageRate";
    private static readonly string name_MaxAttackCount = "Skill_Assassination_MaxAttackCount";
    private static readonly string name_CurAttackCount = "Skill_Assassination_CurAttackCount";
    private static readonly string name_TickSeconds = "Skill_Assassination_TickSeconds";
    private CryptoFloat encryptedArrowDamageRate = new CryptoFloat(name_ArrowDamageRate, 0f);  // DecodedFloat 변환
    private float fArrowDamageRate { get { return encryptedArrowDamageRate.value; } set { encryptedArrowDamageRate.value = value; } }
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);  // DecodedFloat 변환
    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    /// <summary>
    /// The counts are stored in CryptoFloat and cast to int on read, so a fractional value is
    /// truncated, e.g. 4.9 reads as 4.
    /// </summary>
    private CryptoFloat encryptedCurAttackCount = new CryptoFloat(name_CurAttackCount, 0f);  // DecodedInt 변환
    private int iCurAttackCount { get { return (int)encryptedCurAttackCount.value; } set { encryptedCurAttackCount.value = value; } }
    private CryptoFloat encryptedMaxAttackCount = new CryptoFloat(name_MaxAttackCount, 0f);  // DecodedInt 변환
    private int iMaxAttackCount { get { return (int)encryptedMaxAttackCount.value; } set { encryptedMaxAttackCount.value = value; } }
    private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);  // DecodedFloat 변환
    private float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }

    /// <summary>
    /// Enemy chosen by GetNearEnemyByMaxHP and shared by the dash, the chain and the ticks; null
    /// means no target is held.
    /// </summary>
    private Unit TargetEnemy = null;

    /// <summary>
    /// The chain effect and its child components are cached so UpdateChainEffect can restretch them
    /// every step without searching again; TurnOffChainEffect drops them.
    /// </summary>
    private Effect effChain = null;
    private FX_DragableTexture[] dragableTextures = null;
    private Renderer[] dragableRenderers = null;
    private Transform bone = null;
    /// <summary>
    /// Default effect IDs, kept when Param5 or Param6 do not parse as integers; an ID of zero or
    /// less is not precached.
    /// </summary>
    private int iEffIndex_Arrow = 3078;
    private int iEffIndex_Dmg = 2013;
    /// <summary>
    /// Seconds the dash takes; Param7 can override it.
    /// </summary>
    private float fDashTime = 0.3f;

    /// <summary>
    /// Caster-to-target direction captured when the dash starts; its y is zeroed before it is used
    /// for knockback.
    /// </summary>
    private Vector3 vKnockbackBackDir;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 and Param2 are percentages, so 150 becomes 1.5; Param1 scales the first hit in
        // CalcSkillDamage and Param2 scales each tick.
        fArrowDamageRate = ((float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fDamageRate = ((float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
        // Param3 is the tick count and Param4 the seconds between ticks; with 5 and 0.2 the ticks
        // end about 1 second after the dash ends.
        iMaxAttackCount = (int)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fTickSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        iCurAttackCount = 0;

        int iResult = 0;
        // A failed parse keeps the previous effect ID.
        if (int.TryParse(Res_Skill.Param5, out iResult))
            iEffIndex_Arrow = iResult;
        if (iEffIndex_Arrow > 0)
            PrecacheEffect(iEffIndex_Arrow, 1);

        if (int.TryParse(Res_Skill.Param6, out iResult))
            iEffIndex_Dmg = iResult;
        if (iEffIndex_Dmg > 0)
            PrecacheEffect(iEffIndex_Dmg, 5);

        float fResult = 0f;
        // Invariant culture makes "0.25" parse the same whatever the device locale.
        if (float.TryParse(Res_Skill.Param7, NumberStyles.Float, CultureInfo.InvariantCulture, out fResult))
            fDashTime = fResult;

        // Null when the model has no such child, a case UpdateChainEffect handles.
        bone = Owner.model.transform.FindChild(name_BoneName);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0;
        TickTime_AutoAI = 0.3f;
    }

    public override void Action()
    {
        // Re-picks the target at cast time, since the field may have changed since IsUsable; with
        // no target, base.Action is not called.
        TargetEnemy = GetNearEnemyByMaxHP();
        if (TargetEnemy == null)
            return;

        base.Action();
    }

    protected override void SkillAction(string AniName)
    {
        base.SkillAction(AniName);

        //이 스킬로 공격한 타겟이 투명 효과를 타게팅 할 수 있음
        TargetEnemy.EndTime_CheckPenetrate = Time.time + 5f;

        // The chain coroutine runs alongside the dash started in Active and lands its hit 0.5
        // seconds after this call.
        StartCoroutine(StartChainEffect());
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        // IsUsable also stores the chosen target, so IsUsableAI and GetLookatTarget see it before
        // Action runs.
        TargetEnemy = GetNearEnemyByMaxHP();
        return TargetEnemy != null;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Depends on TargetEnemy already set by IsUsable or Action; with no held target the AI
        // does not use the skill.
        if (TargetEnemy == null)
            return false;

        if (IsNoneOrSameProperty(TargetEnemy) == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    /// <summary>
    /// 최대 체력이 가장 낮은 적군을 찾아서 반환
    /// </summary>
    /// <returns>최대 체력이 가장 낮은 적군</returns>
    private Unit GetNearEnemyByMaxHP()
    {
        // Linear scan that replaces the candidate only on a strictly lower max HP, so ties go to
        // the earlier unit in area order: max HP 800, 500, 500 picks the first 500 unit. Returns
        // null when no unit passes IsCanTarget.
        Unit target = null;

        //적군을 찾아서 그 중에서 최대 체력이 가장 낮은 적군을 임시 변수에 저장
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit unit = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(unit, false, true, true, true, false) == false)
                continue;

            if (target == null)
                target = unit;
            else
            {
                if (target.GetMaxHP() > unit.GetMaxHP())
                    target = unit;
            }
        }

        return target;
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        if (TargetEnemy == null)
        {
            return false;
        }

        // With a tick count of zero or less there is no dash and no ticks, but Active still
        // returns true and the chain hit still lands.
        if (iMaxAttackCount > 0)
        {
            iCurAttackCount = 0;
            //사용자 처리
            DashController.eCurveType curveType = DashController.eCurveType.Basic;
            // Speed is chosen so the dash covers the gap in fDashTime: distance 6, radius 0.5,
            // dash time 0.3 gives speed 20. The radius floor keeps the speed from nearing zero
            // when the units already touch.
            float fRadius = Mathf.Max(Owner.GetRadius(), Vector3.Distance(TargetEnemy.GetFeetPosition(), Owner.GetFeetPosition()));
            float fSpeed = fRadius / fDashTime;
            Owner.Dash(TargetEnemy.GetFeetPosition(), fDashTime, curveType, fSpeed, DashEnd_Callback);

            // Captured here, before the dash moves the owner.
            vKnockbackBackDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
            vKnockbackBackDir.Normalize();
        }
        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Ends any ongoing dash, resets the tick count, releases the target and hides the chain,
        // whatever stage the skill reached.
        Owner.DashEnd();

        iCurAttackCount = 0;

        SkillActionEnd();
        TurnOffChainEffect();
    }

    private void DashEnd_Callback(Unit ut)
    {
        // Stops the dashing unit's movement and target search; this method does not restore them.
        ut.canMove = false;
        ut.canSearch = false;

        if (TargetEnemy != null)
        {
            float fTickRate = fDamageRate;
            // Tick damage is fixed once at dash end: a GetDoT result of 40 with rate 0.5 gives 20
            // per tick.
            fTickDamage = GC.GetDoT(Owner, TargetEnemy) * fTickRate;
            StartCoroutine(TickDamage());
        }
    }

    private IEnumerator StartChainEffect()
    {
        // The chain effect is attached to the owner's game object.
        effChain = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Arrow, Owner.thisGameObject, false, false, true);
        if (effChain != null)
        {
            effChain.PlayEffect(Vector3.zero);
            dragableTextures = effChain.GetComponentsInChildren<FX_DragableTexture>();
            dragableRenderers = effChain.GetComponentsInChildren<Renderer>();
        }

        // This first hit goes through GC.Attack with this skill, so CalcSkillDamage applies
        // fArrowDamageRate to it.
        yield return new WaitForSeconds(0.5f);
        if (TargetEnemy != null)
            GC.Attack(Owner, TargetEnemy, this, 1f);

        while (true)
        {
            // Restretches the chain about every 0.01 seconds; the loop ends only when the target
            // is cleared (for example by SkillActionEnd) or dies.
            yield return new WaitForSeconds(0.01f);

            if (TargetEnemy == null || TargetEnemy.isDied)
            {
                TurnOffChainEffect();
                break;
            }

            UpdateChainEffect();
        }
    }

    /// <summary>
    /// Per-tick damage, written in DashEnd_Callback and read by TickDamage.
    /// </summary>
    float fTickDamage = 0f;

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Scales the hit by the Param1 rate, as adjusted by GetSkillDamageRate_AddedProperty,
        // which also supplies iStep.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fArrowDamageRate, out iStep);
        return true;
    }

    private IEnumerator TickDamage()
    {
        // Waits one frame before reading fTickDamage and TargetEnemy.
        yield return null;

        float fDamage = fTickDamage;
        float fOriD = fDamage;
        bool bCrit = false;
        bool bEvasion = false;
        bool bPiercing = false;

        // The local copy keeps the ticks on this enemy even after TargetEnemy is cleared, e.g. by
        // SkillEnd.
        Unit enemyUnit = TargetEnemy;
        for (int i = 0; i < iMaxAttackCount; ++i)
        {
            yield return new WaitForSeconds(fTickSeconds);

            if (Owner.isDied == false && enemyUnit != null && !enemyUnit.isDied)
            {
                enemyUnit.TakeDamage(Owner, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, this, ref fOriD);
                // TakeDamage takes these by ref and can change them, so they are reset to the base
                // values before the next tick.
                fOriD = fTickDamage;
                fDamage = fOriD;
                bCrit = false;
                bEvasion = false;
                bPiercing = false;

                Effect effDmg = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dmg, enemyUnit.thisGameObject, true, false, true);
                if (effDmg != null)
                    effDmg.PlayEffect(enemyUnit.GetBip001Position());
            }
            else
                break;
        }

        // Knockback runs only while the caster is alive, 0.45 seconds after the last tick or after
        // an early break.
        if (Owner.isDied == false)
        {
            yield return new WaitForSeconds(0.45f);

            if (enemyUnit != null && !enemyUnit.isDied)
            {
                CalcKnockbackMomentum(enemyUnit);
            }
        }

        // Releases the target lock on every path out of the ticks, including after the owner died.
        SkillActionEnd();
    }

    private void SkillActionEnd()
    {
        // A second call, for example from both SkillEnd and TickDamage, finds TargetEnemy null and
        // does nothing.
        if (TargetEnemy != null)
        {
            Owner.UnLockTarget();
            Owner.unitTarget = null;

            TargetEnemy = null;
        }
    }

    /// <summary>
    /// Accumulated time that scrolls the chain texture.
    /// </summary>
    private float fOffset = 0;

    private void UpdateChainEffect()
    {
        if (dragableTextures != null)
        {
            Vector3 vfrom;
            if (bone != null)
                vfrom = bone.position;
            else
                vfrom = Owner.GetCenterPosition();

            // The chain coroutine has already checked that TargetEnemy is non-null and alive
            // before calling this method.
            Vector3 vto = TargetEnemy.GetCenterPosition();
            Vector3 vdir = vto - vfrom;

            // Turns each chain piece so its forward axis points from the start point to the
            // target.
            Quaternion v = Quaternion.FromToRotation(Vector3.forward, vdir);
            float fLength = vdir.magnitude;

            fOffset += Time.deltaTime;

            for (int i = 0; i < dragableTextures.Length; i++)
            {
                if (dragableTextures[i].gameObject.activeSelf == false)
                {
                    dragableTextures[i].gameObject.SetActive(true);
                }
                dragableTextures[i].cachedTransform.rotation = v;
                dragableTextures[i].cachedTransform.position = vfrom;
                dragableTextures[i].Dist = fLength;
            }

            for (int i = 0; i < dragableRenderers.Length; i++)
            {
                // Tiling is 2 per unit of length, so a 4-unit chain tiles 8 times; the offset
                // scrolls 3 units per accumulated second.
                dragableRenderers[i].material.mainTextureScale = new Vector2(2 * fLength, 1);
                dragableRenderers[i].material.mainTextureOffset = new Vector2(fOffset * 3, 0);
            }
        }
    }

    private void TurnOffChainEffect()
    {
        if (effChain != null)
        {
            effChain.TurnOffEffect(0f, false);
            effChain = null;
        }
        if (dragableTextures != null)
        {
            dragableTextures = null;
        }

        // Zeroing the tiling hides the renderers before the references are dropped.
        if (dragableRenderers != null)
            for (int i = 0; i < dragableRenderers.Length; i++)
                dragableRenderers[i].material.mainTextureScale = Vector2.zero;
        dragableRenderers = null;
    }

    private void CalcKnockbackMomentum(Unit Victim)
    {
        float fMomentum = 0f;
        // A victim of weight 1000 or more gets no knockback.
        if (Victim.weight < 1000f)
        {
            //무게 비율에 따른 보정치
            float fWeightRate = 0f;
            // The ratio is the larger weight over the smaller, capped at 2, so for positive
            // weights it lies between 1 and 2: owner 50 and victim 100 give 2.
            if (Owner.weight > Victim.weight)
                fWeightRate = Mathf.Clamp((Owner.weight / Victim.weight), 0f, 2f);
            else
                fWeightRate = Mathf.Clamp((Victim.weight / Owner.weight), 0f, 2f);

            fMomentum = Res_Skill.momentum * fWeightRate;
        }

        if (fMomentum <= 0f)
            return;

        vKnockbackBackDir.y = 0f;
        //상대적으로 기동성이 떨어진다면 뒤로 밀리게
        if (Victim.weight <= Owner.weight)
            Victim.momentum = vKnockbackBackDir * fMomentum;
        else
            Owner.momentum = -vKnockbackBackDir * fMomentum;
    }

    public override float GetMomentum(float fVictimWeight)
    {
        // Returns zero for any weight; this skill's push is set in CalcKnockbackMomentum instead.
        return 0f;
    }
}
