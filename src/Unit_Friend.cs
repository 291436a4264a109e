using UnityEngine;

/// <summary>
/// A friend's hero brought into battle: made hidden at the first player start point and
/// summoned next to a unit of the party, a limited number of times (-1: any number) and not
/// before canSummonTime.
/// </summary>
public class Unit_Friend : Unit
{
	public const float SummonCoolTime = 20f;
	public const float GlobalCoolTime = 5f;

	public int SummonCount;
	public float canSummonTime;

	public override bool isFirend => true;

	public static Unit_Friend Create(GameObject go, HeroInfo hInfo, GameController gc, int iSummonCount)
	{
		SpawnPoint sp = gc.FindPlayerStartPoint(0, 0);
		if (hInfo == null || sp == null) return null;
		Unit_Friend ut = go.AddComponent<Unit_Friend>();
		SpawnDataNonEncrypt sd = new SpawnDataNonEncrypt();
		sd.AreaIndex = gc.currentArea;
		sd.SpawnPointIndex = sp.Index;
		ut.Create(gc, hInfo, 0, sd);
		ut.SummonCount = iSummonCount;
		return ut;
	}

	/// <summary>Any friend summoned holds the others back a few seconds.</summary>
	public void SetGlobalCoolTime()
	{
		canSummonTime = Mathf.Max(canSummonTime, Time.time + GlobalCoolTime);
	}

	public bool FriendCall(Unit near)
	{
		if (SummonCount == 0 || Time.time < canSummonTime || (isSpawn && !isDied)) return false;
		if (near != null) SetPosition(near.GetFeetPosition());
		Spawn(true);
		SetHP(GetMaxHP());
		GC.AddCurrentAreaUnit(this);
		ChangeAIState(AIController.State.FindTarget, true);
		if (SummonCount > 0) --SummonCount;
		canSummonTime = Time.time + SummonCoolTime;
		GC.AfterSummonFriend(this);
		return true;
	}
}
