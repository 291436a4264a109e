/*
 * Tracks the account's active global buffs: at most one event buff and one shop buff per buff
 * class, plus a single guild buff, each with an end time checked against AccountInfo.ServerTime.
 * AddBuff and RemoveBuff change the set. UpdateRemainTime drops expired entries and pauses global
 * buffs through AccountInfo once nothing remains. The query methods sum, list or test what is
 * stored.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBuffInfo
{
	/// <summary>
	/// Keyed by buff class, so adding an event buff of a class already held replaces the stored one
	/// only if the new one ends later.
	/// </summary>
	public Dictionary<ResGlobalBuff.eClass, BuffInfo> DicEventType = new Dictionary<ResGlobalBuff.eClass, BuffInfo>();
	public Dictionary<ResGlobalBuff.eClass, BuffInfo> DicShopType = new Dictionary<ResGlobalBuff.eClass, BuffInfo>();
	/// <summary>
	/// Single slot: every guild buff that is added overwrites it, whatever its class or end time.
	/// </summary>
	public BuffInfo GuildType = null;

	public void Clear()
	{
		DicEventType.Clear();
		DicShopType.Clear();
		GuildType = null;
	}

	//----------------------------------------------------------------------//
	public void AddBuff(BuffInfo NewBuff)
	{
		// A buff that has already ended is dropped before any notification or unpausing happens.
		if(NewBuff.DtEndTime < AccountInfo.ServerTime)
			return;

		switch(NewBuff.ResBuff.Type)
		{
		case ResGlobalBuff.eType.Event:
		case ResGlobalBuff.eType.shop:
			{
				Dictionary<ResGlobalBuff.eClass, BuffInfo> dicBuffs = DicEventType;
				if(NewBuff.ResBuff.Type == ResGlobalBuff.eType.shop)
					dicBuffs = DicShopType;

				if(dicBuffs.ContainsKey(NewBuff.ResBuff.Class) == true)
				{
					// The buff that ends later is kept; with equal end times the existing entry
					// stays.
					if(dicBuffs[NewBuff.ResBuff.Class].DtEndTime < NewBuff.DtEndTime)
						dicBuffs[NewBuff.ResBuff.Class] = NewBuff;
				}
				else
					dicBuffs.Add(NewBuff.ResBuff.Class, NewBuff);
			}
			break;
		case ResGlobalBuff.eType.guildbuff:
			GuildType = NewBuff;
			break;
		}

		// Notification and unpausing run for every buff that has not ended, even when the stored
		// buff was kept or the type matched no case.
		if( AccountInfo.ChangeGlobalBuffNoti != null )
		{
			AccountInfo.ChangeGlobalBuffNoti();
		}
		Singleton<AccountInfo>.instance.PauseGlobalBuff(false);
	}

	/// <summary>
	/// Resolves the index to a resource, so it removes whatever buff of that type and class is
	/// stored; no change notification is raised.
	/// </summary>
	public void RemoveBuff(int iIndex)
	{
		ResGlobalBuff res = Singleton<ResourceManager>.instance.GetResGlobalBuff(iIndex);
		if(res == null)
			return;

		switch(res.Type)
		{
		case ResGlobalBuff.eType.Event:
		case ResGlobalBuff.eType.shop:
			{
				Dictionary<ResGlobalBuff.eClass, BuffInfo> dicBuffs = DicEventType;
				if(res.Type == ResGlobalBuff.eType.shop)
					dicBuffs = DicShopType;

				dicBuffs.Remove(res.Class);
			}
			break;
		case ResGlobalBuff.eType.guildbuff:
			// The guild slot is cleared whatever class the indexed resource has.
			GuildType = null;
			break;
		}
	}

	public bool UpdateRemainTime()
	{
		bool isChanged = false;

		// Expired keys are collected first and removed afterwards, because a Dictionary cannot be
		// modified while it is being enumerated.
		List<ResGlobalBuff.eClass> removeList = new List<ResGlobalBuff.eClass>();
		foreach(KeyValuePair<ResGlobalBuff.eClass, BuffInfo> kvp in DicEventType)
		{
			if(kvp.Value.DtEndTime >= AccountInfo.ServerTime)
				continue;

			isChanged = true;
			removeList.Add(kvp.Key);
		}

		for(int i=0; i<removeList.Count; i++)
		{
			DicEventType.Remove(removeList[i]);
		}
		removeList.Clear();

		foreach(KeyValuePair<ResGlobalBuff.eClass, BuffInfo> kvp in DicShopType)
		{
			if(kvp.Value.DtEndTime >= AccountInfo.ServerTime)
				continue;

			isChanged = true;
			removeList.Add(kvp.Key);
		}

		for(int i=0; i<removeList.Count; i++)
		{
			DicShopType.Remove(removeList[i]);
		}
		removeList.Clear();

		if(GuildType != null && GuildType.DtEndTime <= AccountInfo.ServerTime)
		{
			GuildType = null;
			isChanged = true;
		}

		// Once every slot is empty, global buffs are paused; AddBuff unpauses them.
		if( IsValid() == false )
		{
			Singleton<AccountInfo>.instance.PauseGlobalBuff(true);
		}

		return isChanged;
	}

	public bool IsValid()
	{
		return DicEventType.Count > 0 || DicShopType.Count > 0 || GuildType != null;
	}

	/// <summary>
	/// Appends to the caller's list without clearing it, then sorts the whole list, including
	/// entries that were already there, by end time, soonest first; any type other than guildbuff
	/// and shop reads the event dictionary.
	/// </summary>
	public void GetBuffListOfType(ResGlobalBuff.eType Type, ref List<BuffInfo> ListBuff)
	{
		if(Type == ResGlobalBuff.eType.guildbuff)
		{
			if(GuildType != null)
				ListBuff.Add(GuildType);
		}
		else
		{
			Dictionary<ResGlobalBuff.eClass, BuffInfo> dicBuffs = DicEventType;
			if(Type == ResGlobalBuff.eType.shop)
				dicBuffs = DicShopType;

			foreach(KeyValuePair<ResGlobalBuff.eClass, BuffInfo> kvp in dicBuffs)
			{
				ListBuff.Add(kvp.Value);
			}
		}

		if(ListBuff.Count > 1)
			ListBuff.Sort(new System.Comparison<BuffInfo>(SortBuff));
	}

	int SortBuff(BuffInfo Buff1, BuffInfo Buff2)
	{
		if(Buff1.DtEndTime < Buff2.DtEndTime)	return -1;
		else if(Buff1.DtEndTime > Buff2.DtEndTime)	return 1;

		return 0;
	}

	//----------------------------------------------------------------------//
	public float GetBuffValue(ResGlobalBuff.eClass eClass)
	{
		// Sums fValue1 from the event, shop and guild buffs of this class. For a class that is not
		// fixed-value the sum is treated as a percent, so event 15 plus shop 10 gives 25, scaled
		// to 0.25, and a decrease class turns that into -0.25.
		float value = 0f;

		if(DicEventType.ContainsKey(eClass) == true)
			value += DicEventType[eClass].ResBuff.fValue1;
		if(DicShopType.ContainsKey(eClass) == true)
			value += DicShopType[eClass].ResBuff.fValue1;
		if(GuildType != null && GuildType.ResBuff.Class == eClass)
			value += GuildType.ResBuff.fValue1;

		if(value == 0f)
			return 0f;

		if(ResGlobalBuff.bIsFixValueClass(eClass) == false)
			value *= 0.01f;
		
		if(ResGlobalBuff.bIsDecreaseClass(eClass) == true)
			value *= -1f;

		return value;
	}

	public float GetBuffValue(ResGlobalBuff.eType eType, ResGlobalBuff.eClass eClass)
	{
		float value = 0f;

		switch(eType)
		{
		case ResGlobalBuff.eType.Event:
		case ResGlobalBuff.eType.shop:
			{
				Dictionary<ResGlobalBuff.eClass, BuffInfo> dicBuffs = DicEventType;
				if(eType == ResGlobalBuff.eType.shop)
					dicBuffs = DicShopType;

				if(dicBuffs.ContainsKey(eClass) == true)
					value += dicBuffs[eClass].ResBuff.fValue1;
			}
			break;
		case ResGlobalBuff.eType.guildbuff:
			if(GuildType == null)	return 0f;
			if(GuildType.ResBuff.Class == eClass)
				value += GuildType.ResBuff.fValue1;
			break;
		}

		if(value == 0f)
			return 0f;

		if(ResGlobalBuff.bIsFixValueClass(eClass) == false)
			value *= 0.01f;

		if(ResGlobalBuff.bIsDecreaseClass(eClass) == true)
			value *= -1f;

		return value;
	}

	//----------------------------------------------------------------------//
	public bool IsAlreadyHave(ResGlobalBuff.eType eType, ResGlobalBuff.eClass eClass)
	{
		// For guildbuff the single slot must also match the class; any other type yields false.
		switch(eType)
		{
		case ResGlobalBuff.eType.Event:
		case ResGlobalBuff.eType.shop:
			{
				Dictionary<ResGlobalBuff.eClass, BuffInfo> dicBuffs = DicEventType;
				if(eType == ResGlobalBuff.eType.shop)
					dicBuffs = DicShopType;

				return dicBuffs.ContainsKey(eClass);
			}
		case ResGlobalBuff.eType.guildbuff:
			if(GuildType == null)	return false;
			return GuildType.ResBuff.Class == eClass;
		}

		return false;
	}
}
