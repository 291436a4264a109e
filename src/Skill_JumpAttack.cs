/*
 * Reacts when PostDied reports a death. If the killer can be targeted and the skill is usable, the
 * owner locks onto the killer and runs Action. Active is called twice. The first call dashes
 * toward the killer if it is out of attack range, timed by the gap between two SkillEvent
 * animation events; the second call attacks, and CalcSkillDamage scales that damage and plays a
 * hit effect. IsUsable and Action save the team's global cooldown, override it and restore it.
 * SkillEnd stops the dash and resets the killer and the call count.
 */
using UnityEngine;

public class Skill_JumpAttack : Skill {
	Unit TargetKiller = null;
	private static readonly string strDamageRate = "Skill_JumpAttack_DamageRate";

  private CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0);

  private float fDamageRate
  {
    set { encrypted_DamageRate.value = value; }
    get { return encrypted_DamageRate.value; }

  }

	int iActiveCount = 0;
	float fFlyLength = 0.1f;

	int iDamageEffect = 0;

  private static readonly string strSkillEvent = "SkillEvent";

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate   = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;
		// TryParse already writes 0 when it fails; the else branch only makes that explicit.
		if(int.TryParse(Res_Skill.Param2, out iDamageEffect))
		{
			PrecacheEffect( iDamageEffect,1);
		}
		else
		{
			iDamageEffect = 0;
		}

	}


	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel  )
	{
		base.Init(rs,InType, strAnim, InOwner,InGC,fSkillLevel );
		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;

		AnimationState anim = Owner.UnitAnim[AniName];
		float fEventTime = 0.0f;
		float fEventTime2= 0.0f;
		for(int i=0;i<anim.clip.events.Length;i++)
		{
			// Only SkillEvent events count. The first one sets the takeoff time and each later one
			// overwrites the landing time. An event at time 0 counts as unset.
			if(anim.clip.events[i].functionName.Equals(strSkillEvent)==false) continue;
			if(fEventTime==0)
			{
				fEventTime = anim.clip.events[i].time;
			}
			else
			{
				fEventTime2= anim.clip.events[i].time;
			}
		}
		// With events at 0.2 and 0.6, the flight lasts 0.4. With only one event, the difference is
		// negative and is clamped to 0.1.
		fFlyLength = Mathf.Max(0.1f,fEventTime2 - fEventTime);
	}
	
	protected override void StartSkill()
	{
		base.StartSkill();

		for(int i=0;i<GC.GetUnitNum();i++)
		{
			Unit target = GC.GetUnit(i);
			// This check is on the owner, not the target, so a summoned owner adds no one.
			if(Owner.isSummon) continue;
			if(Owner.GetRealTeamIndex() != target.GetRealTeamIndex()) continue;
			if(FindTarget(target)!=null) continue;
			AddTarget(target,null,EPlayEffectPosition.Feet, false);
		}
	}

	public override void PostDied( Unit Attacker , Unit Victim )
	{
		base.PostDied(Attacker,Victim);
		// A death without a known attacker does not trigger the jump.
		if(Attacker==null) return;
		if(Owner.IsCanTarget(Attacker,false,true,true,true,false)==false) return;
		if(IsUsable()==false) return;


		Owner.UnLockTarget();
		Owner.unitTarget = TargetKiller = Attacker;
		iActiveCount = 0;
		Action();
	}

	public override bool IsUsable()
	{
		float fGlobalCoolTime = GetGlobalCoolDownTime(Owner.GetTeamIndex()) - Time.time;
		// Sets the team global cooldown to -1 before the base usability check, then restores the
		// saved value afterwards.
		SetGlobalCoolDownTime(Owner.GetTeamIndex(),-1.0f);
		bool bUsable = base.IsUsable();
		SetGlobalCoolDownTime(Owner.GetTeamIndex(),fGlobalCoolTime);
		return bUsable;
	}
	
	public override Unit GetLookatTarget()
	{
		return TargetKiller;
	}
	
	public override void Action()
	{
		float fGlobalCoolTime = GetGlobalCoolDownTime(Owner.GetTeamIndex()) - Time.time;
		base.Action();

		SetGlobalCoolDownTime(Owner.GetTeamIndex(),fGlobalCoolTime);
	}

	public override bool Active()
	{
		if(false == base.Active())
			return false;
		
		iActiveCount++;
		// The first Active call moves the owner.
		if(iActiveCount==1 )
		{
			if(false == Owner.IsInAttackRange( TargetKiller ,1.0f))
			{		
				Vector3 vPos = TargetKiller.GetFeetPosition() - Owner.GetFeetPosition();
				float fLength = vPos.magnitude;
				// The owner stops short by half its attack range plus both radii. At distance 10,
				// with range 2 and radii 0.5 each, it travels 10 - 2 = 8.
				fLength = fLength - (Owner.GetAttackRange()*0.5f + Owner.GetRadius()+TargetKiller.GetRadius() );
				Vector3 vr = Owner.GetFeetPosition() + vPos.normalized*fLength;

				Vector3 vOut = Vector3.zero;
				const float fSearchRadius = 5.0f;
				// If a valid position is found within 5 units of the computed point, the owner
				// snaps to it.
				if( Owner.GetNearestPositionTarget( vr, ref vOut, fSearchRadius, true ,false) )
					vr = vOut;

				fLength = Vector3.Distance(vr,Owner.GetFeetPosition());
				
				// The last argument is distance over flight time, for example 8 / 0.4 = 20, which
				// ties the dash to the animation's air time.
				Owner.Dash(vr,0,DashController.eCurveType.Basic,fLength/fFlyLength );
			}
		}
		else if(iActiveCount==2)
		{
			GC.Attack( Owner, TargetKiller, this );
		}

		return true;
	}

	public override bool CalcSkillDamage( Unit Attacker , Unit Victim , ref float fDamage , ref bool IsCritical , ref bool bEvasion ,out int iStep , ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// An effect id of 0 means damage is scaled but no hit effect is shown.
		if(iDamageEffect == 0 ) return true;
		
		Effect eff = EffectPool.instance.GetEffect( iDamageEffect, Victim.thisGameObject, true, false, true );
		if(eff==null) return true;
		eff.PlayEffect(Victim, EPlayEffectPosition.Center );
		return true;
	}


	public override void SkillEnd()
	{
		base.SkillEnd();
		Owner.DashEnd();
		iActiveCount = 0;
		TargetKiller = null;
	}
}
