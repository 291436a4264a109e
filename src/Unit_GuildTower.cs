/// <summary>The guild war base tower: a tower that stays a ghost until the defending heroes fall.</summary>
public class Unit_GuildTower : Unit_Tower
{
}
