/*
 * Chat window with a send-type selector (normal, guild, whisper, shout), a channel label, two
 * rotating notice lines and an expandable shout history. The selector's callback,
 * SelectedChatType, stores the type in ChatManager and enables or blocks the input. The submit
 * handlers read that type to choose which NetWorkObject send to call. Shout sends take a longer
 * path: the text is parked in WorldChatText, a purchase popup confirms the crystal price, the
 * server is asked to confirm, and only its success callback sends and clears the input. A send
 * counter throttles chat and loses one count every ten seconds in Update, which also polls an
 * on-screen keyboard for channel changes.
 */
using UnityEngine;
using System.Collections;
using ClientNet;

public class UIChatWindow : MonoBehaviour
{
    #region Field | Variables
	public static readonly string prefab_UIChatWindow = "UIChatWindow";

    /// <summary>
    /// NGUI color tags in [RRGGBB] form, prepended to chat text to color it.
    /// </summary>
    public static class ColorTable
    {
        public static readonly string My = "[00A2FF]";
        public static readonly string Other = "[FFFFFF]";
        public static readonly string Guild = "[36FF00]";
        public static readonly string Whisper = "[FF0000]";
        public static readonly string Notice = "[FFFF00]";
        public static readonly string Summon = "[FF7D00]";
        public static readonly string Hero = "[FFFF00]";
        public static readonly string Item = "[FFFF00]";
        public static readonly string RealtimeNotice = "[FF0000]";
        public static readonly string Shout = "[1BFFEC]";
    }

    private GameObject cachedGameObject;
    /// <summary>
    /// ForwardWindow's width as captured in Awake, so OpenUI scales from it rather than from an
    /// already scaled width.
    /// </summary>
    private float oldForwardWindowWidth = 0f;

    public UISprite ForwardWindow;
    public UITextList_Chat textChat;        // 채팅 내역
    public UIInput input_normal;        // 채팅 입력창

    // Button
    public ButtonMulty multyButton;
    public GameObject whisperParent;
    public UIInput input_nickname;
    public UIInput input_whisper;
    

    // Channel
    private TouchScreenKeyboard mKeyboard;
    private string channelInput;
    public UILabel LbChannel;
    public UILabel LbNotice01;
    public UILabel LbNotice02;

    // Test
    public GameObject TestButton;

    // Shout
    public UILabel LbShoutText;         // Shout 1줄
    public UILabel LbShoutTextLine;     // Shout 펼쳤을 때
    public UISprite SpShoutArrow;       // Shout 
    public UISprite SpShoutBG;          // UIWindow_BG랑 별다를게없거나 NGUI 지원안된 압축방식 사용 기기에선 투명등록함.
    public UITextList_Shout shoutChat;
    public BoxCollider2D colShoutChat;

    /// <summary>
    /// True while the shout history is expanded. OpenUI resets it to collapsed.
    /// </summary>
    bool isShoutView = false;

    /// <summary>
    /// Number of recent sends. OnSumit_Normal refuses to send while it exceeds 5, and Update lowers
    /// it by one every ten seconds.
    /// </summary>
    int iChatBlockCount = 0;
    /// <summary>
    /// Unscaled time of the last decrement of iChatBlockCount.
    /// </summary>
    float fChatBlockTime = 0f;
    /// <summary>
    /// Shout text waiting for purchase and server confirmation. It is emptied on decline, on
    /// failure or after sending.
    /// </summary>
    string WorldChatText = string.Empty;

    #region Notice
    /// <summary>
    /// Index of the notice shown on the second line. RotateNotice advances it.
    /// </summary>
    int NoticeIndex = 0;
    /// <summary>
    /// The running rotation coroutine, kept so StartNotice can stop it before starting another.
    /// </summary>
    IEnumerator CoNotice = null;
    #endregion
    #endregion

    #region method
    void Awake()
    {
        oldForwardWindowWidth = ForwardWindow.width;

        // Choosing a type in the multi-button runs SelectedChatType.
        multyButton.eventDele = SelectedChatType;
        cachedGameObject = gameObject;
        cachedGameObject.SetActive(false);

        TestButton.SetActive(false);
	}

	void Start()
	{
		// Replays the stored send type through the button, which runs SelectedChatType and its
		// checks so the input matches the type.
		multyButton.ForceClickButton((int)Singleton<ChatManager>.instance.chatSendType);
	}

