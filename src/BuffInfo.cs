/*
 * Item entry that also looks up its global buff resource by buff index and keeps an end time.
 */
using System;

public class BuffInfo : ItemInfo
{
	public ResGlobalBuff ResBuff;
	public DateTime	DtEndTime = new DateTime();

	public BuffInfo( System.Int64 InUID, System.Int32 iResIndex, System.Int32 iBuffIndex ) : base( InUID, iResIndex )
	{
		ResBuff = Singleton<ResourceManager>.instance.GetResGlobalBuff( iBuffIndex );
	}
}
