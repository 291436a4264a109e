/*
 * Drives the guild create and guild manage popup, which sets a guild's name, notice, auto-join
 * flag and a mark built from a pattern, background, outline and colour index. OpenPopup picks the
 * mode, loads either defaults or the current guild from AccountInfo, and refreshes four wrap
 * lists. The list callbacks move a check mark onto the selected item, and each click callback
 * updates the live GuildMark preview. OnClick_Confirm validates the inputs and sends a create or
 * option-change packet. On success the reply closes the window, and for a modify it first copies
 * the chosen values back into AccountInfo.
 */
using UnityEngine;

public class Popup_GuildMake : SingletonUiInterface
{
	public enum EUIState
	{
		CREATE = 0,
		MANAGE,
	}
	
	/// <summary>
	/// Set by OpenPopup and read by OnClick_Confirm to choose between the create path and the
	/// modify path.
	/// </summary>
	private EUIState uiState;
	
	public UILabel LbGuildTitle;
	public UIInput Input_GuildName;
	public UIInput Input_GuildNotice;
	public UILabel LbGuildMakeCost;
	
	public UIGuildMark GuildMark;
	
	// 1.Mark-------------
	public GameObject ConfirmCreate;
	public GameObject ConfirmModify;
	public GameObject AutoJoinCheck;
	
	public UIWrapContent MarkWrap;
	public GuildMarkItem[] Marks;
	
	public UIWrapContent BGWrap;
	public GuildMarkItem[] BGs;
	
	public UIWrapContent LineWrap;
	public GuildMarkItem[] Lines;
	
	public UIWrapContent ColorWrap;
	public GuildMarkItem[] Colors;
	
	public GameObject SelectedMark;
	public GameObject SelectedLine;
	public GameObject SelectedBG;
	public GameObject SelectedColor;
	
	/// <summary>
	/// Current selections, sent to the server and matched against realIndex in the wrap callbacks;
	/// each *_Max is the number of matching atlas sprites counted in InitGuildMarks.
	/// </summary>
	private int MarkPattern = 0;
	private int Mark_Max = 0;
	private int MarkBG = 0;
	private int BG_Max = 0;
	private int MarkOutline = 0;
	private int Line_Max = 0;
	/// <summary>
	/// Outline indices at or above this value are shown locked in OnInitialize_Lines.
	/// </summary>
	private int MaxLineCount = 0;
	
	private int MarkColor = 0;
	/// <summary>
	/// The item that currently shows the check mark in each list, kept so the mark can be cleared
	/// before it moves to another item.
	/// </summary>
	private GuildMarkItem	OldSelectMark;
	private GuildMarkItem 	OldSelectBG;
	private GuildMarkItem 	OldSelectLine;
	private GuildMarkItem 	OldSelectColor;
	
