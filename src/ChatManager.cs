/*
 * Takes chat lines from the TCP link, filters them, and stores them as paragraphs in ChatData. It
 * then shows them in the chat window and the top chat bubbles, which are created on first need as
 * children of this manager. Awake keeps one instance alive across scenes and subscribes it to
 * NetWorkObject.OnTcpRecv; OnDestroy removes that handler again. System messages such as summons
 * and enchants are only filtered by optionFlag and queued locally as notices. Update switches the
 * channel from 0 to 1 once the link is ready.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The chat: opens the chat window and the chat lines over the screens, keeps the channel, the
/// notice and shout queues, the blocked users, and sends the game's system messages.
/// </summary>
public class ChatManager : Singleton<ChatManager>
{
	/// <summary>Kinds of chat lines; each a bit of optionFlag (shown when set).</summary>
	public enum eChatType
	{
		/// <summary>
		/// Values are single bits so that optionFlag can hold any mix; the shout type is the one
		/// the world chat packet maps to.
		/// </summary>
		CHAT_NORMAL = 1, CHAT_GUILD = 2, CHAT_WHISPER = 4, CHAT_SHOUT = 8, CHAT_SUMMON = 16,
		CHAT_EVOLUTION = 32, CHAT_AWAKEN = 64, CHAT_ITEM = 128, CHAT_BOSS = 256, CHAT_NOTICE = 512,
	}
	public enum eChatSendType { Normal, Guild, Whisper, Shout }

	/// <summary>
	/// 1023 is the sum of all ten bits (1 + 2 + ... + 512), so every kind starts shown.
	/// </summary>
	public static eChatType optionFlag = (eChatType)1023;
	/// <summary>Languages whose chat is shown, bits of Game.eLanguage.</summary>
	public static Utility.Game.eLanguage langFlag = Utility.Game.eLanguage.All;
	public static bool CanUseChatUI = true;

	public eChatSendType chatSendType = eChatSendType.Normal;
	public string Whisper_Nick = string.Empty;
	public int shoutLevel = 10;
	public int shoutPrice = 10;
	/// <summary>
	/// Only the key matters; CheckBanUser tests presence, so the bool value is never read here.
	/// </summary>
	public Dictionary<long, bool> BanUsers = new Dictionary<long, bool>();
	/// <summary>
	/// Each system message that passes the option filter is appended here.
	/// </summary>
	public List<string> NoticeLists = new List<string>();
	/// <summary>
	/// Only CHAT_NOTICE system messages are queued here.
	/// </summary>
	public Queue<string> realtimeNoticeQueue = new Queue<string>();
	public Queue<string> shoutQueue = new Queue<string>();

	/// <summary>
	/// Zero means not yet in a channel; Update moves it to 1 and SendEnterChennel overwrites it.
	/// </summary>
	int iChannel = 0;
	UIChatWindow chatWindow;
	UIChatTop chatTop;
	UIChatTop_Shout chatTopShout;

	public static bool IsInstantiate() { return s_Instance != null; }
	public static bool CheckOnNotice(eChatType type) { return (optionFlag & type) != 0; }

	/// <summary>
	/// The first instance survives scene loads and subscribes to TCP packets; a later duplicate
	/// removes only its own ChatManager component, not its GameObject.
	/// </summary>
	protected override void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = gameObject.GetComponent<ChatManager>();
			DontDestroyOnLoad(gameObject);
			Singleton<NetWorkObject>.instance.OnTcpRecv += OnTcpRecv;
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Unsubscribes only from the instance that subscribed, and only while the network object still
	/// exists.
	/// </summary>
	protected override void OnDestroy()
	{
		if (s_Instance == this && NetWorkObject.s_Instance != null)
			NetWorkObject.s_Instance.OnTcpRecv -= OnTcpRecv;
		base.OnDestroy();
	}

	void Update()
	{
		// The chat link is up once the server took the token: the player is in channel 1 until he picks another.
		if (iChannel <= 0 && IsConnect() && Singleton<NetWorkObject>.instance.TcpState >= NetWorkObject.eTcpState.Ready)
		{
			iChannel = 1;
			// The window is refreshed only when it is open; a closed or missing window picks up
			// the channel later.
			if (chatWindow != null && chatWindow.gameObject.activeSelf)
			{
				chatWindow.UpdateChannel();
				chatWindow.StartNotice();
			}
		}
	}

	/// <summary>
	/// Each paragraph list, normal and shout, is trimmed to this many entries.
	/// </summary>
	const int MaxParagraphs = 50;

	/// <summary>A chat line from the server (TCP): "nickname : text" in its channel's colour, in the chat window and the chat line.</summary>
	void OnTcpRecv(PacketCode code, string json)
	{
		// Only the four chat packet codes are handled; any other code is left to other listeners.
		eChatType type;
		switch (code)
		{
			case PacketCode.TCP_PROTOCOL_CHAT_NORMAL: type = eChatType.CHAT_NORMAL; break;
			case PacketCode.TCP_PROTOCOL_CHAT_GUILD: type = eChatType.CHAT_GUILD; break;
			case PacketCode.TCP_PROTOCOL_CHAT_WHISPER: type = eChatType.CHAT_WHISPER; break;
			case PacketCode.TCP_PROTOCOL_CHAT_WORLD: type = eChatType.CHAT_SHOUT; break;
			default: return;
		}
		JSONObject jso = JSONObject.Create(json);
		long userSeq = 0; int lang = 0; string text = string.Empty, nick = string.Empty;
		jso.GetField(ref userSeq, packet_string.user_seq);
		jso.GetField(ref lang, packet_string.lang_type);
		jso.GetField(ref text, packet_string.text);
		jso.GetField(ref nick, packet_string.nickname);
		// The line is the player's own when the sender's sequence matches the local user sequence.
		bool mine = userSeq == Singleton<NetWorkObject>.instance.m_UserSeq;
		// A line is dropped when its kind is switched off or its sender is blocked. It is also
		// dropped when its language bit is not in langFlag; language 0 and the player's own lines
		// skip the language test.
		if (!CheckOnNotice(type) || CheckBanUser(userSeq) || (lang != 0 && (langFlag & (Utility.Game.eLanguage)lang) == 0 && !mine))
			return;
		// Own lines show the account nickname instead of the name sent.
		if (mine) nick = Me;

		// Guild, whisper and shout colours override the mine/other colour, so the player's own
		// guild line still gets the guild colour.
		string color = mine ? UIChatWindow.ColorTable.My : UIChatWindow.ColorTable.Other;
		if (type == eChatType.CHAT_GUILD) color = UIChatWindow.ColorTable.Guild;
		else if (type == eChatType.CHAT_WHISPER) color = UIChatWindow.ColorTable.Whisper;
		else if (type == eChatType.CHAT_SHOUT) color = UIChatWindow.ColorTable.Shout;

		ChatData.Paragraph p = new ChatData.Paragraph();
		// Only the message text is stripped of NGUI symbols; the nickname is used as sent.
		p.text = nick + " : " + NGUIText.StripSymbols(text);
		p.color = color;
		// A tappable nickname is added only for other players, so the player can't whisper to
		// himself.
		if (!mine && !string.IsNullOrEmpty(nick))
			p.colliderDatas = new ChatColliderData[] { new ChatColliderData { type = ChatColliderData.eType.NICKNAME, text = nick } };
		// Shouts go to their own list, so they never push normal lines out.
		BetterList<ChatData.Paragraph> list = type == eChatType.CHAT_SHOUT ? ChatData.mParagraphShout : ChatData.mParagraphs;
		list.Add(p);
		// On the 51st entry the oldest paragraph is removed. Its colliders go back to the window's
		// pool first, but only while the window exists.
		if (list.size > MaxParagraphs)
		{
			if (list[0].uiColliders != null && chatWindow != null)
				foreach (UIChatCollider col in list[0].uiColliders) chatWindow.textChat.ReturnCollider(col);
			list.RemoveAt(0);
		}

		if (type == eChatType.CHAT_SHOUT)
		{
			// Every accepted shout is queued, whether or not the top bar is enabled.
			shoutQueue.Enqueue(p.text);
			// The bubbles over the chat button (UIChatTop_Position) are made when the first line comes while it is shown.
			if (UIChatTop.IsEnableChatTop) GetChatTop_Shout(true).PushMessage(p.text);
		}
		else if (UIChatTop.IsEnableChatTop)
			GetChatTop(true).PushMessage(p.text, color);
		if (chatWindow != null)
		{
			// The normal text list is rebuilt even for a shout, then the shout list and shout line
			// are updated too.
			chatWindow.textChat.Rebuild();
			if (type == eChatType.CHAT_SHOUT)
			{
				chatWindow.shoutChat.Rebuild();
				chatWindow.UpdateShoutChatLine(p.text, color);
			}
		}
	}

	public bool CheckBanUser(long uid) { return BanUsers.ContainsKey(uid); }
	public bool IsConnect() { return Singleton<NetWorkObject>.instance.IsConnected(); }
	public int GetChannel() { return iChannel; }

	public void SendEnterChennel(int channel)
	{
		// Only the local channel number changes; nothing is sent here.
		iChannel = channel;
	}

	/// <summary>
	/// Parents the instance under this manager, so it lives on with it across scenes, and resets
	/// its scale to one.
	/// </summary>
	T Make<T>(Object prefab) where T : Component
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}

	public void OpenChat(string whisperNick = "", bool bWhisper = true)
	{
		// The window is built once from the common UI bundle and reused on later calls.
		if (chatWindow == null)
			chatWindow = Make<UIChatWindow>(ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, UIChatWindow.prefab_UIChatWindow));
		// A whisper opens only when both the flag is set and a nickname is given; otherwise the
		// plain chat opens.
		if (bWhisper && !string.IsNullOrEmpty(whisperNick))
			chatWindow.OpenWhisper(whisperNick);
		else
			chatWindow.OpenUI();
	}

	public void CloseChat()
	{
		if (chatWindow != null)
			chatWindow.CloseUI();
	}

	/// <summary>
	/// With bCreate false this may return null when the bar has not been made yet.
	/// </summary>
	public UIChatTop GetChatTop(bool bCreate)
	{
		if (chatTop == null && bCreate)
		{
			chatTop = Make<UIChatTop>(UIChatTop.GetPrefab_UIChatTop());
			chatTop.SendMessage("AttachCamera");
		}
		return chatTop;
	}

	public UIChatTop_Shout GetChatTop_Shout(bool bCreate)
	{
		if (chatTopShout == null && bCreate)
		{
			chatTopShout = Make<UIChatTop_Shout>(UIChatTop_Shout.GetPrefab_UIChatTopShout());
			chatTopShout.SendMessage("AttachCamera");
		}
		return chatTopShout;
	}

	/// <summary>A tapped name in a chat line starts a whisper to that player.</summary>
	public void OnClick_Collider(ChatColliderData data)
	{
		// Ignores anything but a non-empty nickname part.
		if (data == null || data.type != ChatColliderData.eType.NICKNAME || string.IsNullOrEmpty(data.text))
			return;
		Whisper_Nick = data.text;
		OpenChat(data.text, true);
	}

	/// <summary>Joining or leaving a guild changes what the chat shows of the player.</summary>
	public void UpdateMyInfoChange(bool bCreate)
	{
		// Leaving a guild (bCreate false) moves a guild send mode back to normal chat.
		if (!bCreate && chatSendType == eChatSendType.Guild)
			chatSendType = eChatSendType.Normal;
	}

	#region System messages (announced to the world chat)
	/// <summary>
	/// Messages whose kind is switched off in optionFlag are dropped before they are stored.
	/// </summary>
	void SendSystem(eChatType type, string text)
	{
		if (!CheckOnNotice(type))
			return;
		NoticeLists.Add(text);
		if (type == eChatType.CHAT_NOTICE)
			realtimeNoticeQueue.Enqueue(text);
	}

	string Me { get { return Singleton<AccountInfo>.instance.account.Nickname; } }

	/// <summary>
	/// Falls back to the index as text when the hero has no resource row.
	/// </summary>
	string HeroName(int heroIndex)
	{
		ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		return rc != null ? rc.Name : heroIndex.ToString();
	}

	public void SendSystem_Summon(int heroIndex)
	{
		SendSystem(eChatType.CHAT_SUMMON, string.Format(Localization.Get(LocKeys.Chat_System_Summon), Me, HeroName(heroIndex)));
	}

	public void SendSystem_Evolution(HeroInfo hInfo)
	{
		SendSystem(eChatType.CHAT_EVOLUTION, string.Format(Localization.Get(LocKeys.Chat_System_Evolution), Me, HeroName(hInfo.heroIndex)));
	}

	public void SendSystem_Awaken(HeroInfo hInfo)
	{
		SendSystem(eChatType.CHAT_AWAKEN, string.Format(Localization.Get(LocKeys.Chat_System_Awaken), Me, HeroName(hInfo.heroIndex)));
	}

	/// <summary>
	/// Uses the evolution flag, so switching off evolution messages hides these too.
	/// </summary>
	public void SendSystem_DeathKnightEchantMax(HeroInfo hInfo)
	{
		SendSystem(eChatType.CHAT_EVOLUTION, string.Format(Localization.Get(LocKeys.Chat_System_DeathKnight), Me, HeroName(hInfo.heroIndex)));
	}

	public void SendSystem_ItemEnchant(EquipmentInfo eInfo)
	{
		// The format gets the equipment uid, not a name.
		SendSystem(eChatType.CHAT_ITEM, string.Format(Localization.Get(LocKeys.Chat_System_ItemEnchant), Me, eInfo.uid));
	}

	public void SendSystem_SpellGrant(EquipmentInfo eInfo)
	{
		SendSystem(eChatType.CHAT_ITEM, string.Format(Localization.Get(LocKeys.Chat_System_SpellGrant), Me, eInfo.uid));
	}

	public void SendSystem_TakeItem(eGetItemLoc location, eBattleMode mode, ItemInfo info)
	{
		// The format gets the mode and location; info is not read.
		SendSystem(eChatType.CHAT_ITEM, string.Format(Localization.Get(LocKeys.Chat_System_TakeItem), Me, mode, location));
	}

	public void SendSystem_BigBossFind(int continent)
	{
		SendSystem(eChatType.CHAT_BOSS, string.Format(Localization.Get(LocKeys.Chat_System_BigBossFind), Me, continent));
	}

	public void SendSystem_BossKill(int killCount)
	{
		SendSystem(eChatType.CHAT_BOSS, string.Format(Localization.Get(LocKeys.Chat_System_BossKill), Me, killCount));
	}
	#endregion
}
