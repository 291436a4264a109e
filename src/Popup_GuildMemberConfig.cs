/*
 * Shows a popup for changing one guild member's grade to member, elder or master. OpenPopup stores
 * the member and the current elder count and starts from the member's present grade. The three
 * click handlers change only the pending grade and its check marks. OnConfirm closes without
 * sending when the grade is unchanged, blocks some changes with a message, and otherwise sends a
 * grade-change packet whose success reply closes the window.
 */
using UnityEngine;

public class Popup_GuildMemberConfig : SingletonUiInterface
{
	/// <summary>
	/// Set by OpenPopup; OnConfirm reads it, so OpenPopup must run first.
	/// </summary>
	SGuildMember MemberInfo = null;
	
	public UILabel LbDesc;
	GuildInfo.eMemberGrade ChangedMemberGrade;

	public GameObject MemberCheck;
	public GameObject ElderCheck;
	public GameObject MasterCheck;
	
	/// <summary>
	/// Elder count supplied by the caller and used for the cap of three elders.
	/// </summary>
	int ElderCount = 0;
	
	// Singleton
	protected static Popup_GuildMemberConfig s_Instance = null;
	/// <summary>
	/// Reuses a scene instance, or instantiates the prefab from the UIGuild bundle and calls Init
	/// on it.
	/// </summary>
	public static Popup_GuildMemberConfig instance
	{
		get 
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_GuildMemberConfig)) as Popup_GuildMemberConfig;
			}
			
			if(s_Instance == null)
			{
				GameObject	NewObject = GameObject.Instantiate( ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuild, typeof(Popup_GuildMemberConfig).Name, ResourceManager.StringKeys.ext) ) as GameObject;
				s_Instance = NewObject.GetComponent(typeof(Popup_GuildMemberConfig)) as Popup_GuildMemberConfig;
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
		// Retrieve singleton reference in editor
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_GuildMemberConfig>();
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}
	
	public override void Init()
	{
		base.Init();
	}
	
	public void OpenPopup(SGuildMember InMember, int InElderCount, ResultDelegate resultDele=null)
	{
		MemberInfo = InMember;
		// The pending grade starts at the current one, so confirming straight away closes without
		// a request.
		ElderCount = InElderCount;
		
		// 등급 설정
		ChangedMemberGrade = MemberInfo.GuildGrade;

		// UI 표시
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_GuildMemberGrade), MemberInfo.nickName );
		LbDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
		
		UpdateGradeCheckMark();
		
		OpenWindow(resultDele);
	}
	
	
	void UpdateGradeCheckMark()
	{
		// Exactly one of the three check marks is active, the one matching the pending grade.
		MemberCheck.SetActive( ChangedMemberGrade == GuildInfo.eMemberGrade.MEMBER );
		ElderCheck.SetActive(ChangedMemberGrade == GuildInfo.eMemberGrade.ELDER );
		MasterCheck.SetActive( ChangedMemberGrade == GuildInfo.eMemberGrade.MASTER );
	}
	
	public void OnClick_Member()
	{
		ChangedMemberGrade = GuildInfo.eMemberGrade.MEMBER;
		UpdateGradeCheckMark();
	}
	
	public void OnClick_GuildElder()
	{
		ChangedMemberGrade = GuildInfo.eMemberGrade.ELDER;
		UpdateGradeCheckMark();
	}
	
	public void OnClick_GuildMaster()
	{
		ChangedMemberGrade = GuildInfo.eMemberGrade.MASTER;
		UpdateGradeCheckMark();
	}
	
	public void OnConfirm()
	{
		if(ChangedMemberGrade == MemberInfo.GuildGrade)
		{
			// Closes without passing true, unlike the success path after a server reply.
			CloseWindow();
			return;
		}
		
		// 장로/마스터로 변경 시 7일 이상 미접이라면 불가능
		if(ChangedMemberGrade != GuildInfo.eMemberGrade.MEMBER && MemberInfo.CheckConnection(7))
		{
			// This applies only to promotion to elder or master, when CheckConnection(7) returns
			// true.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_seven_days_or_more_unconnected_state) );
			return;
		}
		
		// 장로 최대치 3명
		if(ChangedMemberGrade == GuildInfo.eMemberGrade.ELDER && ElderCount >= 3)
		{
			// With ElderCount at 3 or more, a new elder is refused; a member who is already an
			// elder never gets here, because the unchanged-grade check returns first.
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_full_guild_elder) );
			return;
		}
		
		NetWork_GuildMemberGradeChange writer = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_MEMBERGRADE_CHANGE, NetMemberGradeChange) as NetWork_GuildMemberGradeChange;
		// The grade is sent as the enum's integer value, along with the member's uid and DbIndex.
		writer.Send(MemberInfo.uid, MemberInfo.DbIndex, (int)ChangedMemberGrade );
	}
	
	void NetMemberGradeChange(ErrorCode Code)
	{
		// A failed reply leaves the popup open.
		if(Code == ErrorCode.SUCCESS)
		{
			CloseWindow(true);
		}
	}
}
