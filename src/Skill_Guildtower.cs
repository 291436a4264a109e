using UnityEngine;
using Utility;

/// <summary>
/// 길드타워 ITO 버프 스킬
/// </summary>
public class Skill_Guildtower : Skill
{
    #region Skill

    #region Local Variables

    private static readonly string strDeckPointDivision = "Skill_Guildtower_strDeckPointDivision";
    private CryptoFloat encrypted_DeckPointDivision = new CryptoFloat(strDeckPointDivision, 0f);
    // 적군의 덱의 평균 전투력 / DeckPointDivision 만큼 ITO 보너스 포인트 추가 획득.  
    private float fDeckPointDivision
    {
        get { return this.encrypted_DeckPointDivision.value; }
        set { this.encrypted_DeckPointDivision.value = value; }
    }

    private static readonly string strDeckPointMax = "Skill_Guildtower_strDeckPointMax";
    private CryptoFloat encrypted_DeckPointMax = new CryptoFloat(strDeckPointMax, 0f);
    // 추가 획득할수 있는 ITO 최대 포인트
    private float fDeckPointMax
    {
        get { return this.encrypted_DeckPointMax.value; }
        set { this.encrypted_DeckPointMax.value = value; }
    }

    private static readonly string str3killRate = "Skill_Guildtower_str3killRate";
    private CryptoFloat encrypted_3killRate = new CryptoFloat(str3killRate, 0f);
    // 쓰러진 아군 영웅이 3명 이상일 경우 공격력 증가 비율
    private float f3killRate
    {
        get { return this.encrypted_3killRate.value; }
        set { this.encrypted_3killRate.value = value; }
    }

    private static readonly string str6killRate = "Skill_Guildtower_str6killRate";
    private CryptoFloat encrypted_6killRate = new CryptoFloat(str6killRate, 0f);
    // 쓰러진 아군 영웅이 6명 이상일 경우 공격력 증가 비율
    private float f6killRate
    {
        get { return this.encrypted_6killRate.value; }
        set { this.encrypted_6killRate.value = value; }
    }

    private static readonly string str9killRate = "Skill_Guildtower_str9killRate";
    private CryptoFloat encrypted_9killRate = new CryptoFloat(str9killRate, 0f);
    // 쓰러진 아군 영웅이 9명 이상일 경우 공격력 증가 비율
    private float f9killRate
    {
        get { return this.encrypted_9killRate.value; }
        set { this.encrypted_9killRate.value = value; }
    }

    private static readonly string strAddAttackPowerValue = "Skill_Guildtower_strAddAttackPowerValue";
    private CryptoFloat encrypted_AddAttackPowerValue = new CryptoFloat(strAddAttackPowerValue, 0f);
    // 공격력이 최대 몇 퍼센트 증가하는지
    private float fAddAttackPowerValue
    {
        get { return this.encrypted_AddAttackPowerValue.value; }
        set { this.encrypted_AddAttackPowerValue.value = value; }
    }

    private static readonly string strAddDefenseValue = "Skill_Guildtower_strAddDefenseValue";
    private CryptoFloat encrypted_AddDefenseValue = new CryptoFloat(strAddDefenseValue, 0f);
    // 방어력 최대 몇 퍼센트 증가하는지
    private float fAddDefenseValue
    {
        get { return this.encrypted_AddDefenseValue.value; }
        set { this.encrypted_AddDefenseValue.value = value; }
    }

    private static readonly string strAddMaxHPValue = "Skill_Guildtower_strAddMaxHPValue";
    private CryptoBigDoubleWithString encrypted_AddMaxHPValue = new CryptoBigDoubleWithString(strAddMaxHPValue);
    // 현재 체력이 최대 몇 퍼센트 증가하는지
    private double dAddMaxHPValue
    {
        get { return this.encrypted_AddMaxHPValue.value; }
        set { this.encrypted_AddMaxHPValue.value = value; }
    }

    private static readonly string strAddAttackPowerRate = "Skill_Guildtower_strAddAttackPowerRate";
    private CryptoFloat encrypted_AddAttackPowerRate = new CryptoFloat(strAddAttackPowerRate, 0f);
    // 쓰러진 아군 영웅의 수에 따라 공격력이 정해진 비율만큼 추가 증가
    private float fAddAttackPowerRate
    {
        get { return this.encrypted_AddAttackPowerRate.value; }
        set { this.encrypted_AddAttackPowerRate.value = value; }
    }
    #endregion

    #region local Methods

