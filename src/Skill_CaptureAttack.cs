/*
 * When the owner takes damage and the skill is ready, it strikes the attacker. If the debuff
 * lands, the skill pulls that attacker to the owner with a chain effect and applies its crowd
 * control on arrival. PostTakeDamage stores the attacker in enemy and calls Action; Active attacks
 * it, and CalcSkillDamage scales the damage and starts PullTarget. PullTarget dashes the pulled
 * unit toward the owner, with DashProcess_Callback stretching the chain each frame and
 * DashEnd_Callback applying the CC and clearing the effects. Separately, Tick keeps one target:
 * the targetable area unit with the lowest max HP.
 */
using UnityEngine;
using Utility;

public class Skill_CaptureAttack : Skill
{
    /// <summary>
    /// Bone the chain starts from. If the owner's model lacks it, the owner's center is used
    /// instead.
    /// </summary>
    private static readonly string name_BoneName = "Bip001/Bip001 Prop1";
    private static readonly string name_DamageRate = "Skill_CaptureAttack_DamageRate";
    private static readonly string name_PullSpeed = "Skill_CaptureAttack_PullSpeed";

    /// <summary>
    /// Defaults kept when Param3 or Param4 doesn't parse. SetParameters precaches each effect only
    /// when its index is positive.
    /// </summary>
    private int iChainEffectIndex = 3078;
    private int iEffectDamage = 3079;

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private float fPullSpeed
    {
        get { return encryptedPullSpeed.value; }
        set { encryptedPullSpeed.value = value; }
    }

    private Unit enemy;
    private Effect effDamage;
    private Effect effChain;
    /// <summary>
    /// Chain components collected by PullTarget. They are null when no pull is running, which makes
    /// DashProcess_Callback return early.
    /// </summary>
    private FX_DragableTexture[] dragableTextures;
    private Renderer[] dragableRenderers;
    private Transform bone;
    /// <summary>
    /// True only around TryCrowdControl in DashEnd_Callback; GetSkillProperty reads it.
    /// </summary>
    private bool bRealProperty;

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedPullSpeed = new CryptoFloat(name_PullSpeed, 0f);

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 200 becomes a 2.0 damage multiplier.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fPullSpeed = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        int temp;
        if (int.TryParse(Res_Skill.Param3, out temp))
        {
            iChainEffectIndex = temp;
        }

        if (int.TryParse(Res_Skill.Param4, out temp))
        {
            iEffectDamage = temp;
        }

        // FindChild returns null when the path is missing, and DashProcess_Callback then falls
        // back to the owner's center.
        bone = Owner.model.transform.FindChild(name_BoneName);

        if (iChainEffectIndex > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(iChainEffectIndex,1);
        }

