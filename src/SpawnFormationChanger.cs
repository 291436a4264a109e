using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the player's start points to the party's chosen formation before the units spawn:
/// FormationA keeps the map's places, B mirrors them front to back, C mirrors them side to side
/// and D does both.
/// </summary>
public class SpawnFormationChanger : MonoBehaviour
{
	public void ChangeFormation()
	{
		PartyInfo.Formation f = Singleton<AccountInfo>.instance.PartyManager.party.GetFormation();
		if (f == PartyInfo.Formation.FormationA) return;
		GameController gc = GameController.gc != null ? GameController.gc : GetComponent<GameController>();
		if (gc == null) return;
		List<SpawnPoint> points = new List<SpawnPoint>();
		for (int slot = 0; ; ++slot)
		{
			SpawnPoint sp = gc.FindPlayerStartPoint(0, slot);
			if (sp == null) break;
			points.Add(sp);
		}
		if (points.Count < 2) return;
		Vector3 center = Vector3.zero;
		foreach (SpawnPoint sp in points) center += sp.transform.position;
		center /= points.Count;
		bool frontBack = f == PartyInfo.Formation.FormationB || f == PartyInfo.Formation.FormationD;
		bool sideSide = f == PartyInfo.Formation.FormationC || f == PartyInfo.Formation.FormationD;
		foreach (SpawnPoint sp in points)
		{
			Vector3 p = sp.transform.position;
			if (frontBack) p.x = 2f * center.x - p.x;
			if (sideSide) p.z = 2f * center.z - p.z;
			sp.transform.position = p;
		}
	}
}
