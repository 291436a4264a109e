/*
 * Summons a fixed pool of minion units next to randomly chosen enemies and removes them after a
 * lifetime. SetParameters creates the pool hidden. Active picks spawn points with
 * MakeSpawnPosition and plays effects, and a coroutine later places, shows and heals each minion
 * and registers it as a target. Tick removes targets whose lifetime has passed. LeaveUnit hides
 * each removed minion, with a shrink animation when coroutines can run.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

public class Skill_SpiderSummon : Skill
{
	static readonly string name_ForSeconds		= "Skill_SpiderSummon_Seconds";
	
	CryptoFloat encryptedForSeconds				= new CryptoFloat(name_ForSeconds, 0f);
	
	float fForSeconds							{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	int iSummonIndex;
	List<Unit> utSummon;
	float fDelaySpawn = 1.0f;
	List<Unit> utTargets = new List<Unit>();
	List<Vector3> vSummonPos = new List<Vector3>();
	int iEffectSpawn;
	int iEffectDisappear;
	int iEffectSummon;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);		
		fForSeconds 				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);		
		// int.Parse throws if Param2 is not a whole number, unlike the TryParse reads below.
		iSummonIndex				= int.Parse(Res_Skill.Param2);		
		fDelaySpawn					= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		
		int iTemp;
		if(int.TryParse(Res_Skill.Param4, out iTemp))
			iEffectSpawn = iTemp;
		if(int.TryParse(Res_Skill.Param5, out iTemp))
			iEffectDisappear = iTemp;
		if(int.TryParse(Res_Skill.Param6, out iTemp))
			iEffectSummon = iTemp;

		ResCreature.eType eType	= ResCreature.eType.Minion;
		int iMaxSlot			= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);	

		if(iEffectSpawn > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectSpawn, 1); 
		}
		if(iEffectDisappear > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDisappear, 1); 
		}
		if(iEffectSummon > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectSummon, 1); 
		}
		
		utSummon = new List<Unit>();
		vSummonPos.Clear();
		for(int i = 0 ; i < iMaxSlot ; i ++)
		{
			// Pool units are spawned at the origin and hidden at once. DelaySummon later moves and
			// shows them, so casting creates no new units.
			Unit ut = GC.Spawn (iSummonIndex, Owner.GetTeamIndex(), eType, Vector3.zero, Quaternion.identity, Owner, this);
			ut.Spawn(false);
			utSummon.Add(ut);
		}
	}
	
	private static int Compare(Unit ut1, Unit ut2)
	{
		// Returns -1, 0 or 1 at random, because Random.Range excludes the integer maximum. Both
		// units are ignored.
		return Random.Range(-1, 2);
	}
	
	private bool MakeSpawnPosition()
	{
		utTargets.Clear();
		vSummonPos.Clear();
		for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i ++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if(Owner.IsCanTarget(ut, false, true, true) == false)
				continue;
			
			utTargets.Add(ut);
		}		
		
		if(utTargets.Count == 0)
			return false;
		
		utTargets.Sort(Compare);	// Shuffle
		
		int iIndex = 0;
		// Cycles through the shuffled list until there is one unit per summon. For example,
		// targets A and B with five summons give A, B, A, B, A.
		while(utTargets.Count < utSummon.Count)
		{
			if(utTargets.Count <= iIndex)
				iIndex = 0;
			utTargets.Add(utTargets[iIndex]);
			iIndex ++;
		}		
		
		for(int i = 0 ; i < utTargets.Count ; i ++)
		{
			Unit ut = utTargets[i];

			Vector3 v3Target = ut.GetFeetPosition();
			Vector3 meshPos = Vector3.zero;
			float checkDist = 10.0f;

			// Entries 1 to 4 are offset 2 units ahead of, right of, behind and left of that unit's
			// facing, which spreads out summons that share a unit. Other entries use the unit's
			// feet.
			if(i == 1)
				v3Target += ut.tr.forward * 2.0f;
			else if(i == 2)
				v3Target += ut.tr.right * 2.0f;
			else if(i == 3)
				v3Target -= ut.tr.forward * 2.0f;
			else if(i == 4)
				v3Target -= ut.tr.right * 2.0f;

			if (Owner.GetNearestPositionTarget (v3Target, ref meshPos, checkDist, true))
				v3Target = meshPos;			
			else
				v3Target = ut.GetFeetPosition () + ut.tr.right * 0.5f;
			v3Target.y += 0.2f;
			
			vSummonPos.Add(v3Target);
		}
		
		return true;
	}
	
	public 
	override bool IsUsableAI()
	{
		if(!base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}
	
	public 
	override void Action()
	{
		if(utSummon == null)
			return;

		base.Action();
	}
	
	public 
	override bool Active()
	{
		if(!base.Active())
			return false;
		
		if(iEffectSummon > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectSummon, Owner.gameObject);
			if(eff != null)
				eff.PlayEffect(Owner.GetFeetPosition());
		}

		// When no target exists, this returns false after the summon effect has already played.
		if(MakeSpawnPosition() == false)
			return false;
		
		for(int i = 0 ; i < utSummon.Count ; i ++)
		{
			if(iEffectSpawn > 0)
			{
				Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectSpawn);
				if(eff != null)
					eff.PlayEffect(vSummonPos[i]);
			}
		}
		
		StartCoroutine(DelaySummon(fDelaySpawn));
		return true;
	}
	
	IEnumerator DelaySummon(float f)
	{
		yield return new WaitForSeconds(f);
		// The owner may have died or despawned during the wait. In that case the minions stay
		// hidden.
		if(Owner.isDied)
			yield break;
		if(!Owner.isSpawn)
			yield break;
		
		for(int i = 0 ; i < utSummon.Count ; i ++)
		{
			utSummon[i].SetPosition(vSummonPos[i]);			
			utSummon[i].ResetScale();
			utSummon[i].Spawn(true);
			utSummon[i].SetHP(utSummon[i].GetMaxHP());
			AddTarget(utSummon[i]);
		}
	}
	
	public 
	override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		
		// Coroutines cannot start on an inactive GameObject, so the unit is hidden at once instead
		// of shrinking first.
		if(gameObject.activeSelf == false)
			ut.Spawn(false);
		else
		{
			IEnumerator ie = DelayDisappear(ut);
			StopCoroutine(ie);
			StartCoroutine(ie);
		}
	}

	IEnumerator DelayDisappear(Unit ut)
	{
		if(iEffectDisappear > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDisappear, ut.gameObject);
			if(eff != null)
				eff.PlayEffect(ut.GetFeetPosition());
		}

		ut.TransformScale(0.01f);
		yield return new WaitForSeconds(Unit.BlendScaleLength);
		
		ut.Spawn(false);
	}
	
	protected override void Tick ()
	{
		if(Owner.isDied)
		{
			if(Targets.Count > 0)
			{
				RemoveAllTargets();
				return;
			}
		}
		int i = 0;
		while(i < Targets.Count)
		{
			if(Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time)
			{
				// After a successful removal the index stays put, so the entry now at i is tested
				// next.
				if(RemoveTarget(Targets[i].Target))
					continue;
			}
			i ++;
		}
	}
}
