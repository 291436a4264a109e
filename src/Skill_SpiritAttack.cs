//
// 사용자 정의 스킬: SpiritAttack, 12180
//
// * Parameter Information
// ==============================================================
// Param1 : 대미지(300+120*스킬레벨),
// Param2 : 정지 딜레이(0.65),
// Param3 : 정지 시간(10),
// Param4 : 효과 적용::CC(1007),
// Param5 : 효과 적용::효과(10209)
// ==============================================================
//
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 사용자 스킬 class. Skill 의 함수들을 override 한다
public class Skill_SpiritAttack : Skill
{
	IEnumerator	enumDelayAttack;

	// Parameter 등록
	private static readonly string name_DamageRate		= "Skill_SpiritAttack_DamageRate";
    private static readonly string name_DelayTime       = "Skill_SpiritAttack_DelayTime";
    private static readonly string name_ForSeconds      = "Skill_SpiritAttack_ForSeconds";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private CryptoFloat encryptedDelayAttackTime = new CryptoFloat(name_DelayTime, 0);
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    // 스킬이 수치가 암호화되어 프로퍼티 값으로 점검
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private float fDelayAttackTime
    {
        get { return encryptedDelayAttackTime.value; }
        set { encryptedDelayAttackTime.value = value; }
    }

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

	// Use Effect
    private int iEffIndex_Damage = 3223; // eff_ingame_skill_mi_SpiritAttack_001 : 굉윰 overear(머리 위) - 맞는 대상
    private int iEffIndex_CC = 1002;
    
	// 스킬의 파라메터를 이곳에서 해석하게 된다.  
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
	
		fDamageRate			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // Param2 is the delay in seconds before the
        // strike lands.
        fDelayAttackTime	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fForSeconds			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		
        // 효과 적용::CC
        int _iCCIndex;
		if(int.TryParse(Res_Skill.Param4, out _iCCIndex))
            iEffIndex_CC = _iCCIndex;

		if(iEffIndex_CC > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_CC, 3);

		// 효과 적용::효과
		int _iEffectIndex;
        if (int.TryParse(Res_Skill.Param5, out _iEffectIndex))
            iEffIndex_Damage = _iEffectIndex;

        if (iEffIndex_Damage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 3);
	}
	
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		// Random gate on AI use, so the AI does not always cast the moment the skill is ready.
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}

	// 스킬을 시전 한다.
	public override bool Active()
	{
		if ( !base.Active() )
			return false;

		// The coroutine is kept so SkillEnd can stop a strike that has not landed yet.
		enumDelayAttack		= DelayAttack();
		StartCoroutine(enumDelayAttack);

		// 이곳에서 스킬의 초기화를 수행해야 한다
		return true;
	}

	// 스킬이 끝나면 자동 호출된다.
	public override void SkillEnd()
	{
		base.SkillEnd();

		// Stopping the pending coroutine means an interrupted cast deals no damage.
		if( enumDelayAttack != null )
			StopCoroutine( enumDelayAttack );
		enumDelayAttack		= null;
	}

	// 정령의 공격 yield
	IEnumerator DelayAttack()
	{
        yield return new WaitForSeconds(fDelayAttackTime);
		
		// Area units are read after the delay, so only those present and targetable when the
		// strike lands are hit.
		for(int _i = 0; _i < GC.GetCurrentAreaUnitNum(); _i++)
		{
			Unit utEnemy = GC.GetCurrentAreaUnit(_i);

            if (Owner.IsCanTarget(utEnemy, false, true, false, false, false))
                GC.Attack(Owner, utEnemy, this);
		}
	}

	// 상대 유닛에게 타격치 데미지를 계산
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		EPlayEffectPosition Pos = EPlayEffectPosition.AttachBone;
        Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_CC, Victim, out Pos);
		// Each victim is added as a target with the CC effect; Tick removes it fForSeconds after
		// its StartTime.
		AddTarget(Victim, effect, Pos, true);

        effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);
		if(effect != null)
		{
            effect.PlayEffect(Victim.GetBip001Position());
		}

		return true;
	}

	public override float GetAddHitRate_Value(Unit ut)
	{
		// Applies -100 to hit rate for every unit, whatever unit is passed in.
		return -100.0f;
	}

	// 스킬이 Active 상태이면 계속 호출된다
	protected override void Tick()
	{
        // The index only advances when nothing is removed, because removal shifts the next target
        // into this slot.
        for ( int _i = 0; _i < Targets.Count; )
		{
            if (Targets[_i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[_i].Target))
                    continue;
            }

            _i++;
		}
	}
}
