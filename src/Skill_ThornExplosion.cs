/// <summary>
/// Reuses Skill_AbsoluteSword's behavior unchanged, adding no members of its own.
/// </summary>
public class Skill_ThornExplosion : Skill_AbsoluteSword
{
}
