/*
 * Area skill that, on activation, takes every unit the owner can target in the current area, then
 * deals level-scaled damage split evenly among them every fTickSeconds while bouncing a bullet
 * from one target to the next in a ring. The coroutine stops once Targets is empty; Tick empties
 * it when the owner dies or fForSeconds after fStartTime. Action clears fStartTime, Active sets
 * it, and UpdateChainLink with Projectile_Callback keeps the chain moving target by target.
 */
using UnityEngine;

public  class Skill_HyperStrom : Skill
{
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedTickDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);

    private static readonly string name_ForSeconds      = "HyperStrom_FS";
    private static readonly string name_DamageRate      = "HyperStrom_TickDamageRate";
    private static readonly string name_TickSeconds     = "HyperStrom_TS";

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    private float fTickDamageRate
    {
        get { return encryptedTickDamageRate.value; }
        set { encryptedTickDamageRate.value = value; }
    }
    private float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }

    /// <summary>
    /// Time of the last activation, or -1 after Action and after Tick ends a run.
    /// </summary>
    float fStartTime = -1;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds     = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        fTickDamageRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
        fTickSeconds    = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel));
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.3f;
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable()) return false;

        // Usable only when at least one unit in the current area can be targeted; otherwise Active
        // would start a run with nothing to hit.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit CurTarget = GC.GetCurrentAreaUnit(i);
       
            if( Owner.IsCanTarget(CurTarget) == true )
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
        {
            return false;
        }
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    override public void Action()
    {
        fStartTime = -1f;
        base.Action();
    }
    
    public override bool Active()
    {
        if (!base.Active()) { return false; }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit CurTarget = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(CurTarget) == true)
            {
                AddTarget(CurTarget);
            }
        }

        fStartTime = Time.time;
        StartCoroutine(TickDamageRoutinue());
        
        // Each target starts one chain link, so N targets start N links.
        for (int i = 0; i < Targets.Count; ++i)
        {
            UpdateChainLink( Targets[i].Target );
        }

        return true;
    }

    System.Collections.IEnumerator TickDamageRoutinue()
    {
        // 처음 적용을 미뤄 연발한다는 느낌을 줌.
        yield return null;

        // The interval is read once, so a SetParameters call during a run does not change it.
        float fTickTime = fTickSeconds;

        // 가비지가 생길 수 있으니 미리 선언해놓고 재활용 함.
        float fD = 0;
        float fOrigD = 0f;
        bool bTempCrit = false;
        bool bTempPiercing = false;
        bool bTempEvasion = false;

        while (true)
        {
            if (Targets.Count <= 0)
            {
                break;
            }

            // The tick rate is shared: with 0.6 and three targets each takes 0.2 of GetDoT, and if
            // one dies mid-loop the other two take 0.3.
            float fShardDamageRate = fTickDamageRate / Targets.Count;

            // 지지직 데미지 처리
            for (int i = 0; i < Targets.Count; )
            {
                Unit ut = Targets[i].Target;

                if (Targets[i].Target.isDied == true)
                {
                    // No increment after removal; the next entry has moved into slot i.
                    RemoveTarget(Targets[i].Target);

                    // 개체가 적어져서 영역 데미지가 달라졌으니 변경해줌.
                    if (Targets.Count > 0)
                    {
                        fShardDamageRate = fTickDamageRate / Targets.Count;
                    }
                }
                else
                {
                    fD = GC.GetDoT(Owner, Targets[i].Target) * fShardDamageRate;

                    fOrigD = fD;    // 정정 전 원본 데미지값을 넘겨준다.
                    bTempCrit = false;
                    bTempPiercing = false;
                    bTempEvasion = false;
                    // 원본이 자기 자신이므로 isDirectly 를 true 로
                    Targets[i].Target.TakeDamage(Owner, ref fD, ref bTempCrit, ref bTempEvasion, ref bTempPiercing, this, ref fOrigD, 0, true);

                    // The step comes from SmartIterator for this unit instead of a plain
                    // increment.
                    i += SmartIterator(ut);
                }
            }

            yield return new WaitForSeconds(fTickTime);
        }
    }

    override protected void Tick()
    {
        if (Owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }


        // Example: started at 20 with fForSeconds 8, the run ends on the first Tick after 28, and
        // the coroutine exits at its next wake because Targets is empty.
        if (Targets.Count > 0 && fStartTime + fForSeconds < Time.time )
        {
            RemoveAllTargets();
            fStartTime = -1f;
            return;
        }
    }

    void Projectile_Callback(Unit Owner, Unit Target)
    {
        UpdateChainLink(Target);
    }

    /// <summary>
    /// The parameter is the unit the link starts from, not the skill's owner field, which it
    /// shadows.
    /// </summary>
    private void UpdateChainLink(Unit Owner)
    {
        if (Targets.Count > 1)
        {
            // The next unit in list order receives the link, wrapping around: with 3 targets, the
            // one at index 2 sends to index 0. Its arrival runs Projectile_Callback, which starts
            // the next link from there.
            int iTargetIdx = (FindTargetIndex(Owner) + 1) % Targets.Count;
            Unit TargetUt = Targets[iTargetIdx].Target;

            if (Res_Skill.BulletResID > 0)
            {
                Projectile AppliedProjectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);

                AppliedProjectile.Play( Owner
                                        , Targets[iTargetIdx].Target
                                        , Owner.GetSkillEventBoneLocation(0)
                                        , this
                                        , Projectile.EDamageType.Callback
                                        , 0f
                                        , 0f
                                        , 1f
                                        , Projectile_Callback
                                        , 0.0f);
            }
            else
            {
                // Without a bullet the link is a single direct attack and no callback follows, so
                // the chain does not continue.
                GC.Attack(Owner, TargetUt, this);
            }
        }
        else if (Targets.Count == 1)
        {
            if (Res_Skill.BulletResID > 0)
            {
                Projectile AppliedProjectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);

                // A lone target sends the bullet to itself, so the callback keeps the chain going
                // while it is the only one.
                AppliedProjectile.Play( Owner
                                        , Owner
                                        , Owner.GetSkillEventBoneLocation(0)
                                        , this
                                        , Projectile.EDamageType.Callback
                                        , 0f
                                        , 0f
                                        , 1f
                                        , Projectile_Callback
                                        , 0.0f);
            }
        }
        else
        {

        }
    }
}
