/*
 * Gives a timed resistance to critical damage rate. Param1 sets how long each target keeps it,
 * Param2 the percent, Param3 an optional effect id, and Param4 whether Active targets all
 * targetable area units or only the owner. After the base Active succeeds, Active adds the targets
 * with their effects, and Tick expires them one by one by StartTime. The AI may use the skill only
 * when both the base check and a random check pass.
 */
using UnityEngine;

/// <summary>
/// 신의 방패 : 심술쟁이의 장난감 관련틀에 상주하는 이들의 치명타 피해량 증가율 저항 증가
/// </summary>
public class Skill_IncRCRAlltemp : Skill {
	// 이펙트
	int iEffectBuff;

	enum ETargetType {
		ALL, // 모든 사람
		OWNER, // SpawnCharacter 를 가지고있는 주인만
	}

	static readonly string name_IncRate = "Skill_IncRCRAlltemp";
	static readonly string name_ForSeconds = "Skill_IncRCRAlltemp_FS";

	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	float		fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	ETargetType	TargetType = ETargetType.OWNER;
	/// <summary>
	/// Param2 evaluating to 5 gives fIncRate 0.05, while Param1 is kept in seconds.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 변환시간
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

		// 증가율
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;	// % 단위.

		int bufEffect;
		if (int.TryParse (Res_Skill.Param3, out bufEffect))
			iEffectBuff = bufEffect;

		// An empty Param4 keeps the OWNER mode, so only the owner is targeted.
		if( string.IsNullOrEmpty(Res_Skill.Param4) )
			TargetType = ETargetType.OWNER;
		else
			TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4);

		PrecacheEffect(iEffectBuff, 3);
	}

	public override float GetAddResistCriticalStrikeRate_Value (Unit ut)
	{
		return fIncRate;
	}
	//===============================================================
    /// <summary>
    /// AI용 스킬사용 가능체크.
    /// </summary>
    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
        {
            return false;
        }

		if( Utility.Math.IsInRandom(0.9f, 1f) == false )
			return false;

        return true;
    }

	public override bool Active ()
	{
		if( base.Active() == false )
			return false;

		if( TargetType == ETargetType.ALL )
		{
			// 황성에 있는 전부대상
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
				Unit ut = GC.GetCurrentAreaUnit (i);
				if( Owner.IsCanTarget(ut, true) == true )
				{
					EPlayEffectPosition effectPos = EPlayEffectPosition.AttachBone;
					Effect effect = null;
					// A positive id creates a pooled effect on the unit and lets CreateEffect
					// choose its position.
					if( iEffectBuff > 0 ) {
						effect = Singleton<EffectPool>.instance.CreateEffect ((EffectNumber.eFX)iEffectBuff, ut, out effectPos);
					}
					AddTarget (ut, effect, effectPos, true);
				}
			}
		}
		else
		{
			// 주인만 대상
			EPlayEffectPosition effectPos = EPlayEffectPosition.AttachBone;
			Effect effect = null;
			if( iEffectBuff > 0 ) {
				effect = Singleton<EffectPool>.instance.CreateEffect ((EffectNumber.eFX)iEffectBuff, Owner, out effectPos);
			}
			AddTarget (Owner, effect, effectPos, true);
		}
		return true;
	}
		
	/// <summary>
    /// Tick을 수행
    /// </summary>
    protected override void Tick()
	{
		int i = 0;
		while( i < Targets.Count )
		{
			// Expiry uses a strict comparison: with StartTime 12 plus 6 seconds, the target is
			// removed once Time.time passes 18.
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				// 시간이 지났으면 삭제.
				if( RemoveTarget(Targets[i].Target) == true )
				{
					// 삭제완료되었으면 포문에서 현재 target인덱스에서 검사하기 위해 증가시키지 않는다.
					continue;
				}
			}
			// Incrementing after a failed removal ensures the loop ends.
			++i;
		}
	}
}
