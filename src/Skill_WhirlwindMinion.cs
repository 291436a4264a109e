/*
 * A whirlwind skill for a summoned minion: once started it attaches a spinning effect to the
 * minion, moves the minion in circles around a chosen enemy, and deals area damage around itself
 * at the summoner's attack-speed interval until its duration ends. Action or SkillAction sets the
 * duration and calls Active, which adds the owner as the skill's first target and picks a move
 * target. Tick then drives the damage and retargeting, while Update moves the minion every frame
 * toward a point one unit from MoveTargetUnit. ClearData resets this shared state, and LeaveUnit
 * also ends the minion's life.
 */
using UnityEngine;
using System.Globalization;

public class Skill_WhirlwindMinion : Skill {

    static readonly string name_DamageRate		= "DamageRate_WM";
    static readonly string name_StayTick 		= "StayTick_WM";
    static readonly string name_Distance 		= "Distance_WM";
    static readonly string name_AtkPowerConst   = "AtkPowerConst_WM";
    static readonly string name_RealDamageRate  = "RealDamageRate_WM";

   
    CryptoFloat     encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
    protected float fDamageRate {
        get { return encryptedDamageRate.value;  }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat     encryptedStayTick = new CryptoFloat( name_StayTick, 0);
    protected float fStayTick {
        get { return encryptedStayTick.value;    }
        set { encryptedStayTick.value = value;   }
    }

    CryptoFloat     encryptedDistance = new CryptoFloat(name_Distance, 0);
    private float fDistance {
        get { return encryptedDistance.value;  }
        set { encryptedDistance.value = value; }
    }

    /// <summary>
    /// Degrees per second passed to RotateAround; at 500 and a 60 fps frame (deltaTime about
    /// 0.0167) the offset turns about 8.3 degrees per frame.
    /// </summary>
    private float RotateSpeed = 500.0f;

    private float MoveSpeed = 15.0f;

    CryptoFloat     encryptedAtkPowerConst          = new CryptoFloat(name_AtkPowerConst, 0);
    private float fAtkPowerConst { 
        get { return encryptedAtkPowerConst.value;    }
        set { encryptedAtkPowerConst.value = value;   }
    }

    CryptoFloat     encryptedRealDamageRate = new CryptoFloat(name_RealDamageRate, 0.0f);
    float fRealDamageRate {
        get { return encryptedRealDamageRate.value; }
        set { encryptedRealDamageRate.value = value; }
    }

    const int FX_WhirlIndex = 3520;

    /// <summary>
    /// Enemy the minion circles in Update; it stays null until FindMoveTarget runs, and Update does
    /// nothing while it is null.
    /// </summary>
    Unit MoveTargetUnit = null;

    Effect FX_Whirl = null;

    /// <summary>
    /// How long the whirl lasts in seconds: the marionette's lifetime if the owner is one,
    /// otherwise 20. Tick ends the skill when the first target's StartTime plus this value has
    /// passed.
    /// </summary>
    float fForSeconds = 0.0f; 

    float CheckStayTick = 0.0f; // 타겟을 찾은경우 바로 갱신하지 않고 일정 시간 후에 새로운 타겟을 찾겠금 한다 . for performance

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC,fSkillLevel);

