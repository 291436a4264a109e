//
// 사용자 정의 스킬: SpiritProtect, 12190
//
// * Parameter Information
// ==============================================================
// Param1 : 지속(8),
// Param2 : 틱 발생 시간(2),
// Param3 : 회복량(5),
// Param4 : 반경(360),
// Param5 : 효과 적용::보호막(10210),
// Param6 : 효과 적용::CC(1006)
// ==============================================================
//
using UnityEngine;

// 사용자 스킬 class. Skill 의 함수들을 override 한다
public class Skill_SpiritProtect : Skill
{
	// 마지막으로 스킬 사용한 시간
	private float	fStartTime = -1;

	// Effect Object
	Effect			EffProtect;

	// Parameter 등록
	private static readonly string name_ForSeconds		= "Skill_SpiritProtect_ForSeconds";
    private static readonly string name_TickSeconds     = "Skill_SpiritProtect_TickSeconds";
    private static readonly string name_HPRate          = "Skill_SpiritProtect_HPRate";
    private static readonly string name_Radius          = "Skill_SpiritProtect_Radius";
    private CryptoFloat encryptedForSeconds     = new CryptoFloat(name_ForSeconds, 0);
    private CryptoFloat encryptedTickSeconds    = new CryptoFloat(name_TickSeconds, 0);
    private CryptoFloat encryptedHPRate         = new CryptoFloat(name_HPRate, 0);
    private CryptoFloat encryptedRadius         = new CryptoFloat(name_Radius, 0);

