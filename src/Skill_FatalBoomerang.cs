using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// After the owner's own attack crits, pierces or is evaded (chosen by iType), the boomerang chains
/// to nearby enemies with damage that falls off at each jump.
/// </summary>
public class Skill_FatalBoomerang : Skill
{
	int iType; //0:Crit, 1:Pierce 2:Evasion
	
	//현재 공격횟수 (시퀜스 만드는 역할)
	int iAttackCount;

	//체인 첫 타격 데미지
	float fFirstDamage;
	
	//이팩트
	int iEffectDamage;
	
	//공격 되는 경계 범위
	float fNextTargetRange;
    
    //공격시에, 데미지 뻥튀기하는 스킬과 섞여서 작동하는... 입력치는 데미지가 아니고 스탯입니다.
    //If "Attack background" is marked as true, the boomerang will count Unit lists according to stats that was divided into three basic.
    //The statatistics are three kind, Critical number, piercing number and evasion number.
    //The boomerang will chain attack the other units after use this skill and count units. Damage is base damage what each units received from First target.
    //If false, the "Attack background" value is false, the boomerang select the units that can target and chain attack.
    //The units that this Skill behind will attack basing on basic damage what Owner received. The attacking does not count Critical Piercing and Evasion.
	bool bAttackPerUnit;	//공격마다 테이블을 만드냐..
	
	//첫타격 대상
	Unit utFirstTarget;

	int iMaxCount = 4;

    //스킬데미지 깍이는 레이트.
	float fDamageDecRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

	#region CRYPT

    static readonly string name_DamageRate = "FatalBoomerang_DamageRate";
    
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

    #endregion

