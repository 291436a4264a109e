/*
 * One account level row: accrued experience, key and heart caps, and hero and item inventory
 * sizes.
 */
using UnityEngine;

[System.Serializable]
public class ResAccountExp
{
    public int Level;
    public int ExpAccrue;
    public int KeyMax;
    public int HeartMax;

    public int InvenHero;
    public int InvenItem;
}
