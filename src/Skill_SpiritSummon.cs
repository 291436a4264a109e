//
// 사용자 정의 스킬: SpiritSummon, 12150
//
// * Parameter Information
// ==============================================================
// Param1 : 지속(40),
// Param2 : 소환 미니언 아형(8821),
// Param3 : 소환 형태(visibility),
// Param4 : 소환 행동(guard),
// Param5 : 소환 위치(Near)
// ==============================================================
//
using UnityEngine;

// 사용자 스킬 class. Skill 의 함수들을 override 한다
public class Skill_SpiritSummon : Skill
{
	// 소환수
	private int						iSummonIndex;
	private Minion_Marionette.eSummonType	SummonType;
	private string					SummonAction;
	private Minion_Marionette.eSummonLocation SummonPos;
	private Minion_Marionette		Marionette;

	// Parameter 등록
	private static readonly string name_ForSeconds		= "ForSeconds_SS";
    private CryptoFloat encryptedForSeconds             = new CryptoFloat(name_ForSeconds, 0);

    // 스킬이 수치가 암호화되어 프로퍼티 값으로 점검
    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// 단일
		TickTime							= 0;
	}

	// 스킬의 파라메터를 이곳에서 해석하게 된다.  
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// int.Parse throws on a malformed Param2, unlike the TryParse used for the other skills'
		// indices.
		iSummonIndex		= int.Parse(Res_Skill.Param2);
		SummonType			= Utility.Game.ParseToEnum<Minion_Marionette.eSummonType>(Res_Skill.Param3, true);
		SummonAction		= Res_Skill.Param4;
		SummonPos			= Utility.Game.ParseToEnum<Minion_Marionette.eSummonLocation>(Res_Skill.Param5, true);

		// 소환 대상의 Effect를 Pooling 해 두어라
		Singleton<EffectPool>.instance.ForcePrecache(3108, 1);	// shutdown

		// The minion is spawned once at setup and kept hidden; Active only summons and commands
		// it.
		Marionette			= (Minion_Marionette)GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion_Marionette, Vector3.zero, Quaternion.identity, Owner, this);
		Marionette.Spawn(false);
	}

	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
    
	// 스킬을 시전키기 전에 취할 후속 처리가 필요하다면 작성한다. 기본적으로 Active 직전 호출된다
	public override void Action()
	{
		if(Marionette == null)
			return;

		// Casting outside the BattleBegin state is dropped before base.Action runs.
		if(GC.battleState != GameController.BattleState.BattleBegin)
			return;

		// Action 시 로터리 수행 (중요)
		Unit _Target = Owner.unitTarget;

		if(_Target == null)
		{
			_Target = GC.FindBestTarget(Owner);
		}

		if(_Target == null)
			return;

		Owner.SetLookat(_Target.GetFeetPosition());
		
		base.Action();
	}

	// 스킬을 시전 한다. 
	public override bool Active()
	{
		if ( !base.Active() )
			return false;

		// 이곳에서 스킬의 초기화를 수행해야 한다	
		Marionette.Summon(Owner.GetFeetPosition(), GetSummonTime(fForSeconds), SummonType, SummonPos, SummonAction);
		Marionette.PushCommend(SummonAction);
		
		return true;
	}
}
