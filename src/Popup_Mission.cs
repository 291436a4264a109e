/*
 * Runs the mission popup. The `instance` property finds the popup in the scene, or creates it from
 * a prefab. Opening it sends a load-mission packet. When the packet succeeds, the popup shows
 * either the group and mission views or a "no mission" label, and links group selection to the
 * mission view. While time-limited groups exist, a coroutine checks every second for expired ones
 * and passes them to the group view. Closing stops those coroutines, refreshes the lobby notice
 * and clears the singleton, so the next access builds a new popup. Two static helpers create item
 * pools for wrap-content scroll views.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_Mission : SingletonUiInterface
{
	public const string TakeImage = "ui_button_03_brown";
	public const string ProgressImage = "ui_button_03_gray";
	public const string TakeRewardLabelKey = "TakeReward";
	public const string MoveToLabelKey = "MoveTo";	
	public const string MessageTypeRewardIconName = "";
	
	public readonly static Color ActiveGradientBottomColor = new Color32(234, 203, 122, 255);
	public readonly static Color InactiveGradientTopColor = new Color32(151, 151, 151, 255);
	public readonly static Color InactiveGradientBottomColor = new Color32(64, 64, 64, 255);	
	
	static Popup_Mission _instance = null;
	
	/// <summary>
	/// `Init` runs only when this getter instantiates the prefab. An instance found already in the
	/// scene is returned without `Init`.
	/// </summary>
	public static Popup_Mission instance
	{
		get
		{			
			if(null == _instance)
			{
				_instance = FindObjectOfType(typeof(Popup_Mission)) as Popup_Mission;	
			}
	
			if(null == _instance)
			{
				GameObject go = (GameObject)Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UILobby, (typeof(Popup_Mission)).Name, ResourceManager.StringKeys.ext));
				_instance = (go.GetComponent(typeof(Popup_Mission))) as Popup_Mission;				
				_instance.Init();
			}
			return _instance;
		}		
	}		
		
	public UIMissionGroupView groupView;	
	public UIMissionView missionView;
		
	public UILabel lbHasNoMission;
	
	/// <summary>
	/// This buffer is reused on every expiry check and cleared before each fill.
	/// </summary>
	List<int> _expiredGroups = new List<int>();
	
	public static T[] CreateScrollViewItems<T>(UIWrapContent wrapContent, UIScrollView scrollView, UIWrapContent.OnInitializeItem onInitializeItem) where T: MonoBehaviour
	{ 
		wrapContent.onInitializeItem = onInitializeItem;
		
		var panel = scrollView.GetComponent<UIPanel>();
		// A horizontal view is measured by its clip width (z) and any other by its clip height
		// (w).
		var viewSize = (int)UIScrollView.Movement.Horizontal == (int)scrollView.movement ? panel.baseClipRegion.z : panel.baseClipRegion.w;
		
		var parent = wrapContent.transform;
		
		return CreateScrollViewItems<T>(parent, wrapContent.itemSize, viewSize);
	}
	
	public static T[] CreateScrollViewItems<T>(Transform parent, int itemSize, float viewSize) where T: MonoBehaviour
	{
		// The pool is one item larger than the view needs. With a view of 600 and items of 100,
		// this gives 6 + 1 = 7 items. With a view of 650, it gives 7 + 1 = 8.
		var itemCount = Mathf.CeilToInt(viewSize / itemSize) + 1;
		var items = new T[itemCount];
		
		var type = typeof(T);
		var prefabName = type.Name;
		var prefab = _GetPrefab(prefabName);
		
		for (int i = 0; i < itemCount; ++i)
		{
			
			var ins = (GameObject)Instantiate(prefab);
			// Each item is named after its type plus a four-digit index, so index 3 gets the
			// suffix 0003.
			ins.name = string.Format("{0}{1:D4}", prefabName, i);
			
			var tr = ins.transform;
			tr.parent = parent;
			tr.localScale = Vector3.one;
			tr.localPosition = Vector3.zero;
			
			var component = ins.GetComponent<T>();
			items[i] = component;
		}
		
		return items;
	}
	
	static GameObject _GetPrefab(string prefabName)
	{
		return ResourceManager.LoadData<GameObject>(AssetBundleNames.UILobby, prefabName, ResourceManager.StringKeys.ext);
	}
	
	public override void Init()
	{
		base.Init ();
	}
	
	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		
		// The reply comes back through `_OnLoadMission`, which builds the views only if the load
		// succeeded.
		var packet = (NetWork_LoadMission)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_MISSION, _OnLoadMission);
		packet.Send(1);
	}
	
	override public void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		// The expiry-polling coroutine and any coroutines in the mission view are stopped here, so
		// none of them touch the popup after it closes.
		StopAllCoroutines();
		missionView.StopAllCoroutines();
		
		_UpdateLobbyIcon();	//show or hide lobby button
		
		// Clearing the singleton makes the next `instance` access find or create a popup again.
		_instance = null;
				
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}
	
	void _OnLoadMission(ErrorCode code)
	{		
		// On an error code, the views keep whatever state they had.
		if (code != ErrorCode.None) return;
		
		if (_ActivateViews())
		{
			groupView.Initialize(_InitializeMissionView, _UpdateMissionView);
			
			// Expiry polling starts only if at least one time-limited group exists when the
			// missions load.
			if (Singleton<AccountInfo>.instance.missionInfo.HasTimeLimitedMissionGroup()) StartCoroutine(_CheckExpiredMissionGroups());
		}
	}
	
	IEnumerator _CheckExpiredMissionGroups()
	{		
		var timeLimitedGroups = Singleton<AccountInfo>.instance.missionInfo.GetTimeLimitedGroups();
				
		// The loop tests the list fetched once at start. Each pass removes expired groups from the
		// mission info and notifies the group view only when something expired. Polling also ends
		// when `CloseWindow` stops the coroutines.
		while (timeLimitedGroups.Count > 0)
		{
			_expiredGroups.Clear();
			Singleton<AccountInfo>.instance.missionInfo.GetExpiredTimeLimitedGroups(_expiredGroups);
			Singleton<AccountInfo>.instance.missionInfo.RemoveExpiredTimeLimitedGroups(_expiredGroups);
			
			if(_expiredGroups.Count > 0)
			{
				groupView.OnRemoveExpired(_expiredGroups);
			}
			
			yield return new WaitForSeconds(1f);
		}	
	}
	
	/// <summary>
	/// Shows the group and mission views when any mission group exists, and the "no mission" label
	/// otherwise. Returns whether groups exist.
	/// </summary>
	bool _ActivateViews()
	{		
		//remove about no mission
		var totalCount = Singleton<AccountInfo>.instance.missionInfo.GetTotalMissionGroupCount();
		var hasMission = totalCount > 0;
			
		groupView.gameObject.SetActive(hasMission);
		missionView.gameObject.SetActive(hasMission);

		lbHasNoMission.cachedGameObject.SetActive(!hasMission);
		
		return hasMission;
	}
	
	void _InitializeMissionView(MissionInfo.MissionGroup missionGroup)
	{
		missionView.Initialize(missionGroup, _OnReward);
	}
	
	void _UpdateMissionView()
	{
		missionView.UpdateView();
	}	
	
	void _OnReward(int groupIndex, int missionIndex)
	{
		// If claiming a reward left no groups, the views are already hidden and the group view is
		// not notified.
		if (!_ActivateViews()) return;
		
		// A reward on mission index 0 reports group index 0 to the group view, whatever group it
		// came from.
		if(missionIndex == 0)
		{
			groupIndex = 0;
		}		
		
		groupView.OnReward(groupIndex);
	}
	
	void _UpdateLobbyIcon()
	{
		// The lobby notice is refreshed only when a lobby controller and its lobby both exist.
		if(null != MainLobbyController.mc && MainLobbyController.mc.lobby != null)
		{
			MainLobbyController.mc.lobby.UpdateMissionNotice();
		}
	}
		
	void Awake()
	{
		// The first popup registers itself. A later duplicate destroys only this component, not
		// its game object.
		if(_instance == null)
		{
			_instance = cachedGameObject.GetComponent<Popup_Mission>();
		}
		else if(this != _instance)
		{
			Destroy(this);
		}
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}