        TickTime = 0.1f;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: an evaluated 50 gives a rate of 0.5.
        fDamageRate  = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel*1.0f))*0.01f;
        fStayTick    = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel*1.0f));
        fDistance    = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel*1.0f));

        /// 자신의 중심으로 빠르게 회전하는 속도 
        if( !float.TryParse(Res_Skill.Param4, NumberStyles.Float, CultureInfo.InvariantCulture, out RotateSpeed )) {
            RotateSpeed = 500.0f;
        }

        /// 가장 가까운 타겟으로 이동하는 속도 
        if( !float.TryParse(Res_Skill.Param5, NumberStyles.Float, CultureInfo.InvariantCulture, out MoveSpeed )) {
            // TryParse writes 0 to the out field on failure, so this fallback of 10 replaces the
            // field's initial 15; after this method MoveSpeed is either Param5 or 10.
            MoveSpeed = 10.0f;
        }

        fAtkPowerConst = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6,fSkillLevel* 1.0f));

        EffectPool.instance.ForcePrecache(FX_WhirlIndex, 1);
    }

    /// <summary>
    /// Returns the minion itself, although StartSkill and Tick take stats from the minion's own
    /// owner when it has one.
    /// </summary>
    public override Unit GetRealOwner()
    {
        return Owner;
    }

    protected override void StartSkill()
    {
        Unit owner = (Owner.GetOwner() != null)?Owner.GetOwner():Owner;

        // Scales the damage rate by the summoner's attack speed over Param6; for example 0.5 *
        // (1.2 / 1.0) gives 0.6, which CalcSkillDamage later applies.
        fRealDamageRate = fDamageRate * (owner.stat.AttackSpeed / fAtkPowerConst);

    }

    public override void Action()
    {
        
        // Ends any skill the owner is running and clears old target and effect state before a new
        // whirl starts.
        Owner.SkillEnd();

        ClearData();
        
        StartTime = Time.time;
        PlayShakeCamera(ResSkill.eShakeType.Action);
        if (!string.IsNullOrEmpty(AniName))
        {
            SkillAction(AniName);
        }
        else
        {
            fForSeconds = (Owner is Minion_Marionette) ? ((Minion_Marionette)Owner).fLifeTime : 20.0f;
            Active();
        }
    }

    protected override void SkillAction(string AniName) {

        Minion_Marionette mm = Owner as Minion_Marionette;
        if (mm != null) {
            fForSeconds = mm.fLifeTime;
        } else {
            fForSeconds = 20.0f;
        }
        
        // Loops the animation one second longer than the whirl, so it does not stop before Tick
        // ends the skill.
        Owner.SkillMovingLoopAction( AniName, this, fForSeconds + 1.0f );
        Active();
    }

    /// <summary>
    /// Returning false means the AI never chooses this skill by itself.
    /// </summary>
    public override bool IsUsableAI()
    {
        return false;
    }

    public override void LeaveUnit( Unit ut )
    {
        base.LeaveUnit(ut);

        ClearData();


        Minion_Marionette mm = Owner as Minion_Marionette;
        // Leaving the skill ends a marionette owner's life, so the minion does not outlast its
        // whirl.
        if (mm != null) mm.EndLife();
    }

    /// 스킬이 끝났을때 데이터를 클리어한다 .
    private void ClearData()
    {
        MoveTargetUnit =null;
        CheckStayTick   = 0.0f;

        if( FX_Whirl != null )
        {
            // Turns off the whirl effect and drops the reference, so a later Active creates a new
            // one.
            FX_Whirl.TurnOffEffect(0.0f, false);
            FX_Whirl = null;
        }

        // Stops any orbit movement that Update left the owner in.
        Owner.MoveStop(true);
    }


    public override bool Active()
    {
         if (!string.IsNullOrEmpty(Res_Skill.Sound_Active))
        {
            SoundManager.instance.Active(Owner.gameObject, Res_Skill.Sound_Active, eSoundType.Sounds);
        }
        PlayShakeCamera(ResSkill.eShakeType.Active);
        // Adds the owner itself as a target; Tick uses that entry's StartTime for the duration and
        // its position as the centre of each damage area.
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);

        // The effect is created for fForSeconds, matching the duration Tick enforces.
        FX_Whirl = EffectPool.instance.GetEffect( FX_WhirlIndex, Owner.thisGameObject, true, false, true, 0.0f, fForSeconds );
        if( FX_Whirl != null ) 
        {
            FX_Whirl.PlayEffect( Owner.GetFeetPosition() );
        }

        FindMoveTarget();


        return true;
    }

    private void FindMoveTarget()
    {
        // While the stay timer runs and the current target is alive, the search is skipped.
        if( CheckStayTick > Time.time && MoveTargetUnit != null && MoveTargetUnit.isDied == false ) {
            return ;
        }

        /// 타겟이 없는 경우 탐색 
        if( MoveTargetUnit == null ) {
            // With no current target the controller's choice is used; the nearest-unit scan below
            // only runs once a target already exists.
            MoveTargetUnit = GC.FindBestTarget(Owner);
        } else {

            // Only units closer than 9999 are considered; if no other targetable unit is found,
            // nearestUnit stays the current target.
            float minDist = 9999.0f;
            Unit nearestUnit = MoveTargetUnit;

            for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i ) {

                Unit ut = GC.GetCurrentAreaUnit(i);

                if( Owner.IsCanTarget(ut) == false ) 
                    continue;

                // The current target is skipped, so each search after the first moves to a
                // different nearby unit when one exists.
                if( ut == MoveTargetUnit ) 
                    continue;

                float fDist = Vector3.Distance( ut.GetFeetPosition(), Owner.GetFeetPosition() );
                if( fDist <  minDist ) {
                    nearestUnit = ut;
                    minDist = fDist;
                }
            }

            MoveTargetUnit = nearestUnit;
        }

        /// 타겟을 찾았으니 스테이 타임동안은 타겟탐색로직을 실행하지 않는다 
        CheckStayTick = fStayTick + Time.time;
    }

    /// <summary>
    /// Multiplies the incoming damage by the rate computed in StartSkill, adjusted per victim by
    /// GetSkillDamageRate_AddedProperty.
    /// </summary>
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fRealDamageRate, out iStep);

        return true;
    }

    protected override void Tick()
    {
        // Death of the minion or leaving the BattleBegin state removes all targets at once.
        if( Owner.isDied ||  (GameController.gc!=null && GameController.gc.battleState != GameController.BattleState.BattleBegin) )
        {
            RemoveAllTargets();
            return;
        }

        // Targets[0] is the owner entry added in Active, so its StartTime marks when the whirl
        // began.
        if( Targets.Count > 0 &&  Targets[0].StartTime + fForSeconds < Time.time ) {
            RemoveAllTargets();
            return ;
        }

        for(int i=0; i < Targets.Count; )
        {
            Unit owner = (Owner.GetOwner() != null)?Owner.GetOwner():Owner;

            float fAtkSpeed = CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed(owner);
            // TickTime is advanced by the interval rather than set to now, so a late tick is made
            // up on the following ticks; with an interval of 0.5 and TickTime 10, attacks fall at
            // 10.5, 11, 11.5.
            if (Targets[i].TickTime + fAtkSpeed <= Time.time)
            {
                /* ****************공격처리부분*******************/
                Targets[i].TickTime     += fAtkSpeed;
                Unit Target = Targets[i].Target;
                // Hits every unit within fDistance of the target's position; for the owner entry
                // this is a circle around the orbiting minion.
                GC.AttackRadius(owner, this, Targets[i].Target.tr.position, fDistance);

                // When SmartIterator returns 0, i is not advanced, so the same index is checked
                // again on the next pass.
                if( SmartIterator(Target) == 0 )
                    continue;
            }

            // Called on each pass of the loop, but the stay timer keeps it from searching more
            // often than once per fStayTick.
            FindMoveTarget();
            ++i;
        }
    }

    void Update()
    {
        if( Owner == null || MoveTargetUnit == null ) {
            return ;
        }

        // No orbit movement is applied while the owner is dashing.
        if( Owner.isDashing ) {
            return ;
        }

        // Only the direction of the result from the target is used below, so the point moved
        // toward always lies one unit from the target at the target's height.
        Vector3 newPos = RotateAround(Owner.tr, MoveTargetUnit.tr.position, Vector3.up, RotateSpeed * Time.deltaTime);

        /// 목표몹의 원형 궤도로 이동한다 
        Vector3 finalPos = (newPos - MoveTargetUnit.tr.position).normalized + MoveTargetUnit.tr.position;
        finalPos.y = MoveTargetUnit.tr.position.y;
        // MoveTowards caps each frame's step at MoveSpeed * deltaTime, so the minion slides toward
        // the orbit point instead of jumping there.
        Owner.tr.position = Vector3.MoveTowards( Owner.tr.position, finalPos, Time.deltaTime * MoveSpeed );
    }

    /// <summary>
    /// Rotates the offset of tr from center by angle degrees about axis, turns tr by the same
    /// rotation, and returns tr's position plus the rotated offset.
    /// </summary>
    Vector3 RotateAround(Transform tr, Vector3 center, Vector3 axis, float angle) {

        Quaternion rot = Quaternion.AngleAxis(angle, axis);
        // 타겟으로부터 나의 상대 위치
        Vector3 relPos = tr.position - center;
        relPos = rot * relPos;

        tr.rotation = tr.rotation * rot;
        
        return tr.position + relPos;
    }
}
