/*
 * A popup that rebuilds one toggle row per server entry each time it opens, labelling each row
 * with its localized name. On confirm, the toggled row's name is written to
 * VersionChecker.SelectedServer, and a yes/no box asks the user to confirm. Yes closes the popup;
 * No clears the stored selection again. If no row is toggled, a message box asks the user to pick
 * one. SelectServerItem is the row prefab and holds the server name key.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_SelectPhysicalServer : SingletonUiInterface
{
	protected static Popup_SelectPhysicalServer s_Instance = null;
	public static Popup_SelectPhysicalServer instance
	{
		get
		{
			if (s_Instance == null)
			{
                s_Instance = FindObjectOfType(typeof(Popup_SelectPhysicalServer)) as Popup_SelectPhysicalServer;
			}
			if (s_Instance == null)
			{
                GameObject prefab = Resources.Load<GameObject>(Utility.Game.AppendString(Singleton_StringKeys.Path_Prefabs, typeof(Popup_SelectPhysicalServer).Name));
                GameObject go = Instantiate(prefab) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_SelectPhysicalServer)) as Popup_SelectPhysicalServer;
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}

	public UITable Tables;
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	protected virtual void Awake()
	{
		if (s_Instance == null)
            s_Instance = cachedGameObject.GetComponent<Popup_SelectPhysicalServer>();
		else if (s_Instance != this)
			GameObject.Destroy(this);
	}    

	public void OpenWindow(List<VersionInfo> servers, ResultDelegate rdele = null)
	{
		OpenWindow(rdele);
		while(Tables.transform.childCount > 0) GameObject.DestroyImmediate(Tables.transform.GetChild(0).gameObject);
		for(int i = 0; i < servers.Count; ++i) 
			SelectServerItem.CreateGameObject(Tables.transform);

		Transform tr = Tables.transform;
		// Child i is paired with servers[i]. This relies on the table holding only the rows just
		// created, in creation order.
		for (int i = 0; i < tr.childCount; ++i)
		{
			SelectServerItem item = tr.GetChild(i).GetComponent<SelectServerItem>();
			item.SetServerName(servers[i].ServerLocKey);
		}

		Tables.repositionNow = true;
	}

	/// <summary>
	/// A No answer clears the selection that OnClickConfirm already stored, so a server stays
	/// chosen only once confirmed.
	/// </summary>
	void Callback_Confirm(bool bResult) {
		if(bResult) 
			CloseWindow(true);
		else
			Singleton<VersionChecker>.instance.SelectedServer = string.Empty;
	}
	public void OnClickConfirm()
	{

		Transform tr = Tables.transform;
		for (int i = 0; i < tr.childCount; ++i)
		{
			SelectServerItem item = tr.GetChild(i).GetComponent<SelectServerItem>();
			if (item.toggle.value == true)
			{
				// The selection is stored before the user confirms it; Callback_Confirm undoes it
				// on No.
				Singleton<VersionChecker>.instance.SelectedServer = item.GetServerName();
				// For a server name "S1" this builds the key "Title_S1", and its localized text
				// fills the confirm-message format.
				string tl = Utility.Game.AppendForamtString("Title_{0}", Singleton<VersionChecker>.instance.SelectedServer);
				string mm = Utility.Game.AppendForamtString(Localization.Get("Title_ConfirmSelectServer"), Localization.Get(tl));
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_Confirm, string.Empty, mm, Localization.Get(LocKeys.LOC_Yes), Localization.Get(LocKeys.LOC_No));
				return;
			}
		}
		// This is reached only when no toggle is on. It is a plain confirm box with no callback,
		// so the popup stays open.
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get("Title_PleaseSelectServer"), null, null);
	}

	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		if(bConfirm == false)
			return;
		base.CloseWindow (bConfirm, bMuteCloseSound, bLive);
	}
	public override void Init ()
	{
		base.Init ();
	}
}

public class SelectServerItem : MonoBehaviour
{
	public static string resource_path = "Prefabs/UI/SelectServerItem";
	public static GameObject CreateGameObject(Transform parent = null)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>(resource_path));
		Vector3 scale = go.transform.localScale;
		if(parent != null)
		{
			go.transform.parent = parent;
			go.transform.localScale = scale;
		}
		return go;
	}

	public UIToggle toggle;
	public UILabel label;
	string serverName;

	public string GetServerName() {
		return serverName;
	}

	public void SetServerName(string str) {
		serverName = str;
		// The label shows the localized text of "Title_" plus the name. The confirm prompt uses
		// the same key.
		if(label != null) label.text = Localization.Get(Utility.Game.AppendForamtString("Title_{0}", serverName));
	}
}
