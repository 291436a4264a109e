/*
 * Links a reward index to a destiny block type and group given as bytes.
 */
using UnityEngine;

[System.Serializable]
public class ResDestinyBlockMission
{
    public int      iRewardIndex;
    public byte     iBlockType;
    public byte     iBlockGroup;
}
