/*
 * Grants stun resistance, as a rate from Param1, to the units the skill holds as targets, and
 * StartSkill adds the owner. An empty Param4 sets OWNER mode, in which Init sets no tick interval.
 * Otherwise Init sets 0.5 seconds, and Tick adds each unit that passes IsCanTarget and removes any
 * that stops passing, clearing everything once the owner dies.
 */
using UnityEngine;

public class Skill_StunResist : Skill
{
    private enum ETargetType
    {
        ALL,
        OWNER,
    }

    private static readonly string name_Rate = "StunResist";

    private CryptoFloat encryptedIncRate = new CryptoFloat(name_Rate, 0);

    private float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

    private ETargetType TargetType = ETargetType.ALL;

	// Input -> %                                                                                  
	public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage: an evaluated 30 becomes 0.3.
        fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        if (string.IsNullOrEmpty( Res_Skill.Param4 ) == true )
        {
            TargetType = ETargetType.OWNER;
        }
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // TargetType is changed only by SetParameters, so this choice depends on it having run
        // first; otherwise the ALL default applies.
        if (TargetType == ETargetType.ALL)
        {
            TickTime = 0.5f;
        }
        else
        {
            TickTime = 0f;
        }
        TickTime_AutoAI = 0f;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override void Action()
    {
    }

    public override bool IsUsable()
    {
        return true;
    }

    public override bool IsUsableAI()
    {
        return true;
    }

	public override float GetAddResistStun_Value(Unit ut)
	{
		// The same rate is returned for every unit; ut is not consulted.
		return fIncRate;
	}

    protected override void Tick()
    {
        if (Owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        for (int iii = 0; iii < GC.GetCurrentAreaUnitNum(); iii++)
        {
            Unit u = GC.GetCurrentAreaUnit(iii);

            // The lookup comes before the test, so a unit is added only once and removed only if
            // it is listed.
            TargetElement te = FindTarget(u);
            if (Owner.IsCanTarget(u, true, true, false, true, false) == true)
            {
                if (te == null)
                {
                    AddTarget(u, null, EPlayEffectPosition.Feet, false);
                }
            }
            else
            {
                if (te != null)
                {
                    RemoveTarget(u);
                }
            }
        }
    }
}