    // 스킬이 수치가 암호화되어 프로퍼티 값으로 점검
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }

    private float fHPRate
    {
        get { return encryptedHPRate.value; }
        set { encryptedHPRate.value = value; }
    }

    private float fRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

	// Use Effect
    private int iEffIndex_Protect = 3221; // eff_ingame_skill_mi_SpiritProtect_001 : 파묘 contrail(몸 주변)
    private int iEffIndex_CC = 1013;
    

		
	// 스킬의 파라메터를 이곳에서 해석하게 된다.  
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fTickSeconds	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Param3 is a percent of the owner's maximum HP, so with the listed 5 this gives 0.05 and
		// each heal tick restores 5% of the owner's GetMaxHP() to every target.
		fHPRate			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		// The radius is measured from the owner's feet in Tick, so the shield area moves with the
		// owner.
		fRadius			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

		// The same local is reused for Param5 and Param6, and a field is only overwritten when
		// parsing succeeds, so a blank or non-numeric entry keeps the field's initial index.
		int _index;
        if (int.TryParse(Res_Skill.Param5, out _index))
            iEffIndex_Protect = _index;

		// Precaching is skipped for a zero or negative index.
		if(iEffIndex_Protect > 0)
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Protect, 1);

        if (int.TryParse(Res_Skill.Param6, out _index))
            iEffIndex_CC = _index;

        // The CC effect is created once per target in Tick.
        if (iEffIndex_CC > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_CC, 2);
	}
	
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		// Three or more counted units always allow AI use; two pass 0.7 to the random check, one
		// passes 0.3, and zero never allows it.
		int Count = GC.GetCount_LowestHPRate(Owner, 0.75f, true, true);

		if(Count >= 3)
            return true;
		else if(Count >= 2)
			return Utility.Math.IsInRandom(0.7f, 1.0f);

		else if(Count >= 1)
			return Utility.Math.IsInRandom(0.3f, 1.0f);

		else
			return false;
	}

	public override void Action()
	{
		// Resetting to -1 keeps Tick idle from the moment of the command until Active stamps a new
		// start time.
		base.Action();

		// 스킬 명령을 내리면 우선 상황이 초기화 된다.
		fStartTime				= -1;
	}

	// 스킬을 시전 한다.
	public override bool Active()
	{
		if ( !base.Active() )
			return false;

		// Any shield effect left from an earlier cast is turned off first, so a recast never
		// leaves two playing.
		TurnOffEffect();

		EffProtect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Protect, Owner.thisGameObject, true, false, true);
		if(EffProtect != null)
			EffProtect.PlayEffect(Owner.GetFeetPosition());

		// Tick treats a positive fStartTime as the shield being up.
		fStartTime				= Time.time;

		// 이곳에서 스킬의 초기화를 수행해야 한다
		return true;
	}

	// 보호막 
	public override bool IsImmunitySkillDamage(Unit ut)
	{
		// 보호막이 살아 있는 동안 보호막 대상은 스킬 면역 상태가 된다.
		return true;
	}

	// 스킬이 Active 상태이면 계속 호출된다
	protected override void Tick()
	{
        // Owner death runs the same cleanup as expiry, but at once.
        if (Owner.isDied)
        {
            fStartTime				= -1;
			TurnOffEffect();
            RemoveAllTargets();

            return;
        }
        
		if(fStartTime > 0)
		{
			for(int _i = 0; _i < GC.GetCurrentAreaUnitNum(); _i++)
			{
                Unit ut = GC.GetCurrentAreaUnit(_i);

				// Target 지정
				if(Owner.IsCanTarget(ut, true, true, false, true, false) && ut.IsInRadius(Owner.GetFeetPosition(), fRadius))
				{
					// New targets are added only once; an existing entry is kept and only gets its
					// missing CC effect filled in.
					TargetElement te = FindTarget(ut);

					if(te == null)
					{
                        // Units already immune to skill damage join the target list without a CC
                        // effect. If they later stop being immune, the branch below attaches the
                        // effect.
                        if (ut.isImmunitySkillDamage) // SkillImmunity
                        {
                            AddTarget(ut, null, EPlayEffectPosition.Feet);
                        }
                        else
                        {
							EPlayEffectPosition EffPos;
                            Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_CC, ut, out EffPos);
                            AddTarget(ut, effect, EffPos);
                        }
					}
					else if(te.SkillEffect == null)
					{
						EPlayEffectPosition	EffPos;
                        Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_CC, ut, out EffPos);
                        te.SkillEffect = effect;
					}
				}
				else
				{
					// 타겟에서 없애 준다.
					TargetElement te = FindTarget(ut);

					// Units that leave the radius or stop being valid targets lose their entry, so
					// they stop receiving heals.
					if(te != null)
						RemoveTarget(ut);
				}
			}

			// 타겟팅된 객체 안에서 Tick Time 을 검사해서 실제 효과 발동
			for(int _i = 0; _i < Targets.Count; _i++)
			{
				// Each target keeps its own tick clock, advanced by exactly fTickSeconds instead
				// of jumping to now. For example, with 2 seconds, TickTime 10 and Time.time 12.1,
				// one heal fires and TickTime becomes 12, so the next heal fires after 14.
				if(Targets[_i].TickTime + fTickSeconds < Time.time)
				{
					Targets[_i].TickTime = Targets[_i].TickTime + fTickSeconds;

					// Heal 발동
					double dHeal = Owner.GetMaxHP() * fHPRate;

					// A zero or negative rate skips both the heal and its effect.
					if(dHeal > 0)
					{
						GC.Heal(Owner, Targets[_i].Target, dHeal, this);

						// 회복 이펙트
						EPlayEffectPosition				RootPos;
                        Effect effectHeal = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Targets[_i].Target, out RootPos);
						if(effectHeal != null)
							effectHeal.PlayEffect(Targets[_i].Target, RootPos);
					}
				}
			}
			
			// With Param1 at 8, the shield shuts down on the first Tick that comes more than 8
			// seconds after Active.
			if(fStartTime + fForSeconds < Time.time)
            {
                fStartTime				= -1;
                TurnOffEffect();
                RemoveAllTargets();
            }
		}
	}   
   
    /// <summary>
    /// Only the shield effect is handled here; the callers pair it with RemoveAllTargets for the
    /// per-target effects.
    /// </summary>
    private void TurnOffEffect()
    {
        if(EffProtect != null)
        {
            EffProtect.TurnOffEffect();
            EffProtect = null;
        }
	}
}
