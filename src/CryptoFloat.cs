using System;
using UnityEngine;

/// <summary>
/// A float kept in memory only masked by a random key, so the plain number is never stored;
/// ReassignValue masks it again under a new key.
/// </summary>
public class CryptoFloat
{
	static readonly System.Random rng = new System.Random();
	public readonly string name;
	int mask;
	int masked;

	public CryptoFloat(string name, float value = 0f)
	{
		this.name = name;
		this.value = value;
	}

	public float value
	{
		get { return BitConverter.Int32BitsToSingle(masked ^ mask); }
		set { lock (rng) mask = rng.Next(); masked = BitConverter.SingleToInt32Bits(value) ^ mask; }
	}

	public void ReassignValue()
	{
		value = value;
	}
}

/// <summary>A float kept masked (see CryptoFloat), named by a string key.</summary>
public class CryptoFloatWithString : CryptoFloat
{
	public CryptoFloatWithString(string name) : base(name, 0f) { }
}

/// <summary>A double kept masked by a random key, named by a string key.</summary>
public class CryptoBigDoubleWithString
{
	static readonly System.Random rng = new System.Random();
	public readonly string name;
	long mask;
	long masked;

	public CryptoBigDoubleWithString(string name)
	{
		this.name = name;
		value = 0.0;
	}

	public double value
	{
		get { return BitConverter.Int64BitsToDouble(masked ^ mask); }
		set { lock (rng) mask = rng.NextInt64(); masked = BitConverter.DoubleToInt64Bits(value) ^ mask; }
	}
}

/// <summary>PlayerPrefs whose values are stored encrypted, each under its own key name.</summary>
public static class EncryptedPlayerPrefs
{
	static byte[] KeyOf(string key) { return System.Text.Encoding.UTF8.GetBytes("EncryptedPlayerPrefs" + key); }

	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, Utility.PacketCryptoServiceProvider.Encrypt(value, KeyOf(key))); }

	public static string GetString(string key, string defaultValue = "")
	{
		return PlayerPrefs.HasKey(key) ? Utility.PacketCryptoServiceProvider.Decrypt(PlayerPrefs.GetString(key), KeyOf(key)) : defaultValue;
	}

	public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

	public static int GetInt(string key)
	{
		int v;
		return int.TryParse(GetString(key), out v) ? v : 0;
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
}

/// <summary>What the game tells the server about the device.</summary>
public static class DeviceInfo
{
	/// <summary>1: Android, 2: iOS; the player runs as an Android device.</summary>
	public static int osType = 1;
	public static string DeviceName { get { return SystemInfo.deviceModel; } }
	public static string DeviceID { get { return SystemInfo.deviceUniqueIdentifier; } }
	/// <summary>No push service: empty until one hands a token.</summary>
	public static string PushToken = string.Empty;
	/// <summary>No advertising service: empty.</summary>
	public static string advertisingID = string.Empty;
}

/// <summary>Multiple render targets: the stand-in renderer draws nothing and has none.</summary>
public static class MRT
{
	public static bool isSupportedMRT { get { return false; } }
}

/// <summary>The class a downloaded assembly provides by name (IDFManager).</summary>
public interface IDF
{
}