        if (iEffectDamage > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage,1);
        }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        // Tick reselects its target once a second.
        TickTime = 1f;
        TickTime_AutoAI = 0f;
    }

    public override bool IsUsable()
    {
        // All four must hold: skill control is allowed, the unit cooldown has elapsed, the AI is
        // not already in a skill state, and this skill's cooldown is ready.
        if (Owner.IsCanSkillControl() == false)
        {
            return false;
        }

        if (Owner.endTime_UnitCoolDown > Time.time || Owner.aiController.IsUsingSkillState())
        {
            return false;
        }

        if (IsUsableCoolTime() == false)
        {
            return false;
        }

        return true;
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // Always returns true. The counter fires only when IsUsable passes at the moment of the
        // hit.
        if (IsUsable())
        {
            enemy = Attacker;
            Action();
        }

        return true;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // With no stored attacker no attack is made, but Active still reports success.
        if (enemy == null)
        {
            return true;
        }

        GC.Attack(Owner, enemy, this, 1f);

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (IsHitDebuff(Attacker, this, Victim, true))
        {
            //타겟 변경
            Owner.UnLockTarget();
            // The owner locks onto the attacker first, because PullTarget works entirely through
            // Owner.unitTarget.
            Owner.unitTarget = enemy;

            //잡아당김
            PullTarget();
        }
        else
        {
            // When the debuff is resisted, the pull is skipped and a zero entry with this skill's
            // property is shown on the victim.
            Victim.ShowDamageHUD(0, false, false, true, true, 0, GetSkillProperty());
        }

        return true;
    }

    public override Unit.ECrowdControl GetSkillProperty()
    {
        // Reports None at all times except the brief window in DashEnd_Callback, so the CC kind is
        // applied only when the pull ends.
        if (bRealProperty)
            return base.GetSkillProperty();
        else
            return Unit.ECrowdControl.None;
    }

    private void DashEnd_Callback(Unit ut)
    {
        // The flag is lowered again right after, so only this TryCrowdControl call sees the real
        // property.
        bRealProperty = true;
        if (GetSkillProperty() != Unit.ECrowdControl.None)
        {
            ut.TryCrowdControl(this);
        }
        bRealProperty = false;

        ClearEffectFX();
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Leaves the owner unable to move or search after the skill ends.
        Owner.canMove = false;
        Owner.canSearch = false;

        ClearEffectFX();
    }

    private void ClearEffectFX()
    {
        // Both effects are turned off and released and both arrays are dropped, so
        // DashProcess_Callback returns early from then on.
        if (effChain)
        {
            effChain.TurnOffEffect(0f, false);
            effChain = null;
        }

        if (dragableTextures != null)
        {
            dragableTextures = null;
        }

        if (effDamage)
        {
            effDamage.TurnOffEffect(0f, false);
            effDamage = null;
        }

        dragableRenderers = null;
    }

    private void DashProcess_Callback(Unit ut, float fDeltaTime)
    {
        if (dragableTextures == null || dragableRenderers == null)
        {
            return;
        }

        Vector3 bonepos;

        if (bone)
        {
            bonepos = bone.position;
        }
        else
        {
            bonepos = Owner.GetCenterPosition();
        }

        // Points the chain from the bone to the enemy's center and stretches it to match their
        // distance.
        Vector3 vDir = enemy.GetCenterPosition() - bonepos;
        Quaternion qDir = Quaternion.FromToRotation(Vector3.forward, vDir);
        float fDist = vDir.magnitude;

        for (int i = 0; i < dragableTextures.Length; ++i)
        {
            if(dragableTextures[i].gameObject.activeSelf == false)
            {
                dragableTextures[i].gameObject.SetActive(true);
            }

            if (dragableTextures[i].cachedTransform == null)
            {
                dragableTextures[i].cachedTransform = dragableTextures[i].transform;
            }

            dragableTextures[i].cachedTransform.rotation = qDir;
            dragableTextures[i].cachedTransform.position = bonepos;
            dragableTextures[i].Dist = fDist;
        }

        for (int i = 0; i < dragableRenderers.Length; ++i)
        {
            // The texture repeats twice per unit of distance, so at 3 units apart the x scale is
            // 6.
            dragableRenderers[i].material.mainTextureScale = new Vector2(fDist * 2f, 1f);
        }
    }

    private void PullTarget()
    {
        // The target's own dash and skill are ended before it is dragged.
        if (Owner.unitTarget.isDashing)
            Owner.unitTarget.DashEnd();

        Owner.unitTarget.SkillEnd();

        //체인 이펙트
        effChain = Singleton<EffectPool>.instance.GetEffect(iChainEffectIndex, Owner.gameObject, false, false, true, 0f, 0f);

        if (effChain)
        {
            effChain.PlayEffect(Vector3.zero);

            // Every FX_DragableTexture and Renderer under the chain is collected for
            // DashProcess_Callback to update.
            dragableTextures = effChain.GetComponentsInChildren<FX_DragableTexture>();
            dragableRenderers = effChain.GetComponentsInChildren<Renderer>();
        }

        //Damage 이펙트
        effDamage = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Owner.unitTarget.gameObject, true, false, true, 0f, 0f);

        if (effDamage)
        {
            effDamage.PlayEffect(Owner.unitTarget.GetCenterPosition());
        }

        //Owner Navi Update
        Vector3 vDir = Owner.GetFeetPosition() - Owner.unitTarget.GetFeetPosition();
        // The target stops at attack range plus both radii from the owner. Example: units 12
        // apart, attack range 3 and radii 0.5 each give 12 - 4 = 8, so the target travels 8 and
        // ends 4 from the owner.
        float fAttackRange = vDir.magnitude - (Owner.GetAttackRange() + Owner.GetRadius() + Owner.unitTarget.GetRadius());
        Vector3 vMoveto = Owner.unitTarget.GetFeetPosition() + vDir.normalized * fAttackRange;

        //Setting Navi
        Vector3 vNearPos = Vector3.zero;
        float findRange = 10f;

        // A valid position found within 10 units replaces the raw point.
        if (Owner.GetNearestPositionTarget(vMoveto, ref vNearPos, findRange, true, true))
        {
            vMoveto = vNearPos;
        }

        //Dash
        if (!Owner.unitTarget.DashEncounter(Owner, vMoveto, 0f, DashController.eCurveType.Basic, fPullSpeed, DashEnd_Callback, DashProcess_Callback, null))
        {
            // When the pull dash cannot start, a zero HUD entry is shown and the owner drops the
            // target.
            Owner.unitTarget.ShowDamageHUD(0, false, false, true, true, 0, GetSkillProperty());
            Owner.unitTarget = null;
        }
    }

    protected override void Tick()
    {
        // A dead owner drops all targets and skips the search.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        // The owner is the fallback and its max HP is the bar to beat, so only a unit with
        // strictly lower max HP replaces it. Example: with an owner at 1000 and units at 800 and
        // 600, the 600 unit is chosen. Ties keep the first unit found.
        Unit pSelectedTarget = Owner;
        double dCurHP = owner.GetMaxHP();

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit AreaUnit = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(AreaUnit, true, true, false, true, false))
            {
                //변수를 담고, 최대 HP 값을 비교한다

                double dMaxHP = AreaUnit.GetMaxHP();
                if (dCurHP > dMaxHP)
                {
                    dCurHP = dMaxHP;
                    pSelectedTarget = AreaUnit;
                }
            }
        }

        //타겟을 세팅한다
        AddTarget(pSelectedTarget, null, EPlayEffectPosition.Feet, false, false);

        //기존의 타겟 중 해당 타겟이 아닌 녀석들을 제거한다
        for (int i = 0; i < Targets.Count; )
        {
            // The index moves only past a kept entry, so the loop relies on RemoveTarget taking
            // the entry out of Targets in order to finish.
            if (Targets[i].Target != pSelectedTarget)
            {
                RemoveTarget(Targets[i].Target);
            }
            else
            {
                i++;
            }
        }
    }
}
