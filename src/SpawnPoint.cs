/*
 * Inspector data marking a spawn location by index, area, team and slot; it has no behaviour.
 */
using UnityEngine;

[System.Serializable]
public class SpawnPoint : MonoBehaviour
{
	public int Index = 0;
	public int AreaIndex = 0;
	public int TeamIndex = 0;

	public bool bIsPlayerStart = false;

	public int SlotIndex = 0; 

	public int NextMoveIndex = 0; 

	void Start ()
    {
		
	}
}