    /// <summary>
    /// 스킬 시작시 Init 후 OnStart 되기 전에 1번 호출
    /// </summary>
    /// <param name="InType"></param>
    /// <param name="strAnim"></param>
    /// <param name="InOwner"></param>
    /// <param name="InGC"></param>
    /// <param name="strResEffectEnter"></param>
    /// <param name="strResEffectEscape"></param>
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner,
        GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // SetTempParameter 에서 하면 Stat 이 비어있기 때문에 Init 시점에서만 스킬공식 계산.
        TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;
    }

    /// <summary>
    /// Init 에서 부른다.
    /// </summary>
    /// <param name="fSkillLevel"></param>
    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters(fSkillLevel);

        this.fDeckPointDivision = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        this.fDeckPointMax = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        this.f3killRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        this.f6killRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        this.f9killRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;

        float fAverageHeroPower = Singleton<AccountInfo>.instance.EnemyParty.iAvgHeroPower;

        // Multiplier taken from the enemy deck, capped at fDeckPointMax. With an average power of
        // 12000 and a divisor of 10000 it is 1.2, provided the cap is at least 1.2. A divisor of
        // zero gives Infinity here, so the result is just the cap.
        float fCurrentPoint = Mathf.Min(this.fDeckPointMax, fAverageHeroPower / this.fDeckPointDivision);

        // 최대 증가 비율
        this.fAddAttackPowerValue = Mathf.Max( 0f, this.Owner.stat.AttackPower*fCurrentPoint - this.Owner.stat.AttackPower);
        this.fAddDefenseValue = Mathf.Max(0f, this.Owner.stat.Defense * fCurrentPoint - this.Owner.stat.Defense);
        // Max HP is a double, so it is clamped by hand below instead of with Mathf.Max, which
        // would cut it to float precision.
        this.dAddMaxHPValue =  this.Owner.stat.MaxHP * fCurrentPoint - this.Owner.stat.MaxHP;
        if (this.dAddMaxHPValue < 0L)
        {
            this.dAddMaxHPValue = 0L;
        }

        // init 에서는 0.0f 로
        this.fAddAttackPowerRate = 0.0f;
    }

    public override void Action()
    {
    }

    /// <summary>
    /// 스킬을 사용할수 있는 상태인지
    /// </summary>
    /// <returns></returns>
    public override bool IsUsable()
    {
        return true;
    }
    #endregion

    #region Realtime Skill

    /// <summary>
    /// AI 용 스킬 사전 체크
    /// </summary>
    /// <returns></returns>
    public override bool IsUsableAI()
    {
        return true;
    }

    protected override void StartSkill()
    {
        // The owner is the only target, so every stat getter below applies to the caster alone.
        AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false );

        // The handler is removed in DisableSkill. Adding it again without removing it would
        // register it twice.
        GC.UnitDiedCallbacks += UnitDiedCallback;
    }

    public override void DisableSkill()
    {
        // The guard keeps the handler from being removed a second time when the skill is disabled
        // more than once.
        if ( !this.bIsDisable )
        {
            GC.UnitDiedCallbacks -= UnitDiedCallback;
        }

        base.DisableSkill();
    }

    private void UnitDiedCallback( Unit Ut )
    {
        // 죽은 시점을 찾아서 계산하면 되므로 Update 에서 하지 말고 죽을때 한번만 한다.
        int iLiveUnitCount = 0;

        // The count is rebuilt on every death instead of kept as a running total, so it always
        // matches the current area's units.
        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
        {
            Unit CheckUt = GC.GetCurrentAreaUnit( i );
            

            // 나와 같은 팀이 아니면 pass
            if ( CheckUt.GetRealTeamIndex() != Owner.GetRealTeamIndex() )
            {
                continue;
            }

            if ( CheckUt.isSummon )
            {
                continue;
            }

            // Only non-summon allies that have died at least once are counted.
            if ( CheckUt.iDiedCount < 1 )
            {
                continue;
            }

            ++iLiveUnitCount;
        }
            

        // 쓰러진 유닛 숫자에 따라 추가 비율 계산
        if (9 <= iLiveUnitCount)
        {
            this.fAddAttackPowerRate = f9killRate;
        }
        else if (6 <= iLiveUnitCount)
        {
            this.fAddAttackPowerRate = f6killRate;
        }
        else if (3 <= iLiveUnitCount)
        {
            this.fAddAttackPowerRate = f3killRate;
        }
        else
        {
            this.fAddAttackPowerRate = 0.0f;
        }
    }

    /// <summary>
    /// 스킬 영역에 들어온 유닛. 이 함수에서 false 가 리턴되면 택스트 출력등을 할수 없지만, 기능에는 영향을 주지 않는다. Instant 에서는 호출되지 않음
    /// </summary>
    /// <param name="ut"></param>
    public override bool EnterUnit( Unit ut )
    {
        if ( !base.EnterUnit( ut ) )
        {
            return false;
        }

        // Max HP is recalculated on entry and on exit so that dAddMaxHPValue is added and removed
        // at once.
        ut.ChangeMaxHP();
        return true;
    }

    /// <summary>
    /// 스킬 영역을 나간 유닛. Instant 에서는 호출되지 않음
    /// </summary>
    /// <param name="ut"></param>
    public override void LeaveUnit( Unit ut )
    {
        base.LeaveUnit( ut );

        ut.ChangeMaxHP();
    }

    /// <summary>
    /// 공격력비율.y 상승.
    /// </summary>
    public override float GetAddAttackPower_Rating( Unit ut )
    {
        return this.fAddAttackPowerRate;
    }

    public override float GetAddAttackPower_Value( Unit ut )
    {
        return this.fAddAttackPowerValue;
    }

    public override float GetAddDefense_Value( Unit ut )
    {
        return this.fAddDefenseValue;
    }

    public override double GetAddMaxHP_Value( Unit ut )
    {
        return this.dAddMaxHPValue;
    }
    #endregion

    #endregion
}
