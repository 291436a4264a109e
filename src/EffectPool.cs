using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the battle's effect objects by effect index. Prefabs come from EffectDataStorage
/// (ResEffect rows); an index without a prefab gets a bare object carrying Effect. Also keeps
/// the per-character action effect sets that ActionController hands back.
/// </summary>
public class EffectPool : Singleton<EffectPool>
{
	static readonly string ShadowObjectName = "Shadow";
	static readonly int[] CommonEffects = { (int)EffectNumber.eFX.Warp, (int)EffectNumber.eFX.UnitLevelUp, (int)EffectNumber.eFX.GoldDrop, (int)EffectNumber.eFX.BaseDamage };

	readonly Dictionary<int, List<Effect>> pool = new Dictionary<int, List<Effect>>();
	readonly Dictionary<int, Queue<CharacterEffect[][]>> characterEffects = new Dictionary<int, Queue<CharacterEffect[][]>>();
	Dictionary<int, Object> prefabs;
	Transform root;

	public static bool IsInstantiate() { return s_Instance != null; }

	/// <summary>The blob shadow put under each unit.</summary>
	public static Object GetShadowObject()
	{
		Object o = ResourceManager.LoadData<GameObject>(AssetBundleNames.Effect, ShadowObjectName);
		return o != null ? o : new GameObject(ShadowObjectName);
	}

	Object GetPrefab(int index)
	{
		if (prefabs == null)
		{
			prefabs = new Dictionary<int, Object>();
			GameObject go = ResourceManager.LoadData<GameObject>(AssetBundleNames.Gd_7, typeof(EffectDataStorage).Name);
			EffectDataStorage storage = go != null ? go.GetComponent<EffectDataStorage>() : null;
			if (storage != null && storage.data != null)
				foreach (ResEffect r in storage.data) prefabs[r.Index] = r.EffectObject;
		}
		Object prefab;
		prefabs.TryGetValue(index, out prefab);
		return prefab;
	}

	Effect Make(int index)
	{
		if (root == null) root = new GameObject(typeof(EffectPool).Name + "Root").transform;
		Object prefab = GetPrefab(index);
		GameObject go = prefab != null ? Instantiate(prefab) as GameObject : null;
		if (go == null) go = new GameObject("Effect_" + index);
		go.transform.parent = root;
		Effect e = go.GetComponent<Effect>();
		if (e == null) e = go.AddComponent<Effect>();
		e.Index = index;
		e.Init();
		List<Effect> list;
		if (!pool.TryGetValue(index, out list)) pool[index] = list = new List<Effect>();
		list.Add(e);
		return e;
	}

	/// <summary>Makes sure count effects of the index exist before the battle needs them.</summary>
	public void ForcePrecache(EffectNumber.eFX fx, int count = 1) { ForcePrecache((int)fx, count); }
	public void ForcePrecache(int index, ResourceTable.ePreCachePool count) { ForcePrecache(index, (int)count); }
	public void ForcePrecache(int index, Effect.ePoolingState count) { ForcePrecache(index, (int)count); }

	public void ForcePrecache(int index, int count = 1)
	{
		if (index <= 0) return;
		List<Effect> list;
		int have = pool.TryGetValue(index, out list) ? list.Count : 0;
		for (int i = have; i < count; ++i) Make(index);
	}

	public void PrecacheCommonEffect()
	{
		for (int i = 0; i < CommonEffects.Length; ++i) ForcePrecache(CommonEffects[i], 1);
	}

	/// <summary>A free effect of the index (one not showing and not owned), set up for its owner; null for index 0.</summary>
	public Effect GetEffect(int index, GameObject owner = null, bool bUpdateLoc = false, bool bUpdateRot = false, bool bUpdateScale = true, float fUpPos = 0f, float fDisableTime = 0f)
	{
		if (index <= 0) return null;
		Effect e = null;
		List<Effect> list;
		if (pool.TryGetValue(index, out list))
		{
			list.RemoveAll(x => x == null);
			e = list.Find(x => !x.cachedGameObject.activeSelf && !x.HasOwner());
		}
		if (e == null) e = Make(index);
		e.SetEffectInfo(index, owner, bUpdateLoc, bUpdateRot, bUpdateScale, fUpPos, fDisableTime);
		return e;
	}

	/// <summary>A state effect for the unit and the place on its body where it shows.</summary>
	public Effect CreateEffect(EffectNumber.eFX fx, Unit ut, out Skill.EPlayEffectPosition pos)
	{
		pos = GetEffectPosition(fx);
		return ut == null ? null : GetEffect((int)fx, ut.thisGameObject, true, false, true);
	}

	static Skill.EPlayEffectPosition GetEffectPosition(EffectNumber.eFX fx)
	{
		switch (fx)
		{
		case EffectNumber.eFX.Heal: case EffectNumber.eFX.Revive: case EffectNumber.eFX.HPRecovery: case EffectNumber.eFX.Warp:
		case EffectNumber.eFX.BuffAttack: case EffectNumber.eFX.DebuffAttack: case EffectNumber.eFX.BuffAttackSpeed: case EffectNumber.eFX.DebuffAttackSpeed:
		case EffectNumber.eFX.BuffDef: case EffectNumber.eFX.DebuffDef: case EffectNumber.eFX.BuffHP: case EffectNumber.eFX.DebuffHP:
		case EffectNumber.eFX.BuffMana: case EffectNumber.eFX.DeBuffMana:
			return Skill.EPlayEffectPosition.Feet;
		case EffectNumber.eFX.Blind: case EffectNumber.eFX.Silence: case EffectNumber.eFX.Taunts: case EffectNumber.eFX.Seal: case EffectNumber.eFX.Seal2:
			return Skill.EPlayEffectPosition.Bip001;
		default:
			return Skill.EPlayEffectPosition.Center;
		}
	}

	/// <summary>A crowd control effect shown on the unit until its controller turns it off.</summary>
	public Effect CreateCrowdEffect(EffectNumber.eCrowdFX fx, Unit ut, GameObject owner)
	{
		Effect e = GetEffect((int)fx, owner, true, false, true);
		if (e != null && ut != null) e.PlayEffect(ut, Skill.EPlayEffectPosition.Center);
		return e;
	}

	/// <summary>A pooled action effect set of the character index, given to the new owner; null when none is pooled.</summary>
	public CharacterEffect[][] GetCharacterEffect(int index, Unit owner)
	{
		Queue<CharacterEffect[][]> q;
		if (!characterEffects.TryGetValue(index, out q) || q.Count == 0) return null;
		CharacterEffect[][] set = q.Dequeue();
		for (int i = 0; i < set.Length; ++i)
			for (int n = 0; n < set[i].Length; ++n)
				if (set[i][n] != null) set[i][n].SetOwner(owner);
		return set;
	}

	public void AddCharacterEffect(int index, CharacterEffect[][] set)
	{
		Queue<CharacterEffect[][]> q;
		if (!characterEffects.TryGetValue(index, out q)) characterEffects[index] = q = new Queue<CharacterEffect[][]>();
		q.Enqueue(set);
	}

	public void Clear()
	{
		foreach (List<Effect> list in pool.Values)
			foreach (Effect e in list)
				if (e != null) Destroy(e.gameObject);
		pool.Clear();
		characterEffects.Clear();
		if (root != null) Destroy(root.gameObject);
		root = null;
	}
}
