/// <summary>A decoy of the player's side that still counts as a living unit when an area is cleared.</summary>
public class Unit_FakeMine : Unit
{
	public override bool isFakeMine => true;
	public override bool bApplyGlobalBuff => false;
}
