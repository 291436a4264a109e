using UnityEngine;
using System.Collections.Generic;
using System;

public class InAppBillingHandler : Singleton<InAppBillingHandler>
{
    private Utility.Game.EPurcahseType PurcahseType;
    private string FriendSeq;
    private ResultDelegate Callback_Result = null;
    public bool isOpen = false;
    bool bRequest = false;
    string ItemDeliveryUrl = string.Empty;
    bool bUsable = true;
	string OrderID = string.Empty;
    string GameProductID;

    ResultDelegate callback_restore = null;
    bool bIsRestore = false;
    public static void ForceDelete()
    {
        if (s_Instance != null)
        {
            DestroyImmediate(s_Instance.gameObject);
            s_Instance = null;
        }
    }

    public string itemDeliveryUrl
    {
        get
        {
            return ItemDeliveryUrl;
        }
        set
        {
            ItemDeliveryUrl = value;
        }
    }

    public bool isUsable
    {
        get
        {
            return bUsable;
        }
    }
    override protected void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this.gameObject.GetComponent<InAppBillingHandler>();
            DontDestroyOnLoad(this.gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public override void Init()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        
        jo.Call("InitIabHelper", Singleton<VersionChecker>.instance.inAppSecret);
#else
#endif
    }

    public void Clear()
    {
		OrderID = string.Empty;
        Callback_Result = null;
    }

    public void MakeSkuList()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("ClearSkuList");

        List<string> productIDList = Singleton<ResourceManager>.instance.GetInAppProductList();

        for (int i = 0; i < productIDList.Count; ++i)
        {
            if (string.IsNullOrEmpty(productIDList[i]))
                continue;

            jo.Call("AddSku", productIDList[i]);
        }

        jo.Call("CompleteSkuList", string.Empty);
#else
#endif
    }

    void NetCallback_BillingStart(ErrorCode code)
    {
        if (code != ErrorCode.ERROR_NONE)
        {
            return;
        }
        
        if(isOpen == false)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.IAP_CantServer), null, null, false);

            return;
        }

        if(isUsable == false)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.IAP_CantServer), null, null, false);
            return;
        }

        if (String.IsNullOrEmpty(GameProductID))
            return;

        string strProductID = Singleton<ResourceManager>.instance.GetInAppProductID(int.Parse(GameProductID));

        if (string.IsNullOrEmpty(strProductID))
            return;

        bRequest = true;
        Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

        System.Guid uuid = System.Guid.NewGuid();

        Utility.Game.sharedSB.Length = 0;

        Utility.Game.sharedSB.Append(strProductID);
        Utility.Game.sharedSB.Append("&");
        Utility.Game.sharedSB.Append(Singleton<NetWorkObject>.instance.m_UserSeq.ToString());
        Utility.Game.sharedSB.Append("&");
        Utility.Game.sharedSB.Append(Singleton<AccountInfo>.instance.account.Nickname);
        Utility.Game.sharedSB.Append("&");
        Utility.Game.sharedSB.Append(AccountInfo.ServerTime.ToString("u"));
        Utility.Game.sharedSB.Append("&");
        Utility.Game.sharedSB.Append(uuid.ToString());

        string payload = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        string[] param = { strProductID, GameProductID, payload };
        jo.Call("RequestPurchase", param);
#else
        StoreBilling.RequestPurchase(gameObject, strProductID, GameProductID, payload);
#endif
    }

    void Callback_GuestMessageBox(bool b)
    {
        if(b)
        {
            NetWork_BillingStart billing = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_BILLING_START, NetCallback_BillingStart) as NetWork_BillingStart;
            NetWork_BillingStart.eMarket_type eType = NetWork_BillingStart.eMarket_type.GOOGLE_MARKET;
#if UNITY_ANDROID
            eType = NetWork_BillingStart.eMarket_type.GOOGLE_MARKET;
#elif UNITY_IPHONE
		eType = NetWork_BillingStart.eMarket_type.APPLE_MARKET;
#endif

            billing.Send(eType, int.Parse(GameProductID));
        }
        else
        {
            callback_restore = null;
            GameProductID = string.Empty;
        }
    }

    public void RequestPurchase(string InGameProductID, ResultDelegate ResultDele = null)
    {
        int ProductID = 0;
        if (int.TryParse(InGameProductID, out ProductID) == false)
            return;
        
        callback_restore = null;
        GameProductID = InGameProductID;
        Callback_Result = ResultDele;

        if(AuthLinkInfo.GetLinkType() == AuthLinkInfo.LinkType.GUEST)
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both,
            new ResultDelegate(Callback_GuestMessageBox), null, Localization.Get(LocKeys.WarningGuestPurchase), Localization.Get(LocKeys.LOC_Yes), Localization.Get(LocKeys.LOC_No));
        }
        else
        {
            Callback_GuestMessageBox(true);
        }
    }
    void MessageBoxDelegate_OnFailed(bool bResult)
    {
        Application.LoadLevel(0);
    }

	public void TryRestore(ResultDelegate callback)
	{
        Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();
        bRequest = true;

        if (isUsable == false)
        {
            return;
        }

        callback_restore = callback;
#if UNITY_ANDROID && !UNITY_EDITOR
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            // 영수증 인출
            jo.Call("TryRestorePurchase");
        }
