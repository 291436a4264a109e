using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the popup windows: hangs itself under the UI camera, opens and closes with a result
/// delegate, and while enabled is listed in Singleton_PrefabUI_Count for the back key.
/// </summary>
public class SingletonUiInterface : MonoBehaviour
{
	/// <summary>Windows that found no UI camera yet; called once a camera is there.</summary>
	public static EmptyDelegate AttachCameraDele;

	/// <summary>Higher priority windows are closed first by the back key.</summary>
	public int Priority = 1;

	protected ResultDelegate resultDelegate;

	GameObject mGo;
	Transform mTr;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTr == null) mTr = transform; return mTr; } }

	public virtual void Init()
	{
		AttachCamera();
	}

	protected virtual void AttachCamera()
	{
		// A window that its Awake keeps across scenes (DontDestroyOnLoad) stays a root: under a scene's camera it would go with that scene.
		if (cachedGameObject.scene.name == "DontDestroyOnLoad")
		{
			return;
		}
		GameObject uiCamera = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
		if (uiCamera == null)
		{
			AttachCameraDele -= AttachCamera;
			AttachCameraDele += AttachCamera;
			return;
		}
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.parent = uiCamera.transform;
		cachedTransform.localPosition = pos;
		cachedTransform.localRotation = Quaternion.identity;
		cachedTransform.localScale = Vector3.one;
		NGUITools.SetLayer(cachedGameObject, uiCamera.layer);
	}

	public virtual void OnEnable()
	{
		Singleton_PrefabUI_Count.Add(this);
	}

	public virtual void OnDisable()
	{
		Singleton_PrefabUI_Count.Remove(this);
	}

	public virtual void OpenWindow(ResultDelegate resultDele = null)
	{
		resultDelegate = resultDele;
		cachedGameObject.SetActive(true);
	}

	public void OpenWindow(object resultDele) { OpenWindow(resultDele as ResultDelegate); }

	/// <summary>
	/// Hides the window and reports bConfirm to the delegate given to OpenWindow. bLive keeps the
	/// window for the next open; else it is destroyed (its OnDestroy lets the instance go) and made afresh.
	/// </summary>
	public virtual void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		if (!bMuteCloseSound)
			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_touch_close, eSoundType.SoundsUI);
		cachedGameObject.SetActive(false);
		if (!bLive)
		{
			Destroy(cachedGameObject);
		}
		ResultDelegate dele = resultDelegate;
		resultDelegate = null;
		if (dele != null)
			dele(bConfirm);
	}
}

/// <summary>
/// The open windows, in the order they were shown; the back key closes the top one.
/// </summary>
public static class Singleton_PrefabUI_Count
{
	static readonly List<SingletonUiInterface> opened = new List<SingletonUiInterface>();

	public static void Add(SingletonUiInterface ui)
	{
		opened.Remove(ui);
		opened.Add(ui);
	}

	public static void Remove(SingletonUiInterface ui)
	{
		opened.Remove(ui);
	}

	public static SingletonUiInterface TopPopup
	{
		get
		{
			SingletonUiInterface top = null;
			for (int i = opened.Count - 1; i >= 0; --i)
			{
				if (opened[i] == null) { opened.RemoveAt(i); continue; }
				if (top == null || opened[i].Priority > top.Priority)
					top = opened[i];
			}
			return top;
		}
	}

	/// <summary>Closes the top window as the back key does; false when none is open.</summary>
	public static bool PressBackKeyLastPrefabUI()
	{
		SingletonUiInterface top = TopPopup;
		if (top == null)
			return false;
		top.CloseWindow();
		return true;
	}
}

/// <summary>
/// A window loaded from the UI prefab named after T.
/// </summary>
public class Singleton_AssetUI<T> : SingletonUiInterface where T : SingletonUiInterface
{
	public static T s_Instance;

	public static T instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = Object.FindObjectOfType(typeof(T)) as T;
			if (s_Instance == null)
			{
				GameObject go = Object.Instantiate(Resources.Load<GameObject>(Singleton_StringKeys.Path_Prefabs + typeof(T).Name));
				s_Instance = go.GetComponent<T>();
				s_Instance.Init();
			}
			return s_Instance;
		}
	}

	public static bool IsInstantiate()
	{
		return s_Instance != null;
	}

	/// <summary>A window let go (not bLive) is no longer the instance at once: an open in the same frame makes a fresh one.</summary>
	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		if (!bLive && s_Instance == this)
		{
			s_Instance = null;
		}
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
			s_Instance = this as T;
		else if (s_Instance != this)
			Destroy(this);
	}

	protected virtual void OnDestroy()
	{
		if (s_Instance == this)
			s_Instance = null;
	}
}

/// <summary>
/// A window loaded from Resources ("Prefabs/UI/" + name of T).
/// </summary>
public class Singleton_PrefabUI<T> : Singleton_AssetUI<T> where T : SingletonUiInterface
{
}

public static class Singleton_StringKeys
{
	public const string UICamera = "UICamera";
	public const string MainCamera = "MainCamera";
	public const string Path_Prefabs = "Prefabs/UI/";
}

public interface IManagerUI
{
	void OpenUI();
	void CloseUI(bool bDontDestroy);
}