    public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Percentage per jump, e.g. 20 gives 0.2.
		fDamageDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)*0.01f;	
		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);		
		iType = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);	

		int value ;
		if(int.TryParse(Res_Skill.Param4, out value))
		{
			iEffectDamage = value;
		}
		
		if(!string.IsNullOrEmpty(Res_Skill.Param5))
		{
			if(int.TryParse(Res_Skill.Param5, out value))
			{
				bAttackPerUnit = value > 0 ;
			}
		}

		fNextTargetRange = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);	

		PrecacheEffect(iEffectDamage, 1);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0f;
		TickTime_AutoAI = 0f;
	}

	protected override void StartSkill()
	{
		//이 스킬의 자신에게 붙여지는 이펙트
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true) ;
	}
	
	bool IsNeedAddAttack(bool bCrit, bool bPiercing, bool bEvasion)
	{
		switch(iType)
		{
			case 0: return bCrit;			//치명타
			case 1: return bPiercing;		//관통
			case 2: return bEvasion;		//회피
			default: return false;
		}
	}

	/// <summary>
	/// Returning false lets this skill's own hits reach PostAttack; the sk != this check there
	/// keeps them from triggering a new chain.
	/// </summary>
	public override bool IsSkillAttack()
	{
		return false;
	}

	int SortDistance(Unit ut1, Unit ut2)
	{
		float fDist1 = Vector3.Distance (ut1.GetFeetPosition (), utFirstTarget.GetFeetPosition ());
		float fDist2 = Vector3.Distance (ut2.GetFeetPosition (), utFirstTarget.GetFeetPosition ());
		
		if(fDist1 < fDist2) return -1;
		else if(fDist1 > fDist2) return 1;
		else return 0;
	}
    
    LinkedList<Unit> link = new LinkedList<Unit>();
    List<Unit> ChainTargets = new List<Unit>();

    Unit GetNearestUnit(Unit ut, List<Unit> InList, float fCheckDistance = 0)
    {
        Unit ResultUnit = null;
        float MinDistance = float.MaxValue;
        float Distance = 0.0f;
        
        for (int i = 0; i < InList.Count; i++)
        {
            Unit CheckUnit = InList[i];
            Distance = Vector3.Distance(ut.GetFeetPosition(), CheckUnit.GetFeetPosition());
            if (fCheckDistance > 0 && Distance > fCheckDistance)
                continue;
            if (Distance < MinDistance)
            {
                MinDistance = Distance;
                ResultUnit = CheckUnit;
            }
        }
        return ResultUnit;
    }

    /// <summary>
    /// Greedy nearest-neighbour walk: each pick is removed from ChainTargets and becomes the origin
    /// for the next search, so no unit appears twice. A range of 0 means no distance limit.
    /// </summary>
    void CollectList(Unit ut, float fCheckDistance = 0)
    {
        if (ChainTargets.Count == 0 || ut == null)
            return;
        
        Unit NearUnit = GetNearestUnit(ut, ChainTargets, fCheckDistance);
        if (NearUnit == null)
            return;
        link.AddLast(NearUnit);
        ChainTargets.Remove(link.Last.Value);
        CollectList(link.Last.Value, fCheckDistance);
    }

	//디스턴스 체크해서 리스트에 넣어주는 시퀜스 메이커
	void MakeSequence(Unit victim)
	{
        
		//우선 첫타격 대상은 피격자로...
		utFirstTarget = victim;

		//공격카운트
		iAttackCount = 0;

		ChainTargets.Clear();
        link.Clear();
		//우선 맵 유저에 있는 유저중에서 지금 공격맞은놈 빼고 다 넣어주고.
		for(int i = 0 ; i < GC.GetCurrentAreaUnitNum() ; i++)
		{
			Unit temp = GC.GetCurrentAreaUnit(i);
			if(victim != temp && Owner.IsCanTarget(temp, false, true, false, true) && Owner.IsInSiteRange(temp) )
				ChainTargets.Add(temp);          
		}
        // Units out of range of the last link are left over and dropped just below, so only the
        // chain found in link is kept.
        CollectList(utFirstTarget, fNextTargetRange);
        if (ChainTargets.Count > 0)
            ChainTargets.Clear();

        if (link.Count > 0)
        {
            LinkedListNode<Unit> now = link.First;
            ChainTargets.Add(now.Value);
            while(now.Next != null)
            {
                now = now.Next;
                ChainTargets.Add(now.Value);
            }
        }
	}
	
	//보노메랑 연타
	bool isPlayedChain;
	void ChainAttack(Unit FromUnit)
	{
		// The chain ends when every collected target has been hit or the jump limit is reached.
		if(ChainTargets.Count <= 0 || ChainTargets.Count <= iAttackCount || iAttackCount >= iMaxCount)
		{
			isPlayedChain = false;
			return;
		}
		else
		{
			//첫타는 시전 중복해서 때리니까. 인덱스는 하나 집어넣어준다.
			isPlayedChain = true;
			// Index 0 is the first unit in the chain, not the victim, which MakeSequence excludes.
			Unit AttackTarget = ChainTargets[iAttackCount++]; 

			if(Res_Skill.BulletResID>0) //다시 쏜다.
			{
				Projectile pro = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
				pro.Play(Owner, AttackTarget, FromUnit.GetCenterPosition(), this, Projectile.EDamageType.Callback, 0f, 0, 1f, Chain_Callback);
			}
			else	//그냥 바로친다.
			{
				Chain_Callback(Owner, AttackTarget);
			}
		}
	}

	void Chain_Callback(Unit Owner, Unit Target)
	{
		if(bAttackPerUnit)
		{
			GC.Attack(Owner, Target, this);
		}
		else
		{
			// In the fixed-damage mode every jump starts from the first hit's damage, reduced by
			// the growing rate.
			float fD = fFirstDamage - fFirstDamage*GetDamageDecRate();
			float fOrig = fD;
			
			bool b1=false, b2=false, b3=false;
			Target.TakeDamage(Owner, ref fD, ref b1, ref b2, ref b3, this, ref fOrig);
		}
		
		ChainAttack(Target);
	}
	
	/// <summary>
	/// Grows linearly with jumps: with rate 0.2, after the first jump (iAttackCount 1) it is 0.2,
	/// after the third 0.6. From rate 0.2, the fifth jump onward is 1.0 or more, so the damage is
	/// zero or negative.
	/// </summary>
	float GetDamageDecRate()
	{
		return fDamageDecRate + Mathf.Max(fDamageDecRate*(iAttackCount-1), 0);
	}
	
	public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		//공격마다 별도로...
		//이 자기자신에서 나가는 공격이고, 이 스킬에 의한 공격이라면. (공격뿐만 아니라 크리 회피 관통때도 나온다..)
		if(Attacker == Owner && sk == this)
		{
			if(bAttackPerUnit)
				fDamage -= fOrigDamage*GetDamageDecRate();
		}
		
		return true;
	}

	public override bool IsUsable()
	{
		if(IsUsableCoolTime() == false)
			return false;
		return true;
	}

	public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if(sk!=null)
			if(sk.IsSkillAttack())
				return true;
		
		//이 스킬의 공격으로 발생하는 공격에 대해서는 체크하지 않는다.
		//이 자기자신에게서 나가는 공격이고, 발동이 되고, 이 스킬은 쿨타임이 가능할 때
		if(Attacker == Owner && sk != this && IsNeedAddAttack(IsCritical, bPiercing, bEvasion) && IsUsable())
		{
			// Damage of the triggering hit, used as the base for every jump in the fixed-damage
			// mode.
			fFirstDamage = fDamage;
			MakeSequence(Victim);
			ChainAttack(Victim);
			// Starting the cooldown after the chain begins makes IsUsable reject new triggers
			// until it ends.
			StartTime = Time.time;
		}

		return true;
	}
}
