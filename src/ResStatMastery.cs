/*
 * Stat-mastery row for one hero class. HeroClass is decrypted with the static key. order,
 * maxPoint, valuePerPoint and type use currentKeyBytes, which is built from encryptedHeroClass and
 * Key, so the hero class string also serves as the per-row key and must be present. Each property
 * decrypts and parses again on every read.
 */
#region USING
using UnityEngine;
using System;
using System.Text;
using Utility;
using System.Globalization;
#endregion // USING

[Serializable]
public class ResStatMastery
{
	public static byte[] keyBytes;

	[SerializeField]
	public String encryptedHeroClass;

	[NonSerialized]
	private byte[] CurrentKeyBytes = null;
	[SerializeField]
	public String encryptedOrder;
	[SerializeField]
	public String encryptedMaxPoint;
	[SerializeField]
	public String encryptedValuePerPoint;
	[SerializeField]
	public String encryptedType;

	#region ENCRYPTION KEY AND FUNCTIONS
	public static readonly string Key = "ldfIlI32|";
	public static byte[] key
	{
		get {
			if (keyBytes == null)
			{
				keyBytes = Encoding.UTF8.GetBytes(Key);
			}
			
			return keyBytes;
		}
	}
	
	public ResCreature.eClass HeroClass { 
		get { 
			// Text decrypted from encryptedHeroClass becomes the enum through Game.ParseToEnum.
			return (ResCreature.eClass)Game.ParseToEnum<ResCreature.eClass>(PacketCryptoServiceProvider.Decrypt(encryptedHeroClass, key), true);
		} 
	}	
	
	
	// Various variables which need only one more Encrypt/Decrypt call on top of key Encryption
	public byte[] currentKeyBytes
	{
		get
		{
			// Throws NullReferenceException on a row with no hero class, before any per-row field
			// can decrypt.
			if (string.IsNullOrEmpty(encryptedHeroClass))
				throw new System.NullReferenceException ();

			if (CurrentKeyBytes == null)
				CurrentKeyBytes = Encoding.UTF8.GetBytes(Game.AppendString(encryptedHeroClass, Key));

			return CurrentKeyBytes;
		}
	}

	/// <summary>
	/// Plain ints, not encrypted.
	/// </summary>
	public int isPercentType;
	public int dotCipher;
	
	public int order { 
		get { 
			return Int32.Parse(PacketCryptoServiceProvider.Decrypt(encryptedOrder, currentKeyBytes));
		} 
	}

	public float maxPoint { 
		get { 
			// Invariant culture parses "0.5" as one half on any device locale.
			return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedMaxPoint, currentKeyBytes), CultureInfo.InvariantCulture);
		} 
	}

	public float valuePerPoint { 
		get { 
			return float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedValuePerPoint, currentKeyBytes), CultureInfo.InvariantCulture);
		} 
	}

	public UnitStat.EUnitStat type { 
		get { 
			return (UnitStat.EUnitStat)Game.ParseToEnum<UnitStat.EUnitStat>(PacketCryptoServiceProvider.Decrypt(encryptedType, currentKeyBytes), true);
		} 
	}
	
	#endregion // ENCRYPTION KEY AND FUNCTIONS
}