    public void OpenUI()
    {
        // The window is more transparent in battle (alpha 0.55) than elsewhere (0.9).
        if (SceneController.IsBattleScene)
        {
            ForwardWindow.color = new Color(1f, 1f, 1f, 0.55f);
        }
        else
        {
            ForwardWindow.color = new Color(1f, 1f, 1f, 0.9f);
        }

        // Example: a captured width of 400 with uiResolutionScale 1.5 gives 600. The int cast
        // drops any fraction.
        int isAspect = (int) (oldForwardWindowWidth * Utility.Screen.uiResolutionScale);
        ForwardWindow.width = isAspect;

        cachedGameObject.SetActive(true);

        // The shout history always opens collapsed.
        isShoutView = false;
        UpdateShoutView(isShoutView);
	}

    void OnEnable()
    {
        // Both labels are refreshed each time the window becomes active.
        UpdateChannel();

        StartNotice();
    }

    public void OpenWhisper(string nickname)
    {
        OpenUI();
        // Switching to whisper fills input_nickname with the saved whisper nickname. Writing the
        // given name afterwards overrides it.
        multyButton.ForceClickButton( (int)ChatManager.eChatSendType.Whisper );
        input_nickname.value = nickname;
    }

    public void CloseUI()
    {
        cachedGameObject.SetActive(false);
    }

    public void OnClick_ShoutView()
    {
        isShoutView = !isShoutView;
        UpdateShoutView(isShoutView);
    }

    private void UpdateShoutView(bool viewState)
    {
        // The expanded view enables the shout list's collider and background, and flips the arrow
        // vertically.
        colShoutChat.enabled = viewState;
        SpShoutBG.cachedGameObject.SetActive(viewState);

        if (viewState)
        {
            SpShoutArrow.flip = UIBasicSprite.Flip.Vertically;
        }
        else
        {
            SpShoutArrow.flip = UIBasicSprite.Flip.Nothing;
        }
    }

    public void UpdateShoutChatLine(string msg, string color)
    {
        if (string.IsNullOrEmpty(msg) == false) {
            // sharedSB is shared with other code, so it is emptied before and after each use.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(color);
            Utility.Game.sharedSB.Append(msg);
            LbShoutTextLine.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }

        // The scroll resets to 0 even when msg is empty.
        shoutChat.scrollValue = 0f;
    }

    #region Buttons

    void SelectedChatType(int i)
    {
        // The type is stored before any check. A rejected guild or shout selection therefore still
        // leaves ChatManager on that type, with the input collider off.
        Singleton<ChatManager>.instance.chatSendType = (ChatManager.eChatSendType)i;
        var col = input_normal.GetComponent<BoxCollider2D>();

        switch( Singleton<ChatManager>.instance.chatSendType )
        {
            case ChatManager.eChatSendType.Normal:
                col.enabled = true;
                
                input_normal.gameObject.SetActive(true);
                whisperParent.SetActive(false);
                break;
            
            case ChatManager.eChatSendType.Guild:

                // A guild uid of 0 or less means no guild. The input collider is turned off and an
                // error popup is shown; input visibility is left as it was.
                if( Singleton<AccountInfo>.instance.guild.uid <= 0L )
                {
                    col.enabled = false;
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                        MessageBoxType.MBT_Confirm, null, null,
                        NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member), null, null, false);
                    return;
                }
                
                col.enabled = true;
                
                input_normal.gameObject.SetActive(true);
                whisperParent.SetActive(false);
                break;
            
            case ChatManager.eChatSendType.Whisper:                
                // Whisper swaps the single input for the nickname and message pair.
                input_normal.gameObject.SetActive(false);
                whisperParent.SetActive(true);
                input_nickname.value = Singleton<ChatManager>.instance.Whisper_Nick;
                break;
            
