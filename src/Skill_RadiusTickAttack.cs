/*
 * Six Skill subclasses are defined here: a timed area damage skill, an area hit that applies a
 * stat debuff, a range aura that raises or lowers stats, a pooled summon skill, and two recovery
 * skills that trigger on deaths. Each one evaluates its Res_Skill parameter expressions at the
 * skill level in SetParameters and stores the results in CryptoFloat-backed properties,
 * multiplying percentage parameters by 0.01. The damage skills call GC.AttackRadius and scale each
 * hit in their CalcSkillDamage override. Lasting effects are kept as base-class targets, which the
 * overridden Tick methods add and expire. The stat getter overrides report each skill's modifier
 * for a unit.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class Skill_RadiusTickAttack : Skill {

    #region EncryptedProperty
        private static readonly string name_DamageRate = "RadiusTickAttack_DamageRate";
        private static readonly string name_DamageRadius = "RadiusTickAttack_DamageRadius";
        private static readonly string name_ForSeconds = "RadiusTickAttack_FS";
        private static readonly string name_TickSeconds = "RadiusTickAttack_TS";

        /// <summary>
        /// Every tuning value starts at 0 in a CryptoFloat and is read and written only through the
        /// private properties below, so damage, radius and duration stay at zero until
        /// SetParameters runs.
        /// </summary>
        private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
        private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
        private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
        private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);

        private float fDamageRate
        {
            set { encryptedDamageRate.value = value; }
            get { return encryptedDamageRate.value; }
        }

        private float fDamageRadius
        {
            set { encryptedDamageRadius.value = value; }
            get { return encryptedDamageRadius.value; }
        }

        private float fForSeconds
        {
            set { encryptedForSeconds.value = value; }
            get { return encryptedForSeconds.value; }
        }

        private float fTickSeconds
        {
            set { encryptedTickSeconds.value = value; }
            get { return encryptedTickSeconds.value; }
        }

    #endregion

    /// <summary>
    /// This default is kept when Param5 does not parse as an integer. A value of 0 or less turns
    /// off both the precache and the hit effect in CalcSkillDamage.
    /// </summary>
    private int iEffIndex_Damage = 2101;
    /// <summary>
    /// Holds -1 while no damage routine is timing. It is set to Time.time when TickDamageRoutinue
    /// begins counting.
    /// </summary>
    private float fStartTime = -1f;

    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage. An expression that evaluates to 150 gives fDamageRate 1.5, which
        // CalcSkillDamage passes on as the damage rate. Param2 to Param4 are used as raw radius
        // and seconds.
        this.fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        this.fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        this.fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        this.fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

        int n = 0;
		// If Param5 is empty or not an integer, TryParse fails and the default effect index stays.
		if (int.TryParse (Res_Skill.Param5, out n)) {
			iEffIndex_Damage = n;
		}

        if( iEffIndex_Damage > 0 ) {
            // One pooled instance of the hit effect is prepared ahead of the first hit.
            PrecacheEffect(iEffIndex_Damage, 1);
        }
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Both base tick intervals are overridden here. The damage timing of this skill runs in
        // its own coroutine, not in a Tick override.
        TickTime = 0.0f;
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
        {
            return false;
        }

        // After the base AI checks pass, AI use also depends on the result of
        // Utility.Math.IsInRandom(0.9f, 1.0f).
        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
        {
            return false;
        }

        // The skill is usable only if at least one unit in the current area passes
        // Owner.IsCanTarget with these flags. An empty area makes it unusable.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit unit = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(unit, false, true, false, true, false))
            {
                return true;
            }
        }

        return false;
    }

    public override void Action()
    {
        fStartTime = -1f; //코루틴은 end함수 불리기 전까지 사라지지 않으므로 lastskill때문일 수 도 있음
        base.Action();
    }

    public override bool Active()
    {
        if (base.Active() == false)
        {
            return false;
        }

        // The routine runs on this component, so damage keeps coming after Active has returned. It
        // starts only when base.Active succeeds.
        StartCoroutine(TickDamageRoutinue());

        return true;
    }

    /// <summary>
    /// Hits every valid unit within fDamageRadius of the owner's feet once per tick until
    /// fForSeconds have passed. The first yield delays the start by one frame. The attack comes
    /// before the time check, so at least one hit lands. With 0.5 s ticks and a 2 s duration, hits
    /// come at about 0.5, 1.0, 1.5, 2.0 and 2.5 s, because at 2.0 s the end is not strictly passed
    /// yet.
    /// </summary>
    private IEnumerator TickDamageRoutinue()
    {
        yield return null;

        // The tick interval is copied once, so a later change to fTickSeconds does not affect a
        // running routine. fForSeconds and fDamageRadius are read again on every pass.
        float fTickTime = fTickSeconds;
        
        fStartTime = Time.time;
        while (true)
        {
            yield return new WaitForSeconds(fTickTime);
            // The centre is read at each hit, so the damage area moves with the owner.
            GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);

            if (fStartTime + fForSeconds < Time.time)
            {
                break;
            }
        }
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        // The marker is cleared after base.SkillEnd so the next use starts from -1.
        fStartTime = -1f;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Runs once per damaged unit. It scales the incoming damage by the rate that
        // GetSkillDamageRate_AddedProperty derives from fDamageRate for this victim, and it
        // reports true in every case.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        if (iEffIndex_Damage > 0)
        {
            Effect attackEffect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
            // A null effect from the pool only skips the visual; the damage is still scaled.
            if (attackEffect != null)
            {
                attackEffect.PlayEffect(Victim.GetBip001Position());
            }
        }

        return true;
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////

public class Skill_Radiusdebuff : Skill
{
    #region EncryptedProperty
        private static readonly string name_DamageRate = "Radiusdebuff_DamageRate";
        private static readonly string name_DamageRadius = "Radiusdebuff_DamageRadius";
        private static readonly string name_ForSeconds = "Radiusdebuff_FS";
        private static readonly string name_TickSeconds = "Radiusdebuff_TS";

        private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
        private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
        private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
        private CryptoFloat encryptedDec = new CryptoFloat(name_TickSeconds, 0f);

        private float fDamageRate
        {
            set { encryptedDamageRate.value = value; }
            get { return encryptedDamageRate.value; }
        }

        private float fDamageRadius
        {
            set { encryptedDamageRadius.value = value; }
            get { return encryptedDamageRadius.value; }
        }

        private float fForSeconds
        {
            set { encryptedForSeconds.value = value; }
            get { return encryptedForSeconds.value; }
        }

        private float fDec
        {
            set { encryptedDec.value = value; }
            get { return encryptedDec.value; }
        }
    #endregion

    /// <summary>
    /// Defaults to 0, so without an integer Param6 there is no precache and no hit effect.
    /// </summary>
    private int iEffIndex_Damage;
    /// <summary>
    /// Selects which stat getter returns fDec. All the other getters return 0.
    /// </summary>
    private ResSkill.eStatType statType;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // The parameter order differs from Skill_RadiusTickAttack: Param1 is the radius, Param2
        // the damage percentage and Param3 the debuff duration in seconds.
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // A percentage turned into a reduction: an expression that gives 20 stores -0.2, which the
        // matching stat getter returns for each affected unit.
        fDec = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        statType = Utility.Game.ParseToEnum<ResSkill.eStatType>(Res_Skill.Param5, true);
        int n;
        if (int.TryParse(Res_Skill.Param6, out n))
        {
            iEffIndex_Damage = n;
        }
        if (iEffIndex_Damage > 0)
        {
            // Three instances of the hit effect are prepared, one more than the single instance in
            // the timed attack skill.
            PrecacheEffect(iEffIndex_Damage, 3);
        }
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
        {
            return false;
        }

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool Active()
    {
        if (base.Active() == false)
        {
            return false;
        }

        // A single radius hit on activation. The debuff is applied to each victim in
        // CalcSkillDamage, not here.
        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        if (iEffIndex_Damage > 0)
        {
            Effect attackEffect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
            if (attackEffect != null)
            {
                attackEffect.PlayEffect(Victim.GetBip001Position());
            }
        }

        Skill.EPlayEffectPosition effectPos = Skill.EPlayEffectPosition.AttachBone;
        // effectPos starts as AttachBone but is always overwritten by the out parameter of
        // GetBuffEffect.
        Effect effectBuff = Skill.GetBuffEffect(statType, Victim, out effectPos);
        
        // The victim becomes a tracked target with the stat effect attached. ChangeMaxHP is called
        // only when AddTarget reports true and the stat is MaxHP, so it runs after the entry
        // exists and GetAddMaxHP_Rating reports fDec.
        if( AddTarget(Victim, effectBuff, effectPos, true) == true ) {
			if (statType == ResSkill.eStatType.MaxHP) {
				Victim.ChangeMaxHP();
			}
		}

        return true;
    }
    /// <summary>
    /// Each stat getter returns fDec only for its own configured stat and 0 otherwise, so one
    /// instance of this skill changes one stat. HitRating goes through a Value getter, not a Rating
    /// one.
    /// </summary>
    public override float GetAddMaxHP_Rating(Unit ut)
    {
        if (statType == ResSkill.eStatType.MaxHP)
        {
            return fDec;
        }

        return 0f;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        if (statType == ResSkill.eStatType.Def)
        {
            return fDec;
        }

        return 0f;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        if (statType == ResSkill.eStatType.Atk)
        {
            return fDec;
        }

        return 0f;
    }

    public override float GetAddHitRate_Value(Unit ut)
    {
        if (statType == ResSkill.eStatType.HitRating)
        {
            return fDec;
        }

        return 0f;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (statType == ResSkill.eStatType.AtkSpd)
        {
            return fDec;
        }

        return 0f;
    }

    protected override void Tick()
    {
        // If the owner has died or is not spawned, every debuff is removed at once.
        if (Owner.isDied || !Owner.isSpawn)
        {
            RemoveAllTargets();
            return;
        }

        // i advances only when an entry is still live or RemoveTarget returns true; a false result
        // checks index i again. Example: an entry started at 10 s with fForSeconds 5 is removed on
        // the first Tick after 15 s.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (false == RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }

            ++i;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////

public class Skill_RangeBuffOrDebuff : Skill
{
    #region EncryptedProperty
        private static readonly string name_Radius = "Skill_RangeBuffOrDebuff";
        private static readonly string name_AttackPower = "Skill_RangeBuffOrDebuff_Atk";
        private static readonly string name_AttackSpeed = "Skill_RangeBuffOrDebuff_Atkspd";
        private static readonly string name_Defense = "Skill_RangeBuffOrDebuff_Def";
        private static readonly string name_HitRatingDebuff = "Skill_RangeBuffOrDebuff_HitDebuff";
        private static readonly string name_ResistDebuff = "Skill_RangeBuffOrDebuff_ResistDebuff";

        private CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
        private CryptoFloat encryptedAttackPower = new CryptoFloat(name_AttackPower, 0f);
        private CryptoFloat encryptedAttackSpeed = new CryptoFloat(name_AttackSpeed, 0f);
        private CryptoFloat encryptedDefense = new CryptoFloat(name_Defense, 0f);
        private CryptoFloat encryptedHitRatingDebuff = new CryptoFloat(name_HitRatingDebuff, 0f);
        private CryptoFloat encryptedResistDebuff = new CryptoFloat(name_ResistDebuff, 0f);

        private float fRadius
        {
            set { encryptedRadius.value = value; }
            get { return encryptedRadius.value; }
        }

        private float fAttackPowerRate
        {
            set { encryptedAttackPower.value = value; }
            get { return encryptedAttackPower.value; }
        }

        private float fAttackSpeedRate
        {
            set { encryptedAttackSpeed.value = value; }
            get { return encryptedAttackSpeed.value; }
        }

        private float fDefenseRate
        {
            set { encryptedDefense.value = value; }
            get { return encryptedDefense.value; }
        }

        private float fHitRatingDebuff
        {
            set { encryptedHitRatingDebuff.value = value; }
            get { return encryptedHitRatingDebuff.value; }
        }

        private float fResistDebuff
        {
            set { encryptedResistDebuff.value = value; }
            get { return encryptedResistDebuff.value; }
        }
    #endregion

    /// <summary>
    /// Set from Param7. A value of 0 makes isBuff true; any other value flips the sign of every
    /// stat getter.
    /// </summary>
    private int iDebuff;

    private bool isBuff
    {
        get { return iDebuff == 0; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 to Param6 are percentages. An expression that gives 15 stores 0.15, which the
        // attack power getter returns as +0.15 for a buff or -0.15 for a debuff.
        fAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fAttackSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fDefenseRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        fHitRatingDebuff = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
        fResistDebuff = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;
        // int.Parse throws a FormatException when Param7 is not an integer, unlike the TryParse
        // calls used elsewhere.
        iDebuff = int.Parse(Res_Skill.Param7);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // The aura is refreshed by the base tick using these intervals. TickTime_AutoAI is 0 here.
        TickTime = 0.5f;
        TickTime_AutoAI = 0.0f;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        if (isBuff)
        {
            return fAttackPowerRate;
        }

        return -fAttackPowerRate;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (isBuff)
        {
            return fAttackSpeedRate;
        }

        return -fAttackSpeedRate;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        if (isBuff)
        {
            return fDefenseRate;
        }

        return -fDefenseRate;
    }

    public override float GetAddHitRating_Debuff_Value(Unit ut)
    {
        if (isBuff)
        {
            return fHitRatingDebuff;
        }

        return -fHitRatingDebuff;
    }

    public override float GetAddResistDebuff_Value(Unit ut)
    {
        if (isBuff)
        {
            return fResistDebuff;
        }

        return -fResistDebuff;
    }

    protected override void Tick()
    {
        // When the owner dies, every unit loses the aura at once.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        // Matches the target list to the current area on each tick. Units already tracked are not
        // added again. Tracked units that fail either test are removed. Only units still listed in
        // the area are checked.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            TargetElement target = FindTarget(ut);
            bool isRemove = true;
            // isBuff is passed as IsCanTarget's second argument, so buff and debuff modes select
            // units differently. A unit must also be within fRadius of the owner's feet.
            if (Owner.IsCanTarget(ut, isBuff, true, false, true, false) && ut.IsInRadius(Owner.GetFeetPosition(), fRadius) )
            {
                if (target == null)
                {
                    AddTarget(ut, null, Skill.EPlayEffectPosition.Feet, false, false);
                }

                isRemove = false;
            }

            if (isRemove == true && target != null)
            {
                RemoveTarget(ut);
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////

public class Skill_RangeSummon : Skill
{
    private static readonly string name_ForSeconds = "RangeSummon_FS";
    private static readonly string name_Count = "RangeSummon_Count";
    private static readonly string name_SpawnRadius = "RangeSummon_SpawnRadius";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0f);
    private CryptoFloat encryptedSpawnRadius = new CryptoFloat(name_SpawnRadius, 0f);

    private float fForSeconds
    {
        set { encryptedForSeconds.value = value; }
        get { return encryptedForSeconds.value; }
    }

    /// <summary>
    /// The count is stored as a float and truncated by the cast when read.
    /// </summary>
    private int iCount
    {
        set { encryptedCount.value = value; }
        get { return (int)encryptedCount.value; }
    }

    private float fSpawnRadius
    {
        set { encryptedSpawnRadius.value = value; }
        get { return encryptedSpawnRadius.value; }
    }

    /// <summary>
    /// This default is kept when Param7 does not parse as an integer.
    /// </summary>
    private int iEffIndex_Spawn = 4034;
    private int iEffIndex_Disappear;
    private float fDelaySpawnTime;    //소환될 때 소환 delay
    /// <summary>
    /// The angle bounds, in degrees, give the window for the next random-zone spawn. They keep
    /// their values from one activation to the next.
    /// </summary>
    private float fMinAngle;
    private float fMaxAngle;
    private float fDeltaAngle;
    private int iAIType;
    private int iSummonIndex;
    /// <summary>
    /// Size of the summon pool. SetParameters recomputes it before it is used.
    /// </summary>
    private int iMaxCount = 3;

    /// <summary>
    /// Pool of summoned units that are not in use. DoSpawn takes the last one, EnterUnit removes it
    /// from the pool, and LeaveUnit puts it back.
    /// </summary>
    private System.Collections.Generic.List<Unit> utSummonList = new System.Collections.Generic.List<Unit>();
    
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fSpawnRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        iCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // int.Parse throws if Param4 or Param5 is not an integer.
        iSummonIndex = int.Parse(Res_Skill.Param4);
        iAIType = int.Parse(Res_Skill.Param5);

        float fv;
        // Parsed with the invariant culture so a decimal point reads the same under any locale. If
        // parsing fails, fDelaySpawnTime stays 0.
        if (float.TryParse(Res_Skill.Param6, NumberStyles.Float, CultureInfo.InvariantCulture, out fv))
        {
            fDelaySpawnTime = fv;
        }
        // The pool is sized for casts that overlap within one duration. With fForSeconds 10,
        // CoolTime 4 and iCount 2: Ceil(2.5) = 3, times 2 gives 6. Max keeps at least iCount, so
        // fForSeconds 0 still gives 2.
        iMaxCount = Mathf.Max((int)(Mathf.Ceil(fForSeconds / Res_Skill.CoolTime) * iCount), iCount);

        int n;
        if (int.TryParse(Res_Skill.Param7, out n))
        {
            iEffIndex_Spawn = n;
        }

        if (iEffIndex_Spawn > 0)
        {
            // Spawn and disappear effects are precached in the same number as the pool.
            PrecacheEffect(iEffIndex_Spawn, iMaxCount);
        }

        if ( int.TryParse(Res_Skill.Param8, out n) )
        {
            iEffIndex_Disappear = n;
        }

        if (iEffIndex_Disappear > 0)
        {
            PrecacheEffect(iEffIndex_Disappear, iMaxCount);
        }

        for (int i = 0; i < iMaxCount; ++i)
        {
            // Units are created at the origin, on the owner's team as minions, linked to the owner
            // and this skill. Spawn is called with false at once; Spawn(true) happens only in
            // DelaySpawn.
            Unit utSummon = GC.Spawn(iSummonIndex, this.Owner.GetTeamIndex(), ResCreature.eType.Minion, Vector3.zero, Quaternion.identity, Owner, this);
            
            utSummon.Spawn(false);
            utSummonList.Add(utSummon);
        }

		fMinAngle = 0f; 
		// With iCount 2, fMaxAngle is 360 / 4 = 90 and fDeltaAngle is 90, so the first window runs
		// from 0 to 90 degrees.
		fMaxAngle = 360f / (iCount * 2f);
		fDeltaAngle = fMaxAngle - fMinAngle;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
        {
            return false;
        }

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
        {
            return false;
        }

        // The skill cannot be used while every pooled unit is already out.
        if (this.utSummonList.Count <= 0)
        {
            return false;
        }
        return true;
    }

    public override bool Active()
    {
        if (base.Active() == false)
        {
            return false;
        }

        // The box stays null when there is no current trigger or the trigger has no BoxCollider.
        // This turns off random-zone placement in GetSpawnPosition.
        BoxCollider boxColider = null;
        if (GC.currentTrigger != null)
        {
            boxColider = GC.currentTrigger.GetComponent<BoxCollider>();
        }

        for (int i = 0; i < iCount; ++i)
        {
            // If the first spawn fails, Active returns false. A failure after that only stops the
            // loop, and activation still counts as done.
            if (this.DoSpawn(boxColider, this.fMinAngle, this.fMaxAngle) == false)
            {
                if (i == 0)
                {
                    return false;
                }

                break;
            }
			// After each spawn the window moves: the minimum by fDeltaAngle, the maximum by half
			// of it, both taken modulo 360 and swapped if reversed. From 0 to 90 with a delta of
			// 90, the next window is 90 to 135.
			fMinAngle = (fMinAngle + fDeltaAngle) % 360f;
			fMaxAngle = (fMaxAngle + fDeltaAngle * 0.5f ) % 360f;
			if( fMinAngle > fMaxAngle ){
				float temp = fMinAngle;
				fMinAngle = fMaxAngle;
				fMaxAngle = temp;
			}
		}

        return true;
    }

    private bool DoSpawn(BoxCollider boxColider, float InMinAngle, float InMaxAngle)
    {
        Unit utSummon = null;
        if (this.utSummonList.Count <= 0)
        {
            return false;
        }

        // The unit taken stays in the pool list here; it is removed in EnterUnit.
        utSummon = this.utSummonList[this.utSummonList.Count - 1];
        utSummon.SetPosition(this.GetSpawnPosition(boxColider, InMinAngle, InMaxAngle));
        this.AddTarget(utSummon, null, Skill.EPlayEffectPosition.Feet, true, false);

        return true;
    }

    private Vector3 GetSpawnPosition(BoxCollider boxColider, float InMinAngle, float InMaxAngle)
    {
        Unit nearTargetUnit = null;
        Vector3 spawnPos = Owner.GetFeetPosition();
        // Distance bounds are measured from the owner. With radius 1, attack range 2 and
        // fSpawnRadius 3, the distance falls between 3 and 6.
        float fMinRange = Owner.GetRadius() + Owner.GetAttackRange();
        float fMaxRange = fMinRange + fSpawnRadius;


        // The random distance is drawn on values scaled by 1000 and then scaled back, so the
        // bounds stay the same.
        float fRange = UnityEngine.Random.Range(fMinRange * 1000f, fMaxRange * 1000f);
        fRange *= 0.001f;

        // Zone placement needs both the RANGE_RANDOM_ZONE AI type and a box collider. In every
        // other case the unit is placed next to a chosen unit.
        if (iAIType == (int)ResSkill.eSummonAI.RANGE_RANDOM_ZONE && boxColider != null)
        {
			// A random angle inside the window is converted from degrees to radians, and the point
			// is offset on the XZ plane by the random distance.
			float angle = 0.017453292f * UnityEngine.Random.Range( InMinAngle, InMaxAngle );
			spawnPos.x += Mathf.Cos( angle ) * fRange;
			spawnPos.z += Mathf.Sin( angle ) * fRange;

            if (boxColider != null)
            {
                // The point is clamped into the bounds of the trigger box.
                spawnPos = boxColider.ClosestPointOnBounds(spawnPos);
            }

            Vector3 nearesPos = new Vector3();
            float RANGE_PATH_TO_POS = 10.0f;
            // The point snaps to a nearest position found within 10 units. If none is found, the
            // clamped point is kept.
            if (Owner.GetNearestPositionTarget(spawnPos, ref nearesPos, RANGE_PATH_TO_POS, true, false))
            {
                spawnPos = nearesPos;
            }
            
        }
        else
        {
            // The AI type decides which enemy the summon appears beside. Any other type,
            // RANGE_TARGET_LOW_HP included, uses the lowest max HP search.
            switch (iAIType)
            {
                case (int)ResSkill.eSummonAI.RANGE_TARGET_ATTACK_POWER:
                    nearTargetUnit = GC.FindTarget_HighestAttackPower(Owner, false, true);
                    break;

                case (int)ResSkill.eSummonAI.RANGE_TARGET_LOW_DEF:
                    nearTargetUnit = GC.FindTarget_LowestDef(Owner, false, true);
                    break;

                default:
                    nearTargetUnit = GC.FindTarget_LowestMaxHP(Owner, false, true);
                    break;
            }

            if (nearTargetUnit == null)
            {
                // With no unit found, the summon is placed beside the owner.
                nearTargetUnit = Owner;
            }

            spawnPos = nearTargetUnit.GetFeetPosition();
            if (iAIType == (int)ResSkill.eSummonAI.RANGE_TARGET_LOW_HP)
            {
                spawnPos += nearTargetUnit.tr.right * 0.5f;
            }

            Vector3 nearesPos = new Vector3();
            float RANGE_PATH_TO_POS = 10.0f;
            if (Owner.GetNearestPositionTarget(spawnPos, ref nearesPos, RANGE_PATH_TO_POS, true, true))
            {
                spawnPos = nearesPos;
            }
            else
            {
                // When no nearest position is found, the summon goes half a unit to the right of
                // the chosen unit's feet, whatever the AI type.
                spawnPos = nearTargetUnit.GetFeetPosition() + nearTargetUnit.tr.right * 0.5f;
            }
        }

        // The final position is raised 0.2 units on Y.
        spawnPos.y += 0.2f;

        return spawnPos;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
        {
            return false;
        }

        // When the base accepts the unit, its delayed appearance starts and the unit is taken out
        // of the free pool.
        IEnumerator coroutine = DelaySpawn(ut);
        StopCoroutine(coroutine);
        StartCoroutine(coroutine);

        utSummonList.Remove(ut);
        return true;
    }

    /// <summary>
    /// Plays the spawn effect at the position DoSpawn set, waits fDelaySpawnTime, then resets the
    /// scale and spawns the unit. HP is restored to full so a reused unit does not keep damage from
    /// an earlier summon.
    /// </summary>
    private IEnumerator DelaySpawn(Unit ut)
    {
		if (iEffIndex_Spawn > 0) {
			Effect eff = Singleton<EffectPool>.instance.GetEffect (iEffIndex_Spawn, Owner.thisGameObject, false, false, false);
			if (eff != null) {
				eff.PlayEffect (ut.GetFeetPosition ());
			}
		}

        yield return new WaitForSeconds(fDelaySpawnTime);

        ut.ResetScale();
        ut.Spawn(true);
        ut.SetHP(ut.GetMaxHP());
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Unity cannot start a coroutine on an inactive GameObject, so in that case the unit is
        // despawned at once with no shrink. In either case it goes back to the pool.
        if (!gameObject.activeSelf)
        {
            ut.Spawn(false);
        }
        else
        {
            IEnumerator coroutine = this.DelayDisappear(ut);
            StopCoroutine(coroutine);
            StartCoroutine(coroutine);
        }

        utSummonList.Add(ut);
    }

    /// <summary>
    /// Plays the disappear effect and shrinks the unit to 0.01 scale. After Unit.BlendScaleLength
    /// it despawns the unit. DelaySpawn calls ResetScale before the unit is used again.
    /// </summary>
    private IEnumerator DelayDisappear(Unit ut)
    {
		if (iEffIndex_Disappear > 0) {
			Effect eff = Singleton<EffectPool>.instance.GetEffect (iEffIndex_Disappear, ut.thisGameObject, true, false, true, 0.5f, 0f);
			if (eff != null) {
				eff.PlayEffect (ut.GetFeetPosition ());
			}
		}

        ut.TransformScale(0.01f);
        yield return new WaitForSeconds(Unit.BlendScaleLength);

        ut.Spawn(false);
    }

    protected override void Tick()
    {
        // If the owner has died, all summons are removed, but only when some are still tracked.
        if (Owner.isDied && Targets.Count > 0)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            // A summon expires once GetSummonTime(fForSeconds) seconds have passed since its
            // StartTime. The index moves as in the debuff Tick.
            if (Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time)
            {
                if (false == RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }

            ++i;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////

public class Skill_RecoveryByAllydied : Skill
{
    #region EncryptedProperty
    private static readonly string name_MaxHPRate = "Skill_RecoveryByAllydied_MaxHPRate";
    private static readonly string name_ManaDrainVal = "Skill_RecoveryByAllydied_ManaDrainVal";

    private CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_MaxHPRate, 0f);
    private CryptoFloat encryptedManaDrainVal = new CryptoFloat(name_ManaDrainVal, 0f);

    protected float fIncMaxHPRate
    {
        set { encryptedMaxHPRate.value = value; }
        get { return encryptedMaxHPRate.value; }
    }

    protected float fIncManaDrainVal
    {
        set { encryptedManaDrainVal.value = value; }
        get { return encryptedManaDrainVal.value; }
    }
    #endregion

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a flat mana amount. Param2 is a percentage of max HP.
        fIncManaDrainVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fIncMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;
    }

    /// <summary>
    /// Activation does nothing. The skill's work is set up in StartSkill and runs from the death
    /// callback.
    /// </summary>
    public override void Action()
    {

    }

    public override bool IsUsable()
    {
        // Always usable; the base checks are not consulted.
        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true, false);
        // The owner is added as a target and DiedCallback is subscribed to every unit death
        // reported by GC.
        GC.UnitDiedCallbacks += DiedCallback;
    }

    public override void DisableSkill()
    {
        // Unsubscribes only while bIsDisable is false; this is checked before base.DisableSkill
        // runs.
        if (!bIsDisable)
        {
            GC.UnitDiedCallbacks -= DiedCallback;
        }

        base.DisableSkill();
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    private void DiedCallback(Unit ut)
    {
        // Ignores the owner's own death and any death while the owner is dead.
        if (Owner == ut || Owner.isDied)
        {
            return;
        }

        // A summoned unit counts only when isFirend is set.
        if (ut.isSummon && !ut.isFirend)
        {
            return;
        }

        if (Owner.GetTeamIndex() != ut.GetTeamIndex())
        {
            return;
        }

        Owner.AddMana(fIncManaDrainVal, this);

        // Mana is added even when the heal is zero. With MaxHP 2000 and Param2 at 5, the rate is
        // 0.05 and the heal is 100. A rate of zero or less skips both the heal and its effect.
        double val = Owner.GetMaxHP() * fIncMaxHPRate;
        if (val > 0.0)
        {
            GC.Heal(Owner, Owner, val, this, null);
            Skill.EPlayEffectPosition posType;
            Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out posType);
            if (eff != null)
            {
                eff.PlayEffect(Owner, posType);
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////

public class Skill_RecoveryByKill : Skill
{
    #region EncryptedProperty
        private static readonly string name_MaxHPRate = "Skill_ACriticalDebuff_MaxHPRate";
        private static readonly string name_ManaDrainVal = "Skill_ACriticalDebuff_ManaDrainVal";

        private CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_MaxHPRate, 0f);
        private CryptoFloat encryptedManaDrainVal = new CryptoFloat(name_ManaDrainVal, 0f);


        protected float fIncMaxHPRate
        {
            set { encryptedMaxHPRate.value = value; }
            get { return encryptedMaxHPRate.value; }
        }
        
        protected float fIncManaDrainVal
        {
            set { encryptedManaDrainVal.value = value; }
            get { return encryptedManaDrainVal.value; }
        }
    #endregion

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fIncManaDrainVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fIncMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // A one-second tick keeps the target list below up to date.
        TickTime = 1.0f;
        TickTime_AutoAI = 0.0f;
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

    protected override void StartSkill()
    {
        // Only the owner is added here. Recovery comes from the PostDied override, not from a
        // death subscription.
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true, false);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        if (Owner.isDied)
        {
            return;
        }

        // Rewards only kills by the owner itself, and only when the victim is marked as dead.
        if (Victim.isDied && Attacker == Owner)
        {
            Owner.AddMana(fIncManaDrainVal, this);

            // Uses the same formula as the ally-death skill: MaxHP 2000 with a 0.05 rate heals
            // 100. Mana is granted even when the heal is skipped.
            double val = Owner.GetMaxHP() * fIncMaxHPRate;
            if (val > 0.0)
            {
				GC.Heal(Owner, Owner, val, this, null);
                Skill.EPlayEffectPosition posType;
                Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Owner, out posType);
                if (eff != null)
                {
                    eff.PlayEffect(Owner, posType);
                }
            }
        }
    }

    protected override void Tick()
    {
        // When the owner dies, all tracked units are removed.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            // Area units that pass IsCanTarget with these flags are tracked, and added only if not
            // already present. Tracked units that fail are removed.
            if (Owner.IsCanTarget(ut, false, true, false, true, true))
            {
                TargetElement target = FindTarget(ut);

                if (target == null)
                {
                    AddTarget(ut, null, Skill.EPlayEffectPosition.Feet, false, false);
                }
            }
            else
            {
                TargetElement target = FindTarget(ut);
                if (target != null)
                {
                    RemoveTarget(ut);
                }
            }
        }
    }
}
