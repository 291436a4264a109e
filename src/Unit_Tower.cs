/// <summary>A tower: stands where it spawns, turns to no one and fights through AIController_Tower.</summary>
public class Unit_Tower : Unit
{
	public override bool bLookAtTarget => false;
	public override bool canTouchType => false;
	public override bool bApplyGlobalBuff => false;

	public override void AttachAIController(System.Type aiType = null)
	{
		base.AttachAIController(aiType ?? typeof(AIController_Tower));
	}
}
