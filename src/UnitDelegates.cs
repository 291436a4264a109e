public delegate void UnitDelegate(Unit unit);
public delegate void TakeDamage_Delegate(Unit Attacker, Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage);
/// <summary>True when the subscriber takes over the crowd control that sk puts on Victim.</summary>
public delegate bool SetCrowdControl_Delegate(Unit Victim, Skill sk, float time);
public delegate void TransformResource_Delegate(Unit Target, Unit Operator, Skill sk);