	private bool IsAutoJoin = false;
	// -------------------
	
	
	// Singleton
	protected static Popup_GuildMake s_Instance = null;
	/// <summary>
	/// Reuses an instance already in the scene, otherwise instantiates the prefab named after this
	/// type from the UIGuild bundle; Init is called only on that instantiate path.
	/// </summary>
	public static Popup_GuildMake instance
	{
		get 
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_GuildMake)) as Popup_GuildMake;
			}
			
			if(s_Instance == null)
			{
				GameObject	NewObject = GameObject.Instantiate( ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuild, typeof(Popup_GuildMake).Name, ResourceManager.StringKeys.ext) ) as GameObject;
				s_Instance = NewObject.GetComponent(typeof(Popup_GuildMake)) as Popup_GuildMake;
				s_Instance.Init();
			}
			return s_Instance;
		}
	}
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	/// <summary>
	/// The first instance registers itself; a later duplicate removes only this component, not its
	/// GameObject.
	/// </summary>
	protected virtual void Awake()
	{
		// Retrieve singleton reference in editor
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_GuildMake>();
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}
	
	public override void Init()
	{
		base.Init();
		
		// The creation cost is read once, when Init runs, not each time the popup opens.
		LbGuildMakeCost.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetResGuildInfo().GuildMakeCost);
		
		InitGuildMarks();
	}
	
	public void OpenPopup(EUIState InState, ResultDelegate resultDele=null)
	{
		// In MANAGE mode the name input's collider is disabled so it can't be tapped; the name is
		// shown but never sent with a modify.
		BoxCollider2D	BoxCol2	= Input_GuildName.GetComponent<BoxCollider2D>();
		
		uiState = InState;
		if(uiState == EUIState.CREATE)
		{
			LbGuildTitle.text = Localization.Get(LocKeys.GuildCreate);
			ConfirmCreate.SetActive(true);
			ConfirmModify.SetActive(false);
			BoxCol2.enabled = true;
			
			IsAutoJoin = false;
			MarkPattern = 0;
			MarkBG = 0;
			MarkOutline = 0;
		}
		else
		{
			LbGuildTitle.text = Localization.Get(LocKeys.GuildModify);
			ConfirmCreate.SetActive(false);
			ConfirmModify.SetActive(true);
			BoxCol2.enabled = false;
			
			// Manage mode starts from the guild's stored values so OnClick_GuildModify can tell
			// whether anything changed.
			IsAutoJoin = Singleton<AccountInfo>.instance.guild.isAuto;
		
			Input_GuildName.value = Singleton<AccountInfo>.instance.guild.name;
			Input_GuildNotice.value = Singleton<AccountInfo>.instance.guild.notice;
			
			MarkPattern = Singleton<AccountInfo>.instance.guild.markPattern;
			MarkBG = Singleton<AccountInfo>.instance.guild.markBG;
			MarkOutline = Singleton<AccountInfo>.instance.guild.markOutline;
			MarkColor = Singleton<AccountInfo>.instance.guild.markColor;
		}
		
		GuildMark.SetData(MarkPattern, MarkBG, MarkOutline, MarkColor);
		
		AutoJoinCheck.SetActive(IsAutoJoin);
		
		// The lists are refreshed after the window opens and after the selections are set, so the
		// initialize callbacks match against the new values.
		OpenWindow(resultDele);
		UpdateGuildMarks();
	}
	
	public void OnClick_Confirm()
	{
		// Routes the shared confirm button by the mode chosen in OpenPopup.
		if(uiState == EUIState.CREATE)
			OnClick_GuildCreate();
		else
			OnClick_GuildModify();
	}
	
	////////////////////////////////////////////
	///			Mark Control				///
	////////////////////////////////////////////
	void InitGuildMarks()
	{
		// Binds every pooled item to its kind and click handler, then hooks each wrap's
		// item-initialize callback.
		for( int i = 0; i < Marks.Length; ++i )
		{
			Marks[i].InitUI(GuildMarkItem.EMarkType.MARK, OnClick_Mark);
		}
		MarkWrap.onInitializeItem = OnInitialize_Marks;
		
		for( int i = 0; i < BGs.Length; ++i )
		{
			BGs[i].InitUI(GuildMarkItem.EMarkType.BG, OnClick_BG);
		}
		BGWrap.onInitializeItem = OnInitialize_BGs;
		for( int i = 0; i < Lines.Length; ++i )
		{
			Lines[i].InitUI(GuildMarkItem.EMarkType.LINE, OnClick_Line);
		}
		LineWrap.onInitializeItem = OnInitialize_Lines;
		
		for( int i = 0; i < Colors.Length; ++i )
		{
			Colors[i].InitUI(GuildMarkItem.EMarkType.COLOR, OnClick_Color);
		}
		ColorWrap.onInitializeItem = OnInitialize_Color;
		
		// Walks the mark atlas and counts sprites whose names equal the Mark, Line or BG format
		// filled with the running count. Only an unbroken run from 0 counts: with Mark names for
		// 0, 1 and 3 the count is 2, and a name for 1 listed before 0 is missed.
		int ArrIndex = 0;
		Mark_Max = 0;
		Line_Max = 0;
		BG_Max = 0;
		while( GuildMark.SpMark.atlas.spriteList.Count > ArrIndex )
		{
			string SpriteName = GuildMark.SpMark.atlas.spriteList[ArrIndex++].name;
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(GuildMarkItem.MarkName, Mark_Max);
			if( SpriteName == Utility.Game.sharedSB.ToString() )
			{
				Mark_Max++;
				continue;
			}
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(GuildMarkItem.LineName, Line_Max);
			if( SpriteName == Utility.Game.sharedSB.ToString() )
			{
				Line_Max++;
				continue;
			}
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(GuildMarkItem.BGName, BG_Max);
			if( SpriteName == Utility.Game.sharedSB.ToString() )
			{
				BG_Max++;
				continue;
			}
		}
		Utility.Game.sharedSB.Length = 0;
		
		// A count of 0 gives maxIndex -1, and the colour list is sized from MarkColorTable rather
		// than from the atlas.
		MarkWrap.maxIndex = Mark_Max -1;
		BGWrap.maxIndex = BG_Max -1;
		LineWrap.maxIndex = Line_Max -1;
		ColorWrap.maxIndex = GuildMarkItem.MarkColorTable.Length -1;
		
		// Without a guild (uid <= 0) only outline 0 is unlocked; otherwise the unlocked count is
		// the mark grade for the trophy points.
		if(Singleton<AccountInfo>.instance.guild.uid <= 0)
		{
			MaxLineCount = 1;
		}
		else
		{
			// The medals array needs at least six entries and is passed from index 5 down to 0.
			int[] Medals = Singleton<AccountInfo>.instance.guild.medals;
			MaxLineCount = Singleton<ResourceManager>.instance.GetMyGuildMarkGrade( Utility.Game.GetGuildTrophyPoint(Medals[5],Medals[4],Medals[3],Medals[2],Medals[1],Medals[0]) );
		}
	}
	
	void UpdateGuildMarks()
	{
		// Each wrap is activated and then told to re-run its initialize callback for the visible
		// items.
		MarkWrap.cachedGameObject.SetActive(true);
		MarkWrap.UpdateDatas();
		
		BGWrap.cachedGameObject.SetActive(true);
		BGWrap.UpdateDatas();
		
		LineWrap.cachedGameObject.SetActive(true);
		LineWrap.UpdateDatas();

		ColorWrap.cachedGameObject.SetActive(true);
		ColorWrap.UpdateDatas();
	}
	
	void OnInitialize_Marks(GameObject go, int wrapIndex, int realIndex)
	{
		// Negative real indices are ignored; wrapIndex picks the pooled item and realIndex the
		// data.
		if(realIndex<0)
		{
			return;
		}
		
		
		Marks[wrapIndex].SetData(realIndex);
		// The item that now shows the selected pattern takes the check mark from the previous
		// holder.
		if(realIndex == MarkPattern)
		{
			if(OldSelectMark != null)
				OldSelectMark.ClearCheckMark();
			
			Marks[wrapIndex].SetCheckMark(SelectedMark);
			OldSelectMark = Marks[wrapIndex];
		}
	}

	void OnInitialize_BGs(GameObject go, int wrapIndex, int realIndex)
	{
		if(realIndex<0)
		{
			return;
		}
		
		
		BGs[wrapIndex].SetData(realIndex);
		if(realIndex == MarkBG)
		{
			if(OldSelectBG != null)
				OldSelectBG.ClearCheckMark();
			
			BGs[wrapIndex].SetCheckMark(SelectedBG);
			OldSelectBG = BGs[wrapIndex];
		}
	}
	
	void OnInitialize_Lines(GameObject go, int wrapIndex, int realIndex)
	{
		if(realIndex<0)
		{
			return;
		}
		
		// For example, with MaxLineCount 1, index 0 is selectable and index 1 and above are
		// locked.
		bool IsLock = ( MaxLineCount <= realIndex );
		Lines[wrapIndex].SetData(realIndex, IsLock);
		
		if(realIndex == MarkOutline)
		{
			if(OldSelectLine != null)
				OldSelectLine.ClearCheckMark();
			
			Lines[wrapIndex].SetCheckMark(SelectedLine);
			OldSelectLine = Lines[wrapIndex];
		}
	}
	
	void OnInitialize_Color(GameObject go, int wrapIndex, int realIndex)
	{
		if(realIndex<0)
		{
			return;
		}
		
		
		Colors[wrapIndex].SetData(realIndex);
		if(realIndex == MarkColor)
		{
			if(OldSelectColor != null)
				OldSelectColor.ClearCheckMark();
			
			Colors[wrapIndex].SetCheckMark(SelectedColor);
			OldSelectColor = Colors[wrapIndex];
		}
	}
	
	void OnClick_Mark(int i)
	{
		// Clears the old check mark, puts it on the clicked item when one is set, then redraws the
		// preview with the new pattern.
		if(OldSelectMark != null)
			OldSelectMark.ClearCheckMark();
		
		if(GuildMarkItem.current != null)
		{
			GuildMarkItem.current.SetCheckMark(SelectedMark);
			OldSelectMark = GuildMarkItem.current;
		}
		
		MarkPattern = i;
		GuildMark.SetData(MarkPattern, MarkBG, MarkOutline, MarkColor);
	}
	
	void OnClick_BG(int i)
	{
		if(OldSelectBG != null)
			OldSelectBG.ClearCheckMark();
		
		if(GuildMarkItem.current != null)
		{
			GuildMarkItem.current.SetCheckMark(SelectedBG);
			OldSelectBG = GuildMarkItem.current;
		}
		
		MarkBG = i;
		GuildMark.SetData(MarkPattern, MarkBG, MarkOutline, MarkColor);
	}
	void OnClick_Line(int i)
	{
		if(OldSelectLine != null)
			OldSelectLine.ClearCheckMark();
		
		if(GuildMarkItem.current != null)
		{
			GuildMarkItem.current.SetCheckMark(SelectedLine);
			OldSelectLine = GuildMarkItem.current;
		}
		
		MarkOutline = i;
		GuildMark.SetData(MarkPattern, MarkBG, MarkOutline, MarkColor);
	}
	
	void OnClick_Color(int i)
	{
		if(OldSelectColor != null)
			OldSelectColor.ClearCheckMark();
		
		if(GuildMarkItem.current != null)
		{
			GuildMarkItem.current.SetCheckMark(SelectedColor);
			OldSelectColor = GuildMarkItem.current;
		}
		
		MarkColor = i;
		GuildMark.SetData(MarkPattern, MarkBG, MarkOutline, MarkColor);
	}
	
	void OnClick_GuildCreate()
	{
		// Checks are done in order, and each failure shows a message box and stops before anything
		// is sent.
		ResGuildInfo ResGuild = Singleton<ResourceManager>.instance.GetResGuildInfo();
		if(ResGuild.GuildMakeCost > Singleton<AccountInfo>.instance.account.Gold)
		{
			// The message is formatted with the required cost and shown in a confirm box.
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_GuildLowGold), ResGuild.GuildMakeCost);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString());
			Utility.Game.sharedSB.Length = 0;
			return;
		}
		
		// 문자열 체크
		if( string.IsNullOrEmpty(Input_GuildName.value) || 
			System.Text.Encoding.UTF8.GetBytes(Input_GuildName.value).Length < 4 ||
			Input_GuildName.value == Input_GuildName.defaultText || 
			Utility.FilterManager.Check_Filter(Input_GuildName.value, Input_GuildName.label.bitmapFont, false) == false)
		{
			// Shown when the name is empty, shorter than 4 UTF-8 bytes (for example, "abc" is 3
			// bytes and two Hangul syllables are 6), still equal to the default text, or rejected
			// by the filter.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildFailInfo));
			return;
		}
		
		// The notice is filtered before its length is checked, so the length test applies to the
		// filtered text that is then sent.
		Input_GuildNotice.value = Utility.FilterManager.Replace_Filter(Input_GuildNotice.value);
		if( string.IsNullOrEmpty(Input_GuildNotice.value) || System.Text.Encoding.UTF8.GetBytes(Input_GuildNotice.value).Length < 4 )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildFailInfo2));
			return;
		}
		
		// The reply is delivered to NetMakeGuild.
		NetWork_GuildMake writer = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_MAKE, NetMakeGuild) as NetWork_GuildMake;
		writer.Send(Input_GuildName.value, MarkPattern, MarkBG, MarkOutline, MarkColor, Input_GuildNotice.value, IsAutoJoin);
	}
	
	void NetMakeGuild(ErrorCode Code)
	{
		if(Code == ErrorCode.SUCCESS)
		{
			// Any other code leaves the popup open.
			CloseWindow(true);
		}
	}
	
	void OnClick_GuildModify()
	{
		// When nothing differs from the stored guild, the success handler is called directly and
		// no packet is sent.
		if( Input_GuildNotice.value 			== Singleton<AccountInfo>.instance.guild.notice 		&& 
			Singleton<AccountInfo>.instance.guild.isAuto == IsAutoJoin 	&& 
			Singleton<AccountInfo>.instance.guild.markPattern == MarkPattern 	&&
			Singleton<AccountInfo>.instance.guild.markBG == MarkBG 			&&
			Singleton<AccountInfo>.instance.guild.markOutline == MarkOutline 	&&
			Singleton<AccountInfo>.instance.guild.markColor == MarkColor)
		{
			NetModifyGuild(ErrorCode.SUCCESS);
			return;
		}
		
		// The same notice rules as on creation apply, but only when something has changed.
		Input_GuildNotice.value = Utility.FilterManager.Replace_Filter(Input_GuildNotice.value);
		if( string.IsNullOrEmpty(Input_GuildNotice.value) || System.Text.Encoding.UTF8.GetBytes(Input_GuildNotice.value).Length < 4 )
		{
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.Msg_GuildFailInfo2));
			return;
		}
		
		NetWork_GuildOptionChange writer = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_OPTION_CHANGE, NetModifyGuild) as NetWork_GuildOptionChange;
		// The auto-join flag is sent as 1 or 0 rather than as a bool.
		writer.Send(MarkPattern, MarkBG, MarkOutline, MarkColor, Input_GuildNotice.value, IsAutoJoin ? 1 : 0);
	}
	
	void NetModifyGuild(ErrorCode Code)
	{
		if(Code == ErrorCode.SUCCESS)
		{
			// Copies the accepted values into AccountInfo so the next manage opening and the
			// no-change check see them.
			Singleton<AccountInfo>.instance.guild.markPattern 	= MarkPattern;
			Singleton<AccountInfo>.instance.guild.markBG 		= MarkBG;
			Singleton<AccountInfo>.instance.guild.markOutline 	= MarkOutline;
			Singleton<AccountInfo>.instance.guild.markColor 	= MarkColor;
			Singleton<AccountInfo>.instance.guild.isAuto 		= IsAutoJoin;
			Singleton<AccountInfo>.instance.guild.notice 		= Input_GuildNotice.value;
			CloseWindow(true);
		}
	}
	
	public void OnToggle_AutoJoin()
	{
		// Flips the flag and keeps the check mark in step with it.
		IsAutoJoin = !IsAutoJoin;
		AutoJoinCheck.SetActive(IsAutoJoin);
	}
}
