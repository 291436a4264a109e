/*
 * Shows a popup that lists one entry per summon-point reward and sends a summon request once the
 * player confirms one. The instance property reuses a popup already in the scene, or instantiates
 * the prefab from the asset bundle and calls Init, which fills ItemGrid with one SummonPointItem
 * per SummonPointData entry. OpenPopup stores the network callback that the later request uses, so
 * it should be called before any summon is confirmed. A click on an item reaches DoSummon through
 * a message sent up the hierarchy. DoSummon checks points and hero inventory and asks for
 * confirmation, then CallbackDoSummon sends the packet with the stored grade and closes the
 * window.
 */
using UnityEngine;
using System;

public class Popup_SummonPoint : SingletonUiInterface 
{
    #region SingletonUiInterface;
    protected static Popup_SummonPoint s_Instance;

    public static Popup_SummonPoint instance
    {
        get
        {
            // A copy found in the scene is reused, so the prefab is loaded only when none exists.
            if(s_Instance == null) 
            {
                s_Instance = FindObjectOfType(typeof(Popup_SummonPoint)) as Popup_SummonPoint;
            }
            if(s_Instance == null)
            {
                GameObject obj = Instantiate( ResourceManager.LoadData<GameObject>( AssetBundleNames.UIShopSummon, typeof(Popup_SummonPoint).Name, ResourceManager.StringKeys.ext ) ) as GameObject;
                s_Instance = obj.GetComponent(typeof(Popup_SummonPoint)) as Popup_SummonPoint;
                // Init runs only for an instance created here; a popup found in the scene is not
                // initialized by this getter.
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy() 
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        // Keeps the first instance; a later duplicate destroys only this component, not its game
        // object.
        if(s_Instance == null)
        s_Instance = this.cachedGameObject.GetComponent<Popup_SummonPoint>();
        else if (s_Instance != this)
        UnityEngine.Object.Destroy(this);
    }
    #endregion

    NetworkDelegate RecvCallback = null;
    ResSummonPoint summonPoint = null;

    [SerializeField]
    UIGrid ItemGrid;
    #region override;
	public override void Init()
	{
		base.Init();

		UnityEngine.Object obj = SummonPointItem.GetPrefab_SummonPointItem();
		for (int i = 0; i < Singleton<ResourceManager>.instance.SummonPointData.Length; i++)
		{
			GameObject go = Instantiate(obj) as GameObject;
			Transform goTransform = go.transform;
			goTransform.parent = ItemGrid.transform;
			goTransform.localPosition = Vector3.zero;
			goTransform.localRotation = Quaternion.identity;
			goTransform.localScale = Vector3.one;

			SummonPointItem item = go.GetComponent<SummonPointItem>();
			item.SetData(Singleton<ResourceManager>.instance.SummonPointData[i]);
		}

		ItemGrid.repositionNow = true;
	}
	#endregion
    public void OpenPopup(NetworkDelegate mRecvCallback)
    {
        // Kept until CallbackDoSummon builds the packet with it; if OpenPopup was never called,
        // the packet is requested with a null callback.
        RecvCallback = mRecvCallback;
    }

    //SummonPointItem callback;
    void DoSummon(ResSummonPoint resSP)
    {
        // Stored before the checks so CallbackDoSummon can later read the chosen grade.
        summonPoint = resSP;

        // Example: with 30 points and an entry costing 50, the low-points message appears and
        // nothing is sent.
        if (Singleton<AccountInfo>.instance.account.SummonPoint < resSP.summonPoint)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("LowSummonPoint"), null, null, false);
            return;
        }

        if (Singleton<AccountInfo>.instance.CheckEnoughHeroInventory(1) == false)
            return;



        var resItem = Singleton<ResourceManager>.instance.GetResItem(summonPoint.itemIndex);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SummonPointSummonNotice), resSP.summonPoint, resItem.Name);
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, CallbackDoSummon, null, Utility.Game.sharedSB.ToString(), null, null, false);
        Utility.Game.sharedSB.Length = 0;
    }

    void CallbackDoSummon(bool bResult)
    {
        if(bResult)
        {
            NetWork_SummonPoint packet = (NetWork_SummonPoint)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SUMMON_POINT, RecvCallback);
            packet.Send(summonPoint.grade);
            this.CloseWindow(true, false, false);
        }
    }
}
