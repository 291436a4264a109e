/*
 * Holds account-wide tables as public fields on a Unity component. These are account level rows,
 * hero inventory expansion, raid rank marks, guild trophy points and balance data, plus power
 * formula strings with their float coefficient arrays.
 */
using UnityEngine;
using Utility;

public class AccountDataStorage : MonoBehaviour 
{
	public ResAccountExp[]	            data;
	public ResHeroInvenExpand	        HeroInvenExpand;
    public ResRaidRankMark[]            RaidMarkData;
    public int[]                        GuildMarkTrophyPoints;
    public ResBalanceData               BalanceData;

    public string                       HeroPower_Expr;
    public string                       DKPower_Expr;
    public string                       ItemPower_Expr;
    public string                       ItemPower_Expr_Sealed;

    public float[]                      HeroPowerValues;
    public float[]                      DKPowerValues;
    public float[]                      ItemPowerValues;
    public float[]                      SpellPowerValues;
}
