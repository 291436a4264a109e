/*
 * Shows a wiki entry with its comment list and lets the player post a comment through the device
 * keyboard. OpenPopup stores the entry, points the shared WikiInfo comment state at it with page 1
 * and CommentLoad as its page loader, then requests the first page. Successful load and write
 * responses redraw the entry's comment count and the list. Writing is gated by account level, and
 * the text from the native keyboard is polled in Update, checked for size, filtered and sent.
 */
using UnityEngine;
using UnityObject = UnityEngine.Object;

public class Popup_WikiComment : SingletonUiInterface
{
    protected static Popup_WikiComment s_Instance = null;

    public UICommentList UICommentList;
    public UIWikiItem UIWikiItem;
    public UIInput InputBox;

    private TouchScreenKeyboard keyboard;
    private bool isKeyboardOpen = false;

    private WikiItemInfo itemInfo;
    public static Popup_WikiComment instance
    {
        get
        {
            if(s_Instance == null )
            {
                s_Instance = FindObjectOfType(typeof(Popup_WikiComment)) as Popup_WikiComment;
            }
            if ( s_Instance == null )
            {
                GameObject resObject = UnityObject.Instantiate(
                    ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng
                    , typeof(Popup_WikiComment).Name
                    , ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = resObject.GetComponent(typeof(Popup_WikiComment)) as Popup_WikiComment;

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
        if(s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_WikiComment>();
        }
        else if(s_Instance != this)
        {
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();

        // The input box is kept hidden; text is taken from the native touch keyboard opened in
        // OnClickCommentWrite.
        if ( InputBox.gameObject.activeSelf ) InputBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// 댓글 열기
    /// </summary>
    public void OpenPopup(WikiItemInfo item, ResultDelegate resultDele = null)
    {
        itemInfo = item;
        OpenWindow(resultDele);

        UIWikiItem.SetData(itemInfo);
        CommentInfoInit();
        CommentLoad();
    }
    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // Ignores the arguments and always closes with bConfirm true and bLive false.
        base.CloseWindow(true, false, false);
    }

    private void CommentInfoInit()
    {
        Singleton<WikiInfo>.instance.comment.currentWikiSeq = itemInfo.wikiSeq;
        // Registering CommentLoad lets the shared comment state request other pages through this
        // popup.
        Singleton<WikiInfo>.instance.comment.loadPageDele = CommentLoad;
        Singleton<WikiInfo>.instance.comment.currentPage = 1;
    }
    private void UpdateWindow()
    {
        // Copies the total from WikiInfo so the entry's count matches the loaded list.
        itemInfo.commentCnt = Singleton<WikiInfo>.instance.comment.totalCnt;
        UIWikiItem.SetData(itemInfo);
        UICommentList.UpdateWindow();
    }

    /// <summary>
    /// 댓글 로드
    /// </summary>
    public void CommentLoad()
    {
        NetWork_Hero_Wiki_Reply_Load net = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_WIKI_REPLY_LOAD, NetCallbackLoad) as NetWork_Hero_Wiki_Reply_Load;
        net.Send(itemInfo.wikiSeq, Singleton<WikiInfo>.instance.comment.currentPage);
    }

    private void NetCallbackLoad(ErrorCode Code)
    {
        if(Code == ErrorCode.SUCCESS)
        {
            UpdateWindow();
        }
    }
    public void OnClickCommentWrite()
    {
        if ( Singleton<AccountInfo>.instance.account.Level < WikiInfo.WriteMinUserLevel )
        {
            Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_CantMinAccountLevel), WikiInfo.WriteMinUserLevel), MessageBoxButtons.Btn_OK);
            return;
        }
        // Opens the keyboard only while none is open, with empty starting text, and shows a shadow
        // box until Update sees the keyboard close.
        if ( !isKeyboardOpen )
        {
            keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
            isKeyboardOpen = true;
            PopupShadowbox.instance.OpenPopup();
        }
    }
    void Update()
    {
        // Polled each frame: a finished keyboard passes its text to validation, and an inactive
        // one clears the open flag and the shadow box.
        if ( keyboard != null && isKeyboardOpen )
        {
            if ( keyboard.done )
            {
                validateContents(keyboard.text);
            }
            if ( !keyboard.active )
            {
                isKeyboardOpen = false;
                PopupShadowbox.instance.ClosePopup();
            }
        }
    }

    private void validateContents(string contents)
    {
        if(string.IsNullOrEmpty(contents))
        {
            return;
        }
        // Limits count UTF-8 bytes, not characters: a three-byte character such as a Hangul
        // syllable counts three, so ten of them measure 30.
        int lengthCheck = System.Text.Encoding.UTF8.GetBytes(contents).Length;
        if(lengthCheck < WikiInfo.ContentsMinSize)
        {
            PopupMessagebox.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.Wiki_CommentWrite), Utility.Game.AppendForamtString(Localization.Get(LocKeys.Wiki_WriteContentsErrorLow), WikiInfo.ContentsMinSize));
            return;
        }
        if(lengthCheck > WikiInfo.CommentMaxSize)
        {
            PopupMessagebox.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, Localization.Get(LocKeys.Wiki_CommentWrite), Utility.Game.AppendForamtString(Localization.Get(LocKeys.Wiki_WriteContentsErrorMax), WikiInfo.CommentMaxSize));
            return;
        }
        // Filtering runs after the size checks, so the limits apply to the unfiltered text.
        contents = Utility.FilterManager.Replace_Filter(contents);
        NetWork_Hero_Wiki_Reply_Write net = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_WIKI_REPLY_WRITE, NetCallbackWrite) as NetWork_Hero_Wiki_Reply_Write;
        net.Send(itemInfo.wikiSeq, Singleton<WikiInfo>.instance.GetLanguage(), contents);
    }

    private void NetCallbackWrite(ErrorCode Code)
    {
        if(Code == ErrorCode.SUCCESS)
        {
            // Resets to page 1 and redraws from the data WikiInfo holds; no load request is sent
            // here.
            Singleton<WikiInfo>.instance.comment.currentPage = 1;
            UpdateWindow();
        }
    }
}
