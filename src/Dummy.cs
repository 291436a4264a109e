/// <summary>
/// Defines a Clone that always gets the dummy AI controller, whatever AI type is requested. It also
/// reports that global buffs do not apply to it.
/// </summary>
public class Dummy : Clone
{
	static new public Unit Create(UnityEngine.GameObject go, int iResIndex, GameController InGC, Unit InOwner, Skill skSummon)
	{
		Dummy dummy = go.AddComponent<Dummy>();
		dummy.Create(iResIndex, InGC, InOwner, skSummon);
		
		return dummy;

	}

	public override void AttachAIController( System.Type aiType )
	{
		// Minion.Create asks for AIController_Minion, but this override ignores aiType and
		// attaches AIController_Dummy instead.
		aiController = thisGameObject.AddComponent( typeof( AIController_Dummy ) ) as AIController ;
		aiController.SetOwner( this );
	}


    public override bool bApplyGlobalBuff
    {
        get
        {
            return false;
        }
    }
}