#else
        StoreBilling.TryRestorePurchase(gameObject);
#endif
    }

    bool IsNeedConsumeReceipt(ErrorCode code)
    {
        if (code == ErrorCode.ERROR_NONE)
            return true;

        if (code == ErrorCode.ERROR_Already_Buy_product_id)
            return true;

       string[] receiptErrors = Singleton<VersionChecker>.instance.receiptErrors;
       if (receiptErrors == null)
           return false;

       int iCode = (int)code;
       for (int i = 0; i < receiptErrors.Length; ++i)
       {
           int iErrorCode = 0;
           if (!int.TryParse(receiptErrors[i], out iErrorCode))
               continue;

            if (iErrorCode != iCode)
                continue;

           return true;
       }
       return false;
    }


    void NetCallback_Receipt(ErrorCode code)
    {
        bRequest = false;
        Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

        if (Singleton<VersionChecker>.instance.InAppRestoreTest == 2)
        {
            Application.Quit();
            return;
        }

        if( IsNeedConsumeReceipt( code ) )
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call("CompletedConsume");
#else
#endif
        }

        if (code == ErrorCode.ERROR_NONE)
        {
            if(bIsRestore)
            {
                string strMessage = Localization.Get(LocKeys.IAP_SuccessRestore);
                strMessage += " \n(";
                strMessage += AccountInfo.ServerTime.ToString("u");
                strMessage += " )";

                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, strMessage, null, null, false);
            }
            else
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.IAP_SuccessPurchase), null, null, false);
            }
            NetWork_BillingEnd packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_BILLING_END, NetCallback_BillingEnd) as NetWork_BillingEnd;
            packet.Send();
        }
        else
        {
            if (bIsRestore)
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(code), null, null, false);
            }
        }
    }

    void NetCallback_BillingEnd(ErrorCode code)
    {
        if (Callback_Result != null)
        {
            Callback_Result(true);
        }
    }

    void RequestPurchaseToServer(string receipt, bool bRestore = false)
    {
        bIsRestore = bRestore;
        if (string.IsNullOrEmpty(receipt))
        {
            OnFailedPurchase("empty receipt");
            return;
        }
        {
            NetWork_GoogleReceipt packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.WEB_PROTOCOL_BILLING_RECEIPT_GOOGLE, NetCallback_Receipt) as NetWork_GoogleReceipt;
            JSONObject js = JSONObject.Create(receipt);

            string orderId = string.Empty;
            string payload = string.Empty;
            string packageName = string.Empty;
            string purchaseToken = string.Empty;
            string productId = string.Empty;

            js.GetField(ref orderId, "orderId");
            js.GetField(ref packageName, "packageName");
            js.GetField(ref payload, "developerPayload");
            js.GetField(ref purchaseToken, "purchaseToken");

            packet.Send(packageName, productId, purchaseToken, orderId, payload, bRestore);
        }
    }

    void RequestKakaoRestore()
    {
        if (string.IsNullOrEmpty(Singleton<KakaoHandler>.instance.userInfo.serviceUserId))
        {
            string strFailed = string.Format(Localization.Get(LocKeys.IAP_FailedRestore), "UserID not found.");
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, strFailed, null, null, false);
            return;
        }

        bIsRestore = true;
        
        NetWork_KakaoReceipt_Restore packet = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.WEB_PROTOCOL_BILLING_RECEIPT_KAKAO_RESTORE, NetCallback_Receipt) as NetWork_KakaoReceipt_Restore;
        packet.Send(Singleton<KakaoHandler>.instance.userInfo.serviceUserId);
    }

    public void OnRestoreReceipt(string receipt)
    {
        if (bRequest == false)
            return;

        if (string.IsNullOrEmpty(receipt))
        {
            bRequest = false;
            Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

            string strMessage = Localization.Get(LocKeys.IAP_EmptyRestoreList);
            strMessage += " \n(";
            strMessage += AccountInfo.ServerTime.ToString("u");
            strMessage += " )";

            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, strMessage, null, null, false);
            return;
        }

        RequestPurchaseToServer(receipt, true);
    }

    public void OnVerifyReceipt(string receipt)
    {
        if (bRequest == false)
            return;
		
        if(Singleton<VersionChecker>.instance.InAppRestoreTest == 1)
        {
            Application.Quit();
            return;
        }
        RequestPurchaseToServer(receipt);
    }

	public void OnFailedPurchase(string msg)
	{
        bRequest = false;
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

		string strMessageID = string.Empty;
		if (bIsRestore)
		{
			strMessageID = string.Format(Localization.Get(LocKeys.IAP_FailedRestore), msg);
		}
		else
		{
			strMessageID = string.Format(Localization.Get(LocKeys.IAP_FailedPurchase), msg);
		}

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, strMessageID, null, null, false);

        if (Callback_Result != null)
        {
            Callback_Result(false);
        }
	}
}
