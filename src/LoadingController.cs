using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Root of the loading scene: frees what the last scene left, then loads the lobby, or the battle
/// map set by SetLoadSceneInfo (its mode is the one SceneController.SetMapInfo stored).
/// </summary>
public class LoadingController : MonoBehaviour
{
	public static readonly string TitleScene		= "Title";
	public static readonly string LoadingScene		= "Loading";
	public static readonly string MainLobbyScene	= "MainLobby";

	/// <summary>The battle map to load next; null loads the lobby.</summary>
	public static ResMap LoadMapInfo = null;

	public UISlider ProcessBar;
	public UILabel LbTip;

	public static void SetLoadSceneInfo(ResMap map)
	{
		LoadMapInfo = map;
	}

	public static void GarbageCollect(bool bUnloadAssets = true)
	{
		if (bUnloadAssets)
			Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>Finds each material's shader again by name (bundle materials lose theirs).</summary>
	public static void ReassignShaders(GameObject go)
	{
		if (go == null)
			return;
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; ++i)
			ReassignShaders(renderers[i]);
	}

	public static void ReassignShaders()
	{
		Object[] renderers = FindObjectsOfType(typeof(Renderer));
		for (int i = 0; i < renderers.Length; ++i)
			ReassignShaders((Renderer)renderers[i]);
	}

	static void ReassignShaders(Renderer r)
	{
		Material[] mats = r.sharedMaterials;
		if (mats == null)
			return;
		for (int i = 0; i < mats.Length; ++i)
		{
			if (mats[i] == null || mats[i].shader == null)
				continue;
			Shader shader = Shader.Find(mats[i].shader.name);
			if (shader != null)
				mats[i].shader = shader;
		}
	}

	/// <summary>The scene that Start will load: the map's scene, or the lobby.</summary>
	public static string NextSceneName
	{
		get { return LoadMapInfo != null ? LoadMapInfo.SceneName : MainLobbyScene; }
	}

	void Start()
	{
		StartCoroutine(Load());
	}

	/// <summary>
	/// The battle calculation is the server's: fetched from VersionChecker.dllURL before a battle as
	/// GameController.DownloadDYN does (again once used more than dllDownloadCount times).
	/// </summary>
	IEnumerator DownloadCalculateGame()
	{
		VersionChecker vc = Singleton<VersionChecker>.instance;
		CalculateGameManager calc = CalculateGameManager.instance;
		if (string.IsNullOrEmpty(vc.dllURL))
			yield break;
		if (calc.bytes != null && (vc.dllDownloadCount <= 0 || calc.count <= vc.dllDownloadCount))
		{
			++calc.count;
			yield break;
		}
		using (WWW www = new WWW(vc.dllURL))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				calc.bytes = www.bytes;
				calc.count = 0;
			}
			else
				Debug.LogError("Battle calculation download: " + vc.dllURL + " : " + www.error);
		}
	}

	/// <summary>
	/// The party's heroes as they enter the battle, after the start reply gave the areas' experience: the
	/// level-ups in the battle and the result window's experience bars start from them.
	/// </summary>
	static void BackupPartyHeroes()
	{
		PartyInfo party = Singleton<AccountInfo>.instance.PartyManager.party;
		HeroInfo[] heroes = new HeroInfo[party.GetSlotCount()];
		for (int i = 0; i < heroes.Length; ++i)
		{
			long uid = party.GetPartySlotUID(i, true);
			if (uid > 0)
			{
				heroes[i] = Singleton<AccountInfo>.instance.Heroes[uid];
			}
		}
		Singleton<AccountInfo>.instance.BattleGain.SetBattleHeroInfo(heroes);
	}

	IEnumerator Load()
	{
		Time.timeScale = 1.0f;
		if (ProcessBar != null)
			ProcessBar.value = 0f;
		yield return null;

		// Meshes the last scene gave back to the pool went with that scene's objects: drop them.
		MeshPool.instance.DestroyUnused();
		GarbageCollect(true);
		if (ProcessBar != null)
			ProcessBar.value = 0.5f;
		yield return null;

		string next = NextSceneName;
		if (LoadMapInfo == null)
		{
			// The lobby shows the account's heroes and items: a world just entered (or a battle) asks them anew.
			bool loaded = false;
			AccountDataController.RequestAccountData(delegate (bool bResult) { loaded = true; });
			while (!loaded)
				yield return null;
		}
		if (LoadMapInfo != null)
		{
			SceneController.MapInfo = LoadMapInfo;
			BackupPartyHeroes();
			yield return StartCoroutine(DownloadCalculateGame());
		}
		if (ProcessBar != null)
			ProcessBar.value = 1f;
		SceneManager.LoadScene(next);
	}
}
