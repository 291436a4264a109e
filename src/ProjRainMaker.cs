/*
 * Drops a given number of projectiles as rain over the area where living enemies of the owner
 * stand. SpawnProj finds the bounding box of those units on x and z, picks a random landing point
 * inside it for each projectile and a start point 8 units above, then releases one projectile per
 * AppearTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjRainMaker : MonoBehaviour {
	public void		Play (GameController InGC, Unit InOwner, int InProjID, int InCount, float InSpeed, float InAppearTime = 0.3f) {
		StartCoroutine (SpawnProj (InGC, InOwner, InProjID, InCount, InSpeed, InAppearTime));
	}

	IEnumerator		SpawnProj (GameController GC, Unit Owner, int ProjID, int Count, float Speed, float AppearTime = 0.3f) {
		Vector3[]	RandPos = new Vector3[Count];
		Vector3[]	RandDest = new Vector3[Count];

		float LowX = 999999;
		float HighX = -99999;

		float PosY = 0;

		float LowZ = 999999;
		float HighZ = -99999;
		
		for ( int i = 0; i < GC.GetCurrentAreaUnitNum (); ++i ) {
			Unit ut = GC.GetCurrentAreaUnit (i);
			if ( ut.GetTeamIndex () != Owner.GetTeamIndex () &&
			     ut.isDied == false ) {
				PosY = ut.tr.position.y;
				if ( LowX > ut.tr.position.x ) {
					LowX = ut.tr.position.x;
				}
				if ( HighX < ut.tr.position.x ) {
					HighX = ut.tr.position.x;
				}
				if ( LowZ > ut.tr.position.z ) {
					LowZ = ut.tr.position.z;
				}
				if ( HighZ < ut.tr.position.z ) {
					HighZ = ut.tr.position.z;
				}
			}
		}
		LowX -= 5;
		HighX += 5;
		LowZ -= 2;
		HighZ += 2;
		
		for ( int i = 0; i < Count; ++i ) {
			// The int overload of Random.Range excludes its max, so with enemies spanning x 3.7 to
			// 10.2 the widened range -1.3 to 15.2 truncates to -1 and 15, giving landing x from -1
			// to 14.
			RandDest[i].x = Random.Range ((int)LowX, (int)HighX);
			RandDest[i].y = PosY;
			RandDest[i].z = Random.Range ((int)LowZ, (int)HighZ);
			RandPos[i].x = RandDest[i].x + (Random.Range(0, 6) - 3);
			RandPos[i].y = PosY + 8;
			RandPos[i].z = RandDest[i].z + (Random.Range(0, 6) - 3);
		}

		while ( true ) {
			if ( Count <= 0 ) {
				yield break;
			}
			Projectile	p = Singleton<ProjectilePool>.instance.GetProjectile (ProjID);
			p.SetRainFall (RandPos[Count - 1], RandDest[Count - 1], Speed);
			--Count;
			yield return new WaitForSeconds (AppearTime);
		}
	}
}
