using System;
using UnityEngine;
using Utility;
using System.Globalization;

/// <summary>
/// Spawn table row: one enemy of a map's spawn set (Index = ResMap.SpawnIndex). The values are
/// encrypted strings under the row's key (its encrypted index followed by Key), decrypted on
/// every get. UnitGroupIndex, when above 0, names a SpawnGroup to pick the unit from.
/// </summary>
[Serializable]
public class SpawnData
{
	public static byte[] keyBytes;
	public static readonly string Key = "SPAWN_KEY_PLACEHOLDER";
	public static byte[] key { get { if (keyBytes == null) keyBytes = System.Text.Encoding.UTF8.GetBytes(Key); return keyBytes; } }
	[NonSerialized]
	private byte[] CurrentKeyBytes;
	public byte[] currentKeyBytes { get { if (string.IsNullOrEmpty(encryptedIndex)) throw new NullReferenceException(); if (CurrentKeyBytes == null) CurrentKeyBytes = System.Text.Encoding.UTF8.GetBytes(encryptedIndex + Key); return CurrentKeyBytes; } }

	public string encryptedIndex;
	public string encryptedAreaIndex;
	public string encryptedSpawnPointIndex;
	public string encryptedSpawnTime;
	public string encryptedWave;
	public string encryptedUnitIndex;
	public string encryptedUnitLevel;
	public string encryptedUnitGrade;
	public string encryptedUnitSkillLevel;
	public int UnitGroupIndex;

	int Int(string s) { return string.IsNullOrEmpty(s) ? 0 : int.Parse(PacketCryptoServiceProvider.Decrypt(s, currentKeyBytes)); }

	public int Index { get { return int.Parse(PacketCryptoServiceProvider.Decrypt(encryptedIndex, key)); } }
	public virtual int AreaIndex { get { return Int(encryptedAreaIndex); } set { } }
	public virtual int SpawnPointIndex { get { return Int(encryptedSpawnPointIndex); } set { } }
	public virtual float SpawnTime { get { return string.IsNullOrEmpty(encryptedSpawnTime) ? 0f : float.Parse(PacketCryptoServiceProvider.Decrypt(encryptedSpawnTime, currentKeyBytes), CultureInfo.InvariantCulture); } set { } }
	public virtual int Wave { get { return Int(encryptedWave); } set { } }
	public int UnitIndex { get { return Int(encryptedUnitIndex); } }
	public int UnitLevel { get { return Int(encryptedUnitLevel); } }
	public int UnitGrade { get { return Int(encryptedUnitGrade); } }
	public int UnitSkillLevel { get { return Int(encryptedUnitSkillLevel); } }
}

/// <summary>
/// A spawn place made at run time (player slots, raid bosses, guild war units): plain values.
/// </summary>
public class SpawnDataNonEncrypt : SpawnData
{
	public override int AreaIndex { get; set; }
	public override int SpawnPointIndex { get; set; }
	public override float SpawnTime { get; set; }
	public override int Wave { get; set; }
}

/// <summary>One candidate unit of a spawn group.</summary>
[Serializable]
public class SpawnGroupData
{
	public int CharIndex;
}

/// <summary>Spawn group row: the units a spawn entry with this GroupIndex picks from (treasure maps, per month).</summary>
[Serializable]
public class SpawnGroup
{
	public int GroupIndex;
	public SpawnGroupData[] datas;
}
