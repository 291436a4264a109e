/*
 * A popup that lists language rows in a table. On confirm it applies the language of the first row
 * whose toggle is on, then closes. It uses the same find-or-load singleton pattern as the other
 * popups. SelectLanguageItem is the row: a prefab holding a toggle, a label and the language it
 * stands for.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_SelectLanguage : SingletonUiInterface
{
	protected static Popup_SelectLanguage s_Instance = null;
	public static Popup_SelectLanguage instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_SelectLanguage)) as Popup_SelectLanguage;
			}
			if (s_Instance == null)
			{
                GameObject prefab = Resources.Load<GameObject>(Utility.Game.AppendString(Singleton_StringKeys.Path_Prefabs, typeof(Popup_SelectLanguage).Name));
                GameObject go = Instantiate(prefab) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_SelectLanguage)) as Popup_SelectLanguage;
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
			s_Instance = cachedGameObject.GetComponent<Popup_SelectLanguage>();
		else if (s_Instance != this)
			GameObject.Destroy(this);
	}    

	public void OpenWindow(List<VersionInfo> servers, ResultDelegate rdele = null)
	{
		OpenWindow(rdele);
		// Asks the table to lay out its rows again on its next update.
		Tables.repositionNow = true;
	}

	public void OnClickConfirm()
	{
		Transform tr = Tables.transform;
		// Rows are checked in child order and only the first toggled one counts; with none on, the
		// popup stays open.
		for (int i = 0; i < tr.childCount; ++i)
		{
			SelectLanguageItem item = tr.GetChild(i).GetComponent<SelectLanguageItem>();
			if (item.toggle.value == true)
			{
				Utility.Game.SetLanguage(item.language);
				CloseWindow(true);
				break;
			}
		}
	}

	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		// Unconfirmed closes are ignored, so only a confirmed language choice closes the window.
		if(bConfirm == false)
			return;
		base.CloseWindow (bConfirm, bMuteCloseSound, bLive);
	}
	public override void Init ()
	{
		base.Init ();
	}
}

public class SelectLanguageItem : MonoBehaviour
{
	public static string resource_path = "Prefabs/UI/SelectLanguageItem";
	public static GameObject CreateGameObject(Transform parent = null)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>(resource_path));
		// The prefab's scale is saved before reparenting and put back afterward, because the
		// parent setter keeps world scale by changing localScale.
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

	/// <summary>
	/// The language that is applied when this row is the toggled one at confirm.
	/// </summary>
	public Utility.Game.eLanguage language;
}
