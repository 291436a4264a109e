/// <summary>A hero of the tutorial party: never takes the lobby's global buffs.</summary>
public class Unit_Tutorial : Unit
{
	public override bool bApplyGlobalBuff => false;
}
