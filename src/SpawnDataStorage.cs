/*
 * Inspector-held arrays of spawn entries and spawn groups, with no logic.
 */
using UnityEngine;

public class SpawnDataStorage : MonoBehaviour
{
	public SpawnData[]				data;
	public SpawnGroup[]			dataGroup;
}
