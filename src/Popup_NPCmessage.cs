/*
 * Shows a set of NPC dialogue entries one at a time in a popup, each with a speaker name, a
 * message and up to two portraits. OpenPopup stores the set, can freeze Time.timeScale, and shows
 * the first entry. Each PopMessage call shows the next entry until the set runs out, and then the
 * popup closes. SetMsg reads the entry at ShowMsgCount and then advances the counter, so the
 * counter always points at the entry to show next. CloseWindow clears the set and puts back the
 * time scale recorded when the popup opened.
 */
using UnityEngine;
using System;

public class Popup_NPCmessage : SingletonUiInterface
{
    /// <summary>
    /// Holds the single live instance. Awake or the instance getter fills it, and OnDestroy clears
    /// it.
    /// </summary>
    protected static Popup_NPCmessage s_Instance;

    // BtNext
    public GameObject BtNext;
    // 보디아이콘
    public UISprite SpNpcImage;
    public UISprite SpNpcImage_Right;
    // send name
    public UILabel LbNpcName;
    // send message
    public UILabel LbNpcMsg;

    private ResNpcMessage NpcMessage;
    /// <summary>
    /// Index of the next entry to show. With three entries it is 1 after OpenPopup and 3 after two
    /// PopMessage calls, and the next PopMessage then closes the popup.
    /// </summary>
    private int ShowMsgCount;
    /// <summary>
    /// Time scale captured on open. CloseWindow writes it back only when the current scale differs
    /// from it.
    /// </summary>
    private float OldTimeScale;

    private string[] TextParams;
    /// <summary>
    /// Index of the one entry that gets TextParams as format arguments; -1 means no entry is
    /// formatted.
    /// </summary>
    private int ParamIndex = -1;

    public const string username = "{nickname}";

    public static bool IsInstantiate()
    {
        return s_Instance != null;
    }

    public static Popup_NPCmessage instance
    {
        get
        {
            if (s_Instance == null)
            {
                // An instance already in the scene is reused first; only if none exists is the
                // prefab loaded from the battle UI bundle and initialised.
                s_Instance = FindObjectOfType(typeof(Popup_NPCmessage)) as Popup_NPCmessage;
            }

            if (s_Instance == null)
            {
                GameObject ResetObj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(Popup_NPCmessage).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = ResetObj.GetComponent(typeof(Popup_NPCmessage)) as Popup_NPCmessage;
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
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_NPCmessage>();
        }
        else if (s_Instance != this)
        {
            // A second copy removes only this component and leaves its GameObject in place, so the
            // first registered instance stays the singleton.
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();
    }

    // 자동 메세지 셋팅하기
    public void OpenPopup(ResNpcMessage InMessage, bool bStopTime = false, ResultDelegate resultDele = null, int ApplyParamsIndex = -1, params string[] message_params)
    {
        OpenWindow(resultDele);

        if (InMessage == null)
        {
            // OldTimeScale is captured before closing, so CloseWindow finds it equal to the
            // current scale and leaves time as it is.
            OldTimeScale = Time.timeScale;
            CloseWindow(true, true);
            return;
        }

        BtNext.SetActive(true);

        TextParams = message_params;
        ParamIndex = ApplyParamsIndex;

        OldTimeScale = Time.timeScale;
        if (bStopTime)
        {
            Time.timeScale = 0f;
        }

        // Ref message
        this.NpcMessage = InMessage;   
        ShowMsgCount = 0;

        SetMsg();
    }

    private void SetMsg()
    {
        // Set Name
        string NpcName = NpcMessage.data[ShowMsgCount].npc_name;
        // The "{nickname}" placeholder in a speaker name is replaced with the player's own
        // nickname.
        if (NpcName.IndexOf(username, StringComparison.Ordinal) >= 0)
            NpcName = NpcName.Replace(username, Singleton<AccountInfo>.instance.account.Nickname);
        LbNpcName.text = NpcName;

        // Set message
        if (ParamIndex >= 0 && ShowMsgCount == ParamIndex)
        {
            try
            {
                // The shared builder is emptied before and after use, so no text carries over
                // between users of it.
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(NpcMessage.data[ShowMsgCount].message, TextParams);
                LbNpcMsg.text = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
            }
            catch (FormatException)
            {
                // GlobalData에 있는 텍스트를 custom한 msg 파라메터로 변경한 경우
                // GlobalData 텍스트는 수정하지 않기 때문에 기존 텍스트에서는 params이 없는 경우 여기서 Format에러를 처리 한다.
                // custom으로 조합한 msg_params 파라메터 만큼 string이 조합할 수 없기 때문에 발생한다.
                LbNpcMsg.text = NpcMessage.data[ShowMsgCount].message;
            }
        }
        else
        {
            LbNpcMsg.text = NpcMessage.data[ShowMsgCount].message;
        }
        
        // Set Image
        SpNpcImage.cachedGameObject.SetActive(!string.IsNullOrEmpty(NpcMessage.data[ShowMsgCount].npc_image));
        SpNpcImage_Right.cachedGameObject.SetActive(!string.IsNullOrEmpty(NpcMessage.data[ShowMsgCount].npc_image_right));
    
        if (SpNpcImage.cachedGameObject.activeSelf)
        {
            SpNpcImage.spriteName = NpcMessage.data[ShowMsgCount].npc_image;
            // 기존 스케일을 유지하기 위해..
            Vector3 CacheScale = SpNpcImage.cachedTransform.localScale;
            // MakePixelPerfect resizes the sprite to its source size. The scale saved just before
            // is written back afterwards.
            SpNpcImage.MakePixelPerfect();
            SpNpcImage.cachedTransform.localScale = CacheScale;
        }

        if (SpNpcImage_Right.cachedGameObject.activeSelf)
        {
            SpNpcImage_Right.spriteName = NpcMessage.data[ShowMsgCount].npc_image_right;
            Vector3 CacheScale = SpNpcImage_Right.cachedTransform.localScale;
            SpNpcImage_Right.MakePixelPerfect();
            SpNpcImage_Right.cachedTransform.localScale = CacheScale;
        }

        // Set interval depth && color
        if (NpcMessage.data[ShowMsgCount].is_right)
        {
            SpNpcImage.color = Color.grey;
            SpNpcImage_Right.color = Color.white;

            SpNpcImage.depth = 1;
            SpNpcImage_Right.depth = 2;
        }
        else
        {
            SpNpcImage.color = Color.white;
            SpNpcImage_Right.color = Color.grey;

            SpNpcImage.depth = 2;
            SpNpcImage_Right.depth = 1;
        }

        ++ShowMsgCount;
    }
    
    public void PopMessage()
    {
        // This also closes when NpcMessage is null, as it is after CloseWindow, so an extra click
        // never indexes a cleared set.
        if (NpcMessage != null && NpcMessage.data.Length > ShowMsgCount)
        {
            SetMsg();
        }
        else
        {
            // 종료..
            CloseWindow(true, true, true);
        }
    }

    public void OnClick_Skip()
    {
        // Skip 하기..
        CloseWindow(true, true, true);
    }

    public void ForceClose()
    {
        // The stored result delegate is removed before the base close runs.
        resultDelegate = null;
        CloseWindow(true, true, true);
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // Clearing the set makes any later PopMessage call close the popup instead of showing an
        // entry.
        NpcMessage = null;
        if (Time.timeScale != OldTimeScale)
            Time.timeScale = OldTimeScale;

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }
}
