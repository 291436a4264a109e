/*
 * Defines the battle calculation's contract: setup and end calls, per-unit stat getters, and the
 * attack, damage and heal steps. Ref parameters show what an implementation may change: TakeDamage
 * can alter the damage and all three result flags, TakeDamage_Buffer only the damage amounts, and
 * PostTakeDamage gets values it cannot change.
 */
using System.Collections;

/// <summary>
/// The battle calculation. The game holds no implementation: before a battle it downloads an
/// assembly from VersionChecker.dllURL and creates VersionChecker.className from it
/// (GameController.DownloadDYN, CalculateGameManager). Stats are read from Unit and UnitStat.
/// </summary>
public interface ICalculateGame
{
	void Init();
	/// <summary>
	/// End and WhySoSerious return IEnumerator, so a caller drives them step by step, as a Unity
	/// coroutine.
	/// </summary>
	IEnumerator End(GameController gc);
	IEnumerator WhySoSerious();
	void NetEnd(NetWork_Base net);
	/// <summary>
	/// The buff stats are passed by ref, so an implementation may replace the caller's object, not
	/// only set its fields.
	/// </summary>
	void Reset(ref GlobalBuffStats buffstat);
	float GetDefaultDamageAmplification();

	void UpdateBuffer(Unit ut);
	float GetAttackSpeed(Unit ut);
	float GetAttackPower(Unit ut);
	float GetDefense(Unit ut);
	/// <summary>
	/// Max HP is a double, unlike the float stats, as are the heal amounts of Heal and HealMe.
	/// </summary>
	double GetMaxHP(Unit ut);
	float GetMaxMana(Unit ut);
	float GetHPRegen(Unit ut);
	float GetManaRegen(Unit ut);
	float GetCriticalStrike(Unit ut);
	float GetCriticalStrikeRating(Unit ut);
	float GetEvasionRating(Unit ut);
	float GetSkillDamageEnhanceRating(Unit ut);
	float GetSkillHealEnhanceRating(Unit ut);
	bool GetGhost(Unit ut);
	void SetGhost(Unit ut, bool value);
	bool IsInvincible(Unit ut);

	bool Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency);
	float GetDoT(Unit Attacker, Unit Victim);
	void TakeDamage(Unit me, Unit Attacker, ref float fDamage, ref bool bCrit, ref bool bEvasion, ref bool bPiercing, Skill sk, ref float fOrigDamage, int iStep, bool isDirectly);
	void TakeDamage_Buffer(Unit me, Unit Attacker, ref float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, ref float fOrigDamage, bool isDirectly);
	void PostTakeDamage(Unit me, Unit Attacker, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage);
	bool Heal(Unit Healer, Unit HealTarget, double dHealAmount, Skill sk, Unit BloodSuckTarget);
	void HealMe(Unit Healer, Unit me, ref double dAmount, Skill sk, Unit BloodSuckTarget);
}
