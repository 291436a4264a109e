/*
 * Shows one guild board post and lets the viewer edit or delete it. Only the author may edit; the
 * author or any grade other than MEMBER may delete. SetData stores the caller's row index and the
 * post's write_index, which the later requests use. Edits go out through ModifyInput_Callback and
 * deletes go through a confirmation popup. A successful server reply is passed back through
 * updateModifyCallback or updateDeleteCallback. InputDesc.defaultText holds the last saved text,
 * so unchanged input is not sent again.
 */
using UnityEngine;

public class UIGuildBoardPost : MonoBehaviour
{
	public delegate void ModifyDelegate(int realIndex, string modifiedDesc);

	[HideInInspector]
	public ModifyDelegate updateModifyCallback;

	[HideInInspector]
	public IntDelegate updateDeleteCallback;

	[HideInInspector]
	public GameObject cachedGameObject;

	/// <summary>
	/// Server-side identifier of the post, sent with both the modify request and the delete
	/// request.
	/// </summary>
	private int write_index;

	/// <summary>
	/// Row index given by the caller in SetData and reported back in both callbacks.
	/// </summary>
	private int realIndex;

	public UILabel LbName;

	public UILabel LbTime;

	public UIHeroInfo SpHeroInfo;

	public UIInput InputDesc;

	public GameObject BtModify;

	public GameObject BtDelete;

	public static readonly string prefab_Post = "UIGuildBoardPost";

	public static Object GetPrefab_UIGuildBoardPost()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_Post, ResourceManager.StringKeys.ext, false);
	}

	private void Awake()
	{
		cachedGameObject = base.gameObject;
	}

	public void SetData(int dataIndex, SGuildPost post)
	{
		realIndex = dataIndex;
		write_index = post.write_index;
		// sharedSB is a shared builder. It is emptied before and after use so that the next user
		// starts with an empty buffer.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat("Lv.{0} {1}", post.level, post.nickname);
		LbName.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		InputDesc.value = post.text;
		// defaultText holds the saved text, and ModifyInput_Callback compares against it to skip
		// edits that change nothing.
		InputDesc.defaultText = InputDesc.value;
		LbTime.text = post.write_time;
		// An author who is not in the local member table gets a portrait built only from
		// hero_index, with level, death knight level and grade all set to 0.
		if (!Singleton<AccountInfo>.instance.guild.members.ContainsKey(post.user_seq))
		{
			SpHeroInfo.SetData(post.hero_index, 0, 0, 0, false, false, true);
		}
		else
		{
			SGuildMember sGuildMember = Singleton<AccountInfo>.instance.guild.members[post.user_seq];
			SpHeroInfo.SetData(sGuildMember.heroIndex, sGuildMember.heroLevel, sGuildMember.heroDeathKnightLevel, sGuildMember.heroGrade, false, false, true);
		}
		bool active = post.user_seq == Singleton<NetWorkObject>.instance.m_UserSeq;
		BtModify.SetActive(active);
		BtDelete.SetActive(active || Singleton<AccountInfo>.instance.guild.GetMyGrade() != GuildInfo.eMemberGrade.MEMBER);
	}

	public void OnClick_Modify()
	{
		UICamera.Notify(InputDesc.gameObject, UICamera.OnSelect, true);
	}

	public void ModifyInput_Callback()
	{
		// Only sends non-empty text of at least 4 UTF-8 bytes that differs from the saved text.
		// For example, "abc" (3 bytes) or a single three-byte character is rejected, while "abcd"
		// passes.
		if (!string.IsNullOrEmpty(InputDesc.value) && System.Text.Encoding.UTF8.GetBytes(InputDesc.value).Length >= 4 && InputDesc.value != InputDesc.defaultText)
		{
			NetWork_GuildForumWrite netWork_GuildForumWrite = (NetWork_GuildForumWrite)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMWRITE, NetModifyPost, 0f);
			netWork_GuildForumWrite.Send(InputDesc.value, 0, write_index, 0);
		}
	}

	private void NetModifyPost(ErrorCode Code)
	{
		if (Code == ErrorCode.ERR_NO)
		{
			// The edited text becomes the saved text only on success. The input is deselected
			// whatever the result.
			InputDesc.defaultText = InputDesc.value;
			if (updateModifyCallback != null)
			{
				updateModifyCallback(realIndex, InputDesc.defaultText);
			}
		}
		UICamera.Notify(InputDesc.gameObject, UICamera.OnSelect, false);
	}

	public void OnClick_Delete()
	{
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_DeletePost, string.Empty, Localization.Get(LocKeys.Msg_DeletePost), null, null, false);
	}

	private void Callback_DeletePost(bool bResult)
	{
		if (bResult)
		{
			NetWork_GuildForumDelete netWork_GuildForumDelete = (NetWork_GuildForumDelete)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMDELETE, NetDeletePost, 0f);
			netWork_GuildForumDelete.Send(write_index);
		}
	}

	private void NetDeletePost(ErrorCode Code)
	{
		if (Code == ErrorCode.ERR_NO && updateDeleteCallback != null)
		{
			// Reports realIndex / 10 + 1 rather than the row index itself. Indices 0 to 9 give 1,
			// and 23 gives 3.
			updateDeleteCallback(realIndex / 10 + 1);
		}
	}
}
