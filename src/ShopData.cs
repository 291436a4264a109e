/*
 * Declares shop-related tables: summon books, soul stones, products, the treasure shop, in-app
 * products, growth packages and summon points. ShopDataStorage holds several of them as arrays.
 * Book date strings parse to DateTime on request and fall back to Game.DBTimeMinValue. In-app
 * product identifiers are stored encrypted and decrypted on each read. CheckBookCount gates summon
 * book use and reports a shortage in a popup.
 */
using UnityEngine;
using System;
using Utility;
using System.Text;
using System.Security.Cryptography;

[Serializable]
public class ResSpellsBook
{
	public bool IsAllwaysShow;
	public int ItemIndex;
	public eConsumeType ConsumeType;
	public int Price;
	public int Price_OnceMore;
	public int NeedCount;
	public string StartDate;
	public string EndDate;
	public ResSpecialSpell[] SpecilInfo;
	public string DescKey;
	public string Desc
	{
		get { return Localization.Get(DescKey); }
	}
	/// <summary>
	/// Owned count, hidden in the inspector; CheckBookCount compares it against the requirement.
	/// </summary>
	[HideInInspector]
	public int HasCount;

	#region UTILITY_METHODS
	public DateTime GetStartDateTime()
	{
		DateTime result;
		// An unparsable StartDate yields Game.DBTimeMinValue instead of throwing.
		if(!DateTime.TryParse(StartDate, out result))
		{
			result = Game.DBTimeMinValue;
		}
		return result;
	}

	public DateTime GetEndDateTime()
	{
		DateTime result;
		if (!DateTime.TryParse(EndDate, out result))
		{
			result = Game.DBTimeMinValue;
		}
		return result;
	}

    public bool CheckBookCount(int use_count = 1)
    {
        // Needs NeedCount per use: NeedCount 10 and use_count 3 require 30, so HasCount 25 opens
        // the shortage popup and returns false.
        if(HasCount < NeedCount * use_count)
        {
            ResItem item = Singleton<ResourceManager>.instance.GetResItem(ItemIndex);
            Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_LowSummonBook), item.Name, item.Name);
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Game.sharedSB.ToString());
            // Clears the shared builder so its next user starts empty.
            Game.sharedSB.Length = 0;
            return false;
        }

        return true;
    }
	#endregion
}

[Serializable]
public class ResSoulStone
{
	public int NeedSoulStone;
	public int Cost;
}

[Serializable]
public class ResShop
{
	public int				ProductID;
	public int				Category1;
    public ResItem.eType    Type;
	public bool				IsRepeatLottery;
	public string			ProductNameKey;
	public string			ProductName
	{
		get { return Localization.Get(ProductNameKey); }
	}
	public eConsumeType		ConsumeType;
	public int				eventicon;
	public int				ItemIndex;
	public ePackagePopupType PopupType;
	public string			PopupImage;
	public string			ShopIcon;
	public string			Item_DescriptionKey;
	public string			Item_Description
	{
		get { return Localization.Get(Item_DescriptionKey); }
	}
	public string			StickerNameKey;
	public string			StickerName
	{
		get { return Localization.Get(StickerNameKey); }
	}
}

[Serializable]
public class ResTreasureShop
{
	public int					iMaxSlot;
	public int					iRefreshMinute;
	public int					iRefreshCost;
	public int[]				iSlotExpand_Gold;
	public int[]				iSlotExpand_Crystal;
}

[Serializable]
public class ResInAppProduct
{
	public static readonly string Key = "IN_APP_PRODUCT_KEY_PLACEHOLDER";

	public static byte[] keyBytes;
	public static byte[] key
	{
		get
		{
			if (keyBytes == null)
			{
				keyBytes = Encoding.UTF8.GetBytes(Key);
			}
			return keyBytes;
		}
	}
	[NonSerialized]
	private byte[] CurrentKeyBytes;
	public byte[]	currentKeyBytes
	{
		get
		{
			// Same scheme as the other encrypted tables: the per-instance key needs
			// encryptedIndex, is built once and is not serialized.
			if (string.IsNullOrEmpty(encryptedIndex))
				throw new NullReferenceException();

			if (CurrentKeyBytes == null)
			{
				CurrentKeyBytes = Encoding.UTF8.GetBytes(Game.AppendString(encryptedIndex, Key));
			}
			return CurrentKeyBytes;
		}
	}
	public string	encryptedIndex;
	public int		Index
	{
		// Decrypts with the shared static key and parses on every read; non-numeric plaintext
		// makes int.Parse throw.
		get { return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key)); }
	}
	public string	encryptedProductID_GooglePlayStore;
	public string	ProductID
	{
		// Of the store identifier fields, only encryptedProductID_GooglePlayStore has a decrypting
		// accessor in this class; the others stay encrypted strings.
		get { return PacketCryptoServiceProvider.Decrypt(encryptedProductID_GooglePlayStore, key); }
	}
	public string	encryptedProductID_AppleStore;
	public string	encryptedProductID_OneStore;
    public string encryptedProductID_KakaoStore;
}

[Serializable]
public class ResGrowthPackage
{
	public int		accountLevel;
	public int		itemIndex;
}

[Serializable]
public class ResSummonPoint
{
    public int     grade;
    public int      summonPoint;
    public int      itemIndex;
}

public class ShopDataStorage : MonoBehaviour
{
	public ResSpellsBook[]		SpellBookData;
	public ResSoulStone[]		SoulStoneData;
	public ResShop[]			ShopData;
	public ResTreasureShop		TreasureShopData;
	public ResInAppProduct[]	InAppProductData;
	public ResSummonPoint[]		SummonPointData;
}
