/*
 * Lets the owner guard the lowest-health ally, moving a share of that ally's incoming damage onto
 * the owner while a link effect is drawn between them. Action picks the ally with FindTarget,
 * Active registers the ally and the owner, TakeDamage reroutes the damage, and Tick drops targets
 * on timeout or death. EnterUnit and LeaveUnit switch the link on and off around the ally, and
 * Update redraws it every frame.
 */
using UnityEngine;

public class Skill_Protect : Skill
{
    static readonly string name_IncRate = "Skill_Protect";
    static readonly string name_ForSeconds = "Skill_Protect_ForSeconds";
    static readonly string name_DamageRate = "Skill_Protect_Dec";

    CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0.0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);

    float fIncRate      { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
    float fForSeconds   { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    float fDamageRate   { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

    int iEffectBuff = 0;
    int iEffectLink = 0;

    Unit Target = null;
    Effect effChain = null;

    FX_DragableTexture[] dragableTextures = null;
    Renderer[] dragableRenderers = null;

    float fOffset = 0.0f;

    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        // Param3 is the share of damage blocked: 30 gives fDamageRate 0.7, so the owner takes 70%
        // of what would have hit the ally.
        fDamageRate = 1.0f - (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;

        int iTemp;
        if (int.TryParse(Res_Skill.Param4, out iTemp))
            iEffectBuff = iTemp;

        if( iEffectBuff > 0 )
            Singleton<EffectPool>.instance.ForcePrecache( iEffectBuff, 3 );

        if (int.TryParse(Res_Skill.Param5, out iTemp))
            iEffectLink = iTemp;

        if (iEffectLink > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectLink, 3);
    }

    public override void Action()
    {
        Target = FindTarget();

        // Target must be set before base.Action because Active uses it. When no ally qualifies,
        // base.Action is not called.
        if (Target == null) return;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        EPlayEffectPosition pos = EPlayEffectPosition.AttachBone;
        Effect pef = null;
        if (iEffectBuff > 0)
            pef = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, Target, out pos);

        // The ally gets the optional buff effect and the owner is registered without one.
        // GetAddFightBack_Value grants the bonus only to the owner.
        AddTarget(Target, pef, pos, true, false);
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);

        return true;
    }

    public override float GetAddFightBack_Value(Unit ut)
    {
        if (ut == Owner)
            return fIncRate;
        else
            return 0.0f;
    }
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // Any registered unit other than the owner has its hit rerouted: 100 damage with
        // fDamageRate 0.7 reaches the owner as 70, and the victim's damage becomes 0. The flags
        // are copied into locals because the owner's TakeDamage takes them by ref. PostTakeDamage
        // runs only when the hit is not direct.
        if (Victim != Owner)
        {
            float fTempDamage = fDamage * fDamageRate;
            float fTempODamage = fOriDamage * fDamageRate;
            bool bCrt = IsCritical;
            bool bEvs = bEvasion;
            bool bPinet = bPiercing;
            Owner.TakeDamage(Attacker, ref fTempDamage, ref bCrt, ref bEvs, ref bPinet, sk, ref fTempODamage, 0, true );
            if (!isDirectly)
                Owner.PostTakeDamage(Attacker, fTempDamage, bCrt, bEvs, bPinet, sk, fTempODamage);
            fDamage = 0.0f;
        }

        return true;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            // Returns false while any unit on the owner's team already carries a buffer of this
            // skill type, so only one guard exists per team.
            if (ut.GetTeamIndex() == Owner.GetTeamIndex() &&
                ut.IsExistTypeInBuffers(this.GetType()))
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Picks the targetable unit with the lowest health fraction, skipping the owner, invincible
    /// units and units flagged isIceMan. Returns null when none qualify.
    /// </summary>
    private Unit FindTarget()
    {
        Unit targetUnit = null;
        float targetpercent = float.MaxValue;


        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner == ut) continue;
            if (CalculateGameManager.instance.GetCalculateGame().IsInvincible(ut) || ut.isIceMan) continue;

            if (Owner.IsCanTarget(ut, true, true, false, true, true))
            {
                float p = (float)(ut.GetHP() / ut.GetMaxHP());
                if (targetpercent > p)
                {
                    targetUnit = ut;
                    targetpercent = p;
                }
            }
        }

        return targetUnit;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner == ut) continue;
            if( CalculateGameManager.instance.GetCalculateGame().IsInvincible( ut ) || ut.isIceMan ) continue;

            if (Owner.IsCanTarget(ut, true, true, false, true, false))
            {
                // Units are checked in area order, and the first one at or below 0.5 decides: at
                // 30% or less the AI always casts, up to 50% it rolls IsInRandom, and later units
                // are not examined.
                float p = (float)(ut.GetHP() / ut.GetMaxHP());
                if (p <= 0.3f) return true;
                if (p <= 0.5f) return Utility.Math.IsInRandom(0.7f, 1.0f);
            }
        }

        return false;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut)) return false;

        if (ut == Target)
            TurnOnLinkEffect();

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        if (ut == Target)
        {
            TurnOffLinkEffect();
            Target = null;
        }
    }

    protected override void Tick()
    {
        // When the owner has died, every target is removed at once instead of waiting for the
        // duration.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            // Targets are dropped when their time is up or the unit has died. The index stays put
            // after a removal so the next entry is not skipped.
            if ((Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.isDied)
                && RemoveTarget(Targets[i].Target))
                continue;

            ++i;
        }
    }

    void TurnOnLinkEffect()
    {
        if(iEffectLink <= 0 ) return;

        effChain = Singleton<EffectPool>.instance.GetEffect(iEffectLink, Owner.gameObject, false, false, true);
        if (effChain != null)
        {
            effChain.PlayEffect(Vector3.zero);
            // The child textures and renderers are cached once here, so UpdateLinkEffect can
            // reposition them each frame without searching again.
            dragableTextures = effChain.GetComponentsInChildren<FX_DragableTexture>();
            dragableRenderers = effChain.GetComponentsInChildren<Renderer>();
        }
    }

    void TurnOffLinkEffect()
    {
        if (effChain != null)
        {
            effChain.TurnOffEffect(0.0f, false);
            effChain = null;
        }

        if (dragableTextures != null)
        {
            dragableTextures = null;
        }
    }

    void UpdateLinkEffect()
    {
        if (effChain == null || dragableTextures == null || Target == null || dragableRenderers == null) return;

        fOffset += Time.deltaTime;

        Vector3 v3Pos = Owner.GetCenterPosition();
        Vector3 v3Target = Target.GetCenterPosition() - v3Pos;
        // Each textured child is placed at the owner's center and rotated so its forward axis
        // points at the ally. Dist is set to the gap between the two units.
        Quaternion quat = Quaternion.FromToRotation(Vector3.forward, v3Target);

        float fDist = v3Target.magnitude;

        for (int i = 0; i < dragableTextures.Length; ++i )
        {
            if (dragableTextures[i].gameObject.activeSelf == false)
                dragableTextures[i].gameObject.SetActive(true);

            if (dragableTextures[i].cachedTransform == null)
                dragableTextures[i].cachedTransform = dragableTextures[i].transform;

            dragableTextures[i].cachedTransform.rotation = quat;
            dragableTextures[i].cachedTransform.position = v3Pos;
            
            dragableTextures[i].Dist = fDist;
        }

        for (int i = 0; i < dragableRenderers.Length; ++i)
        {
            // The texture repeats twice per unit of distance and scrolls 3 units per second of
            // fOffset: at a distance of 4 the scale is (8, 1), and at fOffset 2 the offset is (6,
            // 0).
            dragableRenderers[i].material.mainTextureScale = new Vector2(2.0f * fDist, 1.0f);
            dragableRenderers[i].material.mainTextureOffset = new Vector2(fOffset * 3.0f, 0.0f);
        }
    }

    protected override void Update()
    {
        UpdateLinkEffect();
    }
}