            // Shout needs enough crystals, the required account level and the shout notice option
            // turned on. Failing any of these shows the normal input with its collider off, plus a
            // popup.
            case ChatManager.eChatSendType.Shout:
                /// 일단 DB에 있는 데이터로 계산함. OnSubmit에서 서버에게 문의
                if(!Singleton<AccountInfo>.instance.CheckEnoughPrice( 
                    eConsumeType.Crystal, Singleton<ChatManager>.instance.shoutPrice, true))
                {
                    BlockShoutUI();
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                        MessageBoxType.MBT_Confirm, null, null,
                        NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Not_Enough_Crystal), null, null, false);
                    break;
                }

                if( Singleton<AccountInfo>.instance.account.Level < Singleton<ChatManager>.instance.shoutLevel )
                {
                    BlockShoutUI();
                    Utility.Game.sharedSB.Length = 0;
                    // AppendFormat inserts shoutLevel into the localized message.
                    Utility.Game.sharedSB.AppendFormat( 
                        Localization.Get(LocKeys.NotEnoughLevelShout), 
                        Singleton<ChatManager>.instance.shoutLevel);

                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                        MessageBoxType.MBT_Confirm, null, null,
                        Utility.Game.sharedSB.ToString(), null, null, false);
                    Utility.Game.sharedSB.Length = 0;
                    return;
                }

                if (!ChatManager.CheckOnNotice(ChatManager.eChatType.CHAT_SHOUT))
                {
                    BlockShoutUI();
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                        MessageBoxType.MBT_Confirm, null, null,
                        Localization.Get(LocKeys.PleaseOnShout), null, null, false);
                    break;
                }

                col.enabled = true;
                
                input_normal.gameObject.SetActive(true);
                whisperParent.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Leaves the normal input visible but not touchable, so shout stays selected without allowing
    /// entry.
    /// </summary>
    void BlockShoutUI()
    {
        var col = input_normal.GetComponent<BoxCollider2D>();
        col.enabled = false;

        input_normal.gameObject.SetActive(true);
        whisperParent.SetActive(false);
    }

	/// <summary>
	/// 배팅 연출 등이 끝나면 다시 가능한지 확인하고 Shout이면 Active / UnActive 시킨다.
	/// </summary>
	private void CheckOnShout(bool bResult)
	{
		if(Singleton<ChatManager>.instance.chatSendType == ChatManager.eChatSendType.Shout)
		{
            var col = input_normal.GetComponent<BoxCollider2D>();
            // These are the same three conditions as the shout case of SelectedChatType. All must
            // hold for the input to accept touches.
            col.enabled =
                ChatManager.CheckOnNotice(ChatManager.eChatType.CHAT_SHOUT)
            &&  Singleton<AccountInfo>.instance.account.Level >= Singleton<ChatManager>.instance.shoutLevel
            &&  Singleton<AccountInfo>.instance.CheckEnoughPrice(
                    eConsumeType.Crystal, 
                    Singleton<ChatManager>.instance.shoutPrice, true);
        }
	}
    #endregion

    public void OnSumit_Normal()
	{
		// 연결된 리스트 갯수가 5개를 넘으면
		if( iChatBlockCount > 5 )
		{
            // Example: six sends within ten seconds bring the count to 6, so the seventh is
            // refused with this tooltip until Update brings the count back to 5.
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(
                Localization.Get(LocKeys.Warning),
                Localization.Get(LocKeys.Msg_ErrorManyChat), 0, 4f);
            
			return;
		}

        // NGUI symbol markup, such as color tags, is stripped from the typed text before any
        // check.
        string str = NGUIText.StripSymbols(input_normal.value);

        if(string.IsNullOrEmpty(str))
            return;

        // 관리자 명령어
        if (str.Equals("ADMIN_COMMAND_PLACEHOLDER"))
        {
            Singleton<RedFrescaInfo>.instance.ShowAll();
            return;
        }
        
        if (str.Equals("tester force error"))
        {
            throw new System.Exception("Error Error!!!");
        }

        // The word filter rewrites the text before it is sent.
        str = Utility.FilterManager.Replace_Filter(str);

        if (Singleton<ChatManager>.instance.chatSendType == ChatManager.eChatSendType.Normal)
        {
            Singleton<NetWorkObject>.instance.SendNormalChat((int) Utility.Game.LanguageConfig, str);
        }
        else if (Singleton<ChatManager>.instance.chatSendType == ChatManager.eChatSendType.Guild)
        {
            // Without a guild the send is skipped and the input keeps its text.
            if( Singleton<AccountInfo>.instance.guild.uid <= 0L )
                return;

            Singleton<NetWorkObject>.instance.SendGuildChat((int) Utility.Game.LanguageConfig, str);
        }
        else if (Singleton<ChatManager>.instance.chatSendType == ChatManager.eChatSendType.Shout)
        {
            // Shout needs a live ChatManager connection. Otherwise a popup explains and the text
            // stays in the input.
            if(!Singleton<ChatManager>.instance.IsConnect())
            {
                Utility.Game.sharedSB.Length = 0;
                
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.NotShoutDesc));

                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Confirm, null, null,
                    Utility.Game.sharedSB.ToString(), null, null, false);

                Utility.Game.sharedSB.Length = 0;
                return;
            }

            if(!Singleton<AccountInfo>.instance.CheckEnoughPrice( 
                eConsumeType.Crystal, Singleton<ChatManager>.instance.shoutPrice, true))
            {
                Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                    MessageBoxType.MBT_Confirm, null, null,
                    NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Not_Enough_Crystal), null, null, false);
                return;
            }

            // The text is parked here because the send happens later, in NetCallbackMegaphone. On
            // this path the input is not cleared until then.
            WorldChatText = str;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ShoutPriceDesc), Singleton<ChatManager>.instance.shoutPrice);
            
            // CallbackShoutCheck receives the player's answer from the purchase popup.
            Singleton_AssetUI<PopupMessagebox_Buy>.instance.OpenPopup(
                eConsumeType.Crystal,
                Singleton<ChatManager>.instance.shoutPrice, CallbackShoutCheck,
                Localization.Get(LocKeys.CHAT_SHOUT), Utility.Game.sharedSB.ToString());

            Utility.Game.sharedSB.Length = 0;
            return;
        }

        // 전송
        input_normal.value = string.Empty;
        // Normal and guild sends clear the input and count toward the throttle here.
        input_normal.isSelected = false;
        ++iChatBlockCount;
	}

    public void OnSumit_Whisper()
    {
        // Rejects an empty or placeholder nickname or message, and a whisper to the player's own
        // nickname.
        if (string.IsNullOrEmpty(input_nickname.value) || input_nickname.defaultText == input_nickname.value ||
            string.IsNullOrEmpty(input_whisper.value) || input_whisper.defaultText == input_whisper.value ||
            input_nickname.value == Singleton<AccountInfo>.instance.account.Nickname)
            return;

        string str = NGUIText.StripSymbols(input_whisper.value);

        // Only the emptiness test uses the stripped text. The message sent is input_whisper.value
        // as typed.
        if (string.IsNullOrEmpty(str) == false)
        {
            Singleton<ChatManager>.instance.Whisper_Nick = input_nickname.value;        // 닉네임 저장한다.
            Singleton<NetWorkObject>.instance.SendWhisper(input_nickname.value, (int) Utility.Game.LanguageConfig, input_whisper.value);

            // The nickname stays filled for the next whisper; only the message is cleared.
            input_nickname.isSelected = false;
            input_whisper.value = string.Empty;
            input_whisper.isSelected = false;
        }
    }



    /// <summary>
    /// 월드 채팅 체크 한 후, 월드에 관한 부분
    /// </summary>
    /// <param name="bResult"></param>
    private void CallbackShoutCheck(bool bResult)
    {
        // 우선 COMM_PROTOCOL_CONFORM_MEGAPHONE 프로토콜 보내서 서버에서 다시한번 확인한 후 내용을 보낸다.
        if (bResult)    // 네
        {
            // 서버에게 전송, 가격 체크 해줄 프로토콜 보낸다.
            NetWork_ConformMegaphone sendPacket = (NetWork_ConformMegaphone)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_CONFORM_MEGAPHONE, NetCallbackMegaphone, 0f);
            // NetCallbackMegaphone receives the server's answer.
            sendPacket.Send();
        }
        else
            WorldChatText = string.Empty;
    }

    /// <summary>
    /// 서버에게 전송 후 응답내용
    /// </summary>
    /// <param name="Code">성공이 아니면 보내지 않는다.</param>
    private void NetCallbackMegaphone(ErrorCode Code)
    {
        // Any code other than success drops the parked text, and the input keeps the typed
        // message.
        if (Code != ErrorCode.ERROR_SUCCESS)
        {
            WorldChatText = string.Empty;
            return;
        }

        // Sending, clearing the input and counting the send happen only after the server confirms.
        if (string.IsNullOrEmpty(WorldChatText) == false)
            Singleton<NetWorkObject>.instance.SendWorldChat((int)Utility.Game.LanguageConfig, WorldChatText);

        // 전송
        input_normal.value = string.Empty;
        input_normal.isSelected = false;
        ++iChatBlockCount;
        WorldChatText = string.Empty;
    }



    public void OnClick_Channel()
    {
        // Channel changes are offered only once a channel is known, that is, greater than 0.
        if (Singleton<ChatManager>.instance.GetChannel() <= 0)
            return;

        // Opens a number-pad keyboard whose placeholder shows the current channel. Update polls it
        // until it is done.
        mKeyboard = TouchScreenKeyboard.Open(channelInput,
           TouchScreenKeyboardType.NumberPad,
           false,
           false,
           false,
           false,
           Singleton<ChatManager>.instance.GetChannel().ToString()
            );
    }



     void Update()
    {
        // Example: at count 3 the count falls to 0 over about thirty seconds. fChatBlockTime moves
        // only on a decrement, so after an idle gap the first decrement comes on the next frame.
        if (iChatBlockCount > 0 && Time.realtimeSinceStartup > (fChatBlockTime + 10f))  // 10초에 하나씩 사라지게.
        {
            fChatBlockTime = Time.realtimeSinceStartup;
            --iChatBlockCount;
        }

#region Channel Update
        // The rest of Update runs only while a keyboard opened by OnClick_Channel is pending.
        if (mKeyboard == null) return;

        // Once the keyboard is done, empty text is ignored, and the reference is dropped either
        // way.
        if (mKeyboard.done)
        {
            if (string.IsNullOrEmpty(mKeyboard.text) == false)
                ChangeChannel(mKeyboard.text);

            mKeyboard = null;
        }
#endregion
    }

    /// <summary>
    /// 서버에게 채널 변경할 거라고 알려준다.
    /// </summary>
    /// <param name="strChannel"></param>
    void ChangeChannel(string strChannel)
    {
        int channel = 0;
        
        // Text that is not a number fails TryParse, and no request is sent.
        if (int.TryParse(strChannel, out channel))
            Singleton<ChatManager>.instance.SendEnterChennel(channel);
    }

    public void UpdateChannel()
    {
        // With a channel, the label reads the number, a space and the localized word. Otherwise it
        // shows a connecting message.
        if (Singleton<ChatManager>.instance.GetChannel() > 0)
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Singleton<ChatManager>.instance.GetChannel().ToString());
            Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Channel));
            LbChannel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
        else
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Chat_Connecting));
            LbChannel.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
    }

    public void OnClick_OptionWindow()
    {
        // CheckOnShout runs when the options popup reports back, so the input is re-enabled or
        // blocked to match the shout notice option.
        Singleton_AssetUI<Popup_ChatOption>.instance.OpenPopup(CheckOnShout);
    }

    #region Notice

    /// <summary>
    /// 공지 리스트의 앞 두 개를 표기하고, 3개 이상이면 순환시킨다.
    /// </summary>
    public void StartNotice()
    {
        // Skipped while the window is hidden or before a channel is known. OnEnable calls this
        // again when the window opens.
        if (cachedGameObject.activeSelf == false || Singleton<ChatManager>.instance.GetChannel() <= 0)
            return;

        NoticeIndex = 0;

        // 첫번째 것 표기. (닉네임 : 메세지)
        if (Singleton<ChatManager>.instance.NoticeLists.Count > NoticeIndex)
            LbNotice01.text = Singleton<ChatManager>.instance.NoticeLists[NoticeIndex];
        else
            LbNotice01.text = string.Empty;
        ++NoticeIndex;

        // 두번째 것 표기. (닉네임 : 메세지)
        if (Singleton<ChatManager>.instance.NoticeLists.Count > NoticeIndex)
            LbNotice02.text = Singleton<ChatManager>.instance.NoticeLists[NoticeIndex];
        else
            LbNotice02.text = string.Empty;

        // 3개 이상 들어있으면
        if (Singleton<ChatManager>.instance.NoticeLists.Count > 2)
        {
            // Any previous rotation is stopped first so that only one coroutine drives the labels.
            if(null != CoNotice)	{
                StopCoroutine(CoNotice);		CoNotice = null;
            }

            StartCoroutine(CoNotice = RotateNotice());
        }
    }

    IEnumerator RotateNotice()
    {
        while (true)
        {
            // Example with four notices: the lines start at 0 and 1, and then each 8-second cycle
            // shows 1 and 2, then 2 and 3, then 3 and 0.
            yield return new WaitForSeconds(8f);

            // Each label's object is switched off and on before its text changes.
            LbNotice01.cachedGameObject.SetActive(false);
            LbNotice01.cachedGameObject.SetActive(true);
            LbNotice02.cachedGameObject.SetActive(false);
            LbNotice02.cachedGameObject.SetActive(true);

            yield return new WaitForSeconds(0.1f);

            // NoticeIndex still points at the notice on line two, which moves up to line one.
            LbNotice01.text = Singleton<ChatManager>.instance.NoticeLists[NoticeIndex];

            yield return new WaitForSeconds(0.1f);

            // 다음 전광판의 인덱스 추적
            if (NoticeIndex + 1 >= Singleton<ChatManager>.instance.NoticeLists.Count)
                NoticeIndex = 0;
            else
                ++NoticeIndex;

            // After the wrap check, the index points at the next notice; for example, from 3 of 4
            // it returns to 0.
            LbNotice02.text = Singleton<ChatManager>.instance.NoticeLists[NoticeIndex];
        }
    }
    #endregion
    #endregion

    #region Loader
    public static Object GetPrefab_UIChatWindow()
    {
        // Loads the window prefab by name from the UICommon asset bundle.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, UIChatWindow.prefab_UIChatWindow, ResourceManager.StringKeys.ext, false);
    }
    #endregion
}
