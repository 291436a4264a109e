/*
 * Pulls the farthest enemy toward the owner with a chain effect, then hits it when the pull ends.
 * Action picks the farthest unit and does not call base.Action if there is none or it is already
 * dashing. Active calls PullTarget, which plays the chain and hit effects and makes the enemy dash
 * toward a point at the owner's reach. During the dash, DashProcess_Callback stretches the chain
 * from the bone, or from the owner's center, to the enemy. DashEnd_Callback applies the attack,
 * whose damage CalcSkillDamage scales by fDamageRate, and clears the effects, as SkillEnd also
 * does.
 */
using UnityEngine;
using LitJson;

public class Skill_PullingAndAttack : Skill
{
    static readonly string name_BoneName = "Bip001/Bip001 Prop1";
    static readonly string name_DamageRate = "PullingAndAttack_DamageRate";
    static readonly string name_PullSpeed = "PullingAndAttack_PullSpeed";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return (float)encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedPullSpeed = new CryptoFloat(name_PullSpeed, 0f);
    float fPullSpeed
    {
        get { return (float)encryptedPullSpeed.value; }
        set { encryptedPullSpeed.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: 150 gives a damage multiplier of 1.5.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fPullSpeed = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        int iTemp;
        if (int.TryParse(Res_Skill.Param3, out iTemp))
            iChainEffectIndex = iTemp;
        if (int.TryParse(Res_Skill.Param4, out iTemp))
            iEffectDamage = iTemp;

        // Param5 names a child of the owner's model to start the chain from. If FindChild finds
        // nothing, bone is null and the owner's center is used instead.
        if (!string.IsNullOrEmpty(Res_Skill.Param5))
            bone = Owner.model.transform.FindChild(Res_Skill.Param5);

        if (iChainEffectIndex > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iChainEffectIndex, 1);

        if (iEffectDamage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 1);
    }

    Unit enemy;
    int iChainEffectIndex;
    int iEffectDamage;
    Effect effDamage;
    Effect effChain;

    FX_DragableTexture[] dragableTextures;
    Renderer[] dragableRenderers;
    Transform bone;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
    }

    public override void Action()
    {
        enemy = GC.GetUnit_Far(Owner, false, true, true);
        // A unit already in a dash is not pulled. With enemy null, base.Action is not called.
        if (enemy != null && enemy.isDashing)
            enemy = null;

        if (enemy == null)
            return;

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return enemy;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // Activation still reports success without an enemy, but no pull happens.
        if (enemy == null)
            return true;

        PullTarget();

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        return true;
    }

    void DashEnd_Callback(Unit ut)
    {
        // ut is the unit that finished dashing, that is, the pulled enemy.
        GC.Attack(Owner, ut, this);

        ClearEffectFX();
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        Owner.canMove = false;
        Owner.canSearch = false;

        ClearEffectFX();
    }

    /// <summary>
    /// Each reference is nulled after use, so the second call, from DashEnd_Callback or SkillEnd,
    /// does nothing more.
    /// </summary>
    private void ClearEffectFX()
    {
        if (effChain != null)
        {
            effChain.TurnOffEffect(0f);
            effChain = null;
        }

        if(dragableTextures != null)
        {
            dragableTextures = null;
        }

        if (effDamage != null)
        {
            effDamage.TurnOffEffect(0f);
            effDamage = null;
        }

        dragableRenderers = null;
    }

    void DashProcess_Callback(Unit ut , float fDeltaTime)
    {
        // Both arrays are set only when PullTarget got a chain effect, and they are nulled by
        // ClearEffectFX.
        if (dragableTextures == null || dragableRenderers == null)
            return;

        Vector3 startPosition;      
        // Unity's implicit bool on a Transform is false for null and for destroyed objects.
        if (bone)
        {
            startPosition = bone.position;
        }
        else
        {
            startPosition = Owner.GetCenterPosition();
        }

        Vector3 diff = enemy.GetCenterPosition() - startPosition;

        // Turns the forward axis onto the start-to-enemy vector, so each chain texture points at
        // the enemy.
        Quaternion qua = Quaternion.FromToRotation(Vector3.forward, diff);        

        float fDist = diff.magnitude;
            
        for(int i=0; i<dragableTextures.Length; ++i)
        {
            if(!dragableTextures[i].gameObject.activeSelf)
            {
                dragableTextures[i].gameObject.SetActive(true);
            }

            if (dragableTextures[i].cachedTransform == null)
            {
                dragableTextures[i].cachedTransform = dragableTextures[i].transform;
            }

            dragableTextures[i].cachedTransform.rotation = qua;
            dragableTextures[i].cachedTransform.position = startPosition;
            dragableTextures[i].Dist = fDist;
        }

        for(int i=0; i<dragableRenderers.Length; ++i)
        {
            // Tiling grows with length, so the texture repeats instead of stretching: a distance
            // of 3 gives an X tiling of 6. Reading .material gives each renderer its own material
            // instance.
            dragableRenderers[i].material.mainTextureScale = new Vector2(2f * fDist, 1f);
        }
    }

    private void PullTarget()
    {
        // A dash the enemy is already in is ended so the pull can take its place.
        if (enemy.isDashing)
            enemy.DashEnd();

        effChain = Singleton<EffectPool>.instance.GetEffect(iChainEffectIndex, Owner.gameObject, false, false, true);
        if (effChain != null)
        {
            effChain.PlayEffect(Vector3.zero);
            dragableTextures = effChain.GetComponentsInChildren<FX_DragableTexture>();
            dragableRenderers = effChain.GetComponentsInChildren<Renderer>();
        }

        effDamage = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, enemy.gameObject, true, false, true);
        if (effDamage != null)
        {
            effDamage.PlayEffect(enemy.GetCenterPosition());
        }

        // v points from the enemy to the owner.
        Vector3 v = Owner.GetFeetPosition() - enemy.GetFeetPosition();

        // The enemy travels until it is attack range plus both radii away from the owner. For
        // example, distance 10, range 2 and radii 0.5 each give 7. If the enemy is already closer
        // than that, fPos is negative and the end point lies beyond the enemy, away from the
        // owner.
        float fPos = v.magnitude - (Owner.GetAttackRange() + Owner.GetRadius() + enemy.GetRadius());

        Vector3 endPos = enemy.GetFeetPosition() + v.normalized * fPos;
        Vector3 targetPos = Vector3.zero;

        const float findRange = 10f;
        // The end point moves to a position found within 10 units, when one exists.
        if (Owner.GetNearestPositionTarget(endPos, ref targetPos, findRange, true, true))
        {
            endPos = targetPos;
        }

        // If DashEncounter returns false, a zero value is shown on the enemy's damage HUD.
        if (!enemy.DashEncounter(Owner, endPos, 0, DashController.eCurveType.Basic, fPullSpeed, DashEnd_Callback, DashProcess_Callback))
            enemy.ShowDamageHUD(0f, false, false, true, true);
    }
}
