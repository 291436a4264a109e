/// <summary>
/// Defines a summoned unit bound to the unit and skill that created it. The static Create adds the
/// component to a GameObject, then runs the instance Create. That method takes its team from the
/// owner, draws the next unit index from the game controller, builds its info, attaches model,
/// collider, action and AI controllers, and leaves the object inactive. Area is read from the
/// owner. Attack power can come from the owner when the flag is set.
/// </summary>
public class Minion : Unit
{
    /// <summary>
    /// Off by default, so GetAttackPower uses the minion's own value until userOwnerAttackPower is
    /// set.
    /// </summary>
    protected bool bUseOwnerAttackPower = false;

    public Minion() : base() { }

    static public Unit Create(UnityEngine.GameObject go, int iResIndex, GameController InGC, Unit InOwner, Skill skSummon)
    {
        Minion minion = go.AddComponent<Minion>();
        minion.Create(iResIndex, InGC, InOwner, skSummon);

        return minion;
    }

    // 내가 호출된 소환수인가.
    public override bool isSummon
    {
        get
        {
            return true;
        }
    }


    private Unit Owner;	// 나를 소환한 주인
    private Skill OwnerSkill;	// 소환시킨 스킬

    /// <summary>
    /// The getter reads the owner's area, while the setter stores into the base value, which this
    /// getter does not read back.
    /// </summary>
    public override int area
    {
        get
        {
            // Owner is only assigned in the instance Create, so reading area before Create has run
            // dereferences a null owner.
            return Owner.area;
        }
        set
        {
            base.area = value;
        }
    }
    public bool userOwnerAttackPower
    {
        get
        {
            return bUseOwnerAttackPower;
        }
        set
        {
            bUseOwnerAttackPower = value;
        }
    }

    [System.ObsoleteAttribute("This function is obsolete. Use Create( int iResIndex, GameController InGC, Unit InOwner, Skill skSummon ) instead")]
    public override bool Create(GameController InGC, HeroInfo hInfo, int iTeam, SpawnData sd)
    {
        return base.Create(InGC, hInfo, iTeam, sd);
    }

    public override Unit GetOwner()
    {
        return Owner;
    }

    public virtual bool Create(int iResIndex, GameController InGC, Unit InOwner, Skill skSummon)
    {
        thisGameObject = gameObject;
        GC = InGC;
        Owner = InOwner;
        OwnerSkill = skSummon;
        // A minion always fights on its owner's team; InOwner must not be null here.
        TeamIndex = InOwner.GetTeamIndex();

        // Post-increment: if the controller's counter is 7, this unit gets index 7 and the counter
        // moves to 8, so each summon gets its own index.
        Index = GC.CurrentUnitIndex++;

		heroInfo = new MinionInfo( 2/*RES_ID*/, iResIndex, Owner, OwnerSkill );

		AttachModel();
        SetCollider();
		AttachActionController();
		AttachAIController( typeof(AIController_Minion) );

		// The summon is left inactive after creation; whoever spawns it has to activate the
		// GameObject.
		if( thisGameObject.activeSelf )
			thisGameObject.SetActive( false );

		// Runs after every controller is attached, so subclass overrides (Clone's is empty) can
		// rely on them.
		InitSkills();

		return true;
	}

    public override float GetAttackPower()
    {
        // Uses the owner's attack power only when the flag is on and an owner exists; otherwise it
        // falls back to the unit's own value.
        if (bUseOwnerAttackPower && GetOwner() != null)
        {
            return CalculateGameManager.instance.GetCalculateGame().GetAttackPower(GetOwner());
        }

        return base.GetAttackPower();
    }
    protected override void SetActive_Skills(bool b)
    {
        // Does nothing when deactivating, and does not call the base version in either case.
        if (b)
        {
            for (int i = 0; i < Skills.Count; ++i)
                if (Skills[i].gameObject.activeSelf)
                {
                    Skills[i].gameObject.SetActive(false);
                    Skills[i].gameObject.SetActive(true);
                }
                else Skills[i].gameObject.SetActive(b);
        }
    }
}
