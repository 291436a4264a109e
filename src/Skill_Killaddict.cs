/*
 * Stacks a passive buff on the owner. Each enemy death that happens while the owner is alive and
 * spawned adds one to DieCount. The bonus uses at most MaxCount stacks and raises the owner's
 * blood-suck value and attack-speed rating linearly. StartSkill subscribes to GC.UnitDiedCallbacks
 * once and resets the count; the owner's own death also resets it. IsUsable returns false, so the
 * skill is never cast directly.
 */
using UnityEngine;

public class Skill_Killaddict : Skill {
  private static readonly string name_BloodSuckRate = "Killaddict_BloodSuck";

  private CryptoFloat encryptedBloodSuckRate = new CryptoFloat(name_BloodSuckRate, 0);

  private float fBloodSuckRate
  {
    set { encryptedBloodSuckRate.value = value; }
    get { return encryptedBloodSuckRate.value; }

  }

  private static readonly string name_AtkSpdRate = "Killaddict_AtkSpd";

  private CryptoFloat encryptedAtkSpdRate = new CryptoFloat(name_AtkSpdRate, 0);

  private float fAtkSpdRate
  {
    set { encryptedAtkSpdRate.value = value; }
    get { return encryptedAtkSpdRate.value; }

  }

	int MaxCount = 1;



	int iEffIndex_Damage = 0;
	/// <summary>
	/// Guards against subscribing the callback twice when StartSkill runs more than once.
	/// </summary>
	bool bAddedCallback = false;

	int DieCount = 0;
	

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		fBloodSuckRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;
		fAtkSpdRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel)*0.01f;
		MaxCount       = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel);
	}

	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner , GameController InGC, float fSkillLevel )
	{
		base.Init(rs,InType, strAnim, InOwner, InGC,fSkillLevel );
		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
	}

	protected override void StartSkill()
	{
		base.StartSkill();
		if( false == bAddedCallback )
		{
			GC.UnitDiedCallbacks += UnitDiedCallback;
			bAddedCallback = true;
		}
		DieCount = 0;
		AddTarget(Owner,null,EPlayEffectPosition.Feet, true );
	}
	public override bool IsUsable()
	{
		return false;
	}
	public override bool IsUsableAI()
	{
		return false;
	}


	public override bool IsShowBuffIcon( Unit ut )
	{
		// With no stacks, the buff icon stays hidden.
		if(DieCount <= 0) return false;
		return base.IsShowBuffIcon(ut);
	}

	
	public override float GetAddBloodSuck_Value( Unit ut )
	{
		// DieCount keeps rising past the cap, but only MaxCount stacks apply. With 7 kills,
		// MaxCount 5 and a rate of 0.02, the bonus is 0.1.
		float fCount = Mathf.Min( DieCount, MaxCount );
		return fCount*fBloodSuckRate;
	}


	public override float GetAddAttackSpeed_Rating( Unit ut )
	{
		float fCount = Mathf.Min( DieCount, MaxCount );
		return fCount*fAtkSpdRate;
	}



	public void UnitDiedCallback( Unit Victim )
	{
		// The owner's own death is checked before the alive test, so its stacks are cleared.
		if( Owner == Victim ) 
		{
			DieCount = 0;
			return;
		}

		if( Owner.isDied || false == Owner.isSpawn ) return;

		// Deaths on the owner's own team add nothing.
		if( Victim.GetTeamIndex() == Owner.GetTeamIndex() ) return;
		// Summoned units count only when isFirend is set.
		if(Victim.isSummon && false == Victim.isFirend ) return;

		DieCount ++;
	}
}
