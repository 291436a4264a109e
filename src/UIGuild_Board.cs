/*
 * Runs the guild message board: a notice that members of grade MEMBER cannot edit, a post input
 * with a rate limit, and a paged list of posts drawn by seven recycled slots. Posts are loaded ten
 * per page into postDatas, and scrolling to the last loaded row fetches the next page, up to 300
 * posts. Each slot calls back into UpdateModify and UpdateDelete, which edit the list locally or
 * cut it back to a page and reload from there. Writing a post reloads the board from page 1 and
 * raises the new-letter indicator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Linq;

public class UIGuild_Board : MonoBehaviour
{
	const int WrapItemMax = 7;

	public UIScrollView PostScroll;
	public UIWrapContent WrapContent;
	
	public BoxCollider2D Collid_Notice;
	public UIInput InputNotice;
	public UIInput InputPost;

    [SerializeField]
    SimpleCheckToggle TogglePush;

	[SerializeField]
	GameObject HasLetterNotice;
	
	GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = this.gameObject; return mGo; } }
	
	List<UIGuildBoardPost> ListPosts = new List<UIGuildBoardPost>(WrapItemMax);

	bool IsNotifiedLoadNextPage = false;

	List<SGuildPost> postDatas = new List<SGuildPost>();

	int PageCount;
	/// <summary>
	/// Time of the last drain of iPostBlockCount, in real seconds since startup.
	/// </summary>
	float fPostBlockTime;
	/// <summary>
	/// Count of recent posts; writing is refused once it is above 3, and Update lowers it by one
	/// per 20 seconds.
	/// </summary>
	int iPostBlockCount;

	void Awake()
	{
		WrapContent.onInitializeItem = this.OnInitializePostList;
		iPostBlockCount = 0;

		BoxCollider2D kComp = InputNotice.GetComponent<BoxCollider2D>();
		// The grade is read once in Awake. A MEMBER gets the notice input's collider disabled and
		// its button hidden.
		if (Singleton<AccountInfo>.instance.guild.GetMyGrade() == GuildInfo.eMemberGrade.MEMBER)		
		{
			kComp.enabled = false;
			GameObject goButton = InputNotice.GetComponentInChildren<UIButton>().gameObject;
			goButton.SetActive(false);
		}
	}

	public void OpenUI()
	{
		InputNotice.value = string.Empty;

		InitUIPostData();
		
		cachedGameObject.SetActive(true);
		UpdateBoard();
	}

	public void CloseUI()
	{	
		postDatas.Clear();

		cachedGameObject.SetActive(false);
	}
	
	public void ClearObject()
	{
	}
		
	void Update()
	{
		if (iPostBlockCount > 0)
		{
			// Real time keeps the drain independent of Time.timeScale.
			if (Time.realtimeSinceStartup > (fPostBlockTime + 20.0f))
			{
				fPostBlockTime = Time.realtimeSinceStartup;
				iPostBlockCount--;
			}
		}
	}
	
	public void UpdateHasLetterNotice()
	{
		if (HasLetterNotice != null)
		{
			HasLetterNotice.SetActive(Singleton<AccountInfo>.instance.guild.hasLetterNotice);
		}
	}

	void UpdateModify(int realIndex, string modifiedDesc)
	{
		// Indices past the loaded posts are ignored.
		if (postDatas.Count <= realIndex)
			return;

		// The entry is read, changed and stored back into the list.
		SGuildPost kData = postDatas[realIndex];
		kData.text = modifiedDesc;
		postDatas[realIndex] = kData;
	}

	void UpdateDelete(int pageNum)
	{
		// Pages hold ten posts. Deleting on page 3 drops index 20 onward, so 35 posts become 20,
		// and then page 3 is reloaded into the list.
		int iRemoveStartIndex = (pageNum - 1) * 10;
		if (iRemoveStartIndex < 0 || postDatas.Count <= iRemoveStartIndex)
			return;

		IsNotifiedLoadNextPage = (postDatas.Count >= (10*PageCount) && postDatas.Count % 10 == 0);
		IsNotifiedLoadNextPage = false;

		postDatas.RemoveRange(iRemoveStartIndex, postDatas.Count - iRemoveStartIndex);

		PageCount = pageNum;
		
		UpdateHasLetterNotice();
		NetWork_GuildForumLoad kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMLOAD, NetUpdatePost) as NetWork_GuildForumLoad;
		kNetWork.Send(PageCount, postDatas);
	}
	
	void NetUpdatePost(ErrorCode Code)
	{
		if (IsNotifiedLoadNextPage)
		{
			IsNotifiedLoadNextPage = false;
			PageCount++;			
			NetWork_GuildForumLoad kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMLOAD, NetUpdatePost) as NetWork_GuildForumLoad;
			kNetWork.packet.Clear();
			kNetWork.Send(PageCount, postDatas);
		}
		else
		{
			// minIndex follows the reloaded post count, as in ResetPostData.
			WrapContent.minIndex = -1 * (postDatas.Count - 1);
			WrapContent.UpdateDatas();
		}
	}

	public void OnClick_ModifyNotice()
	{
		// The notice is rejected when it is empty, equal to defaultText (which holds the current
		// notice after a load), or under 4 UTF-8 bytes. "abc" is 3 bytes and rejected, while two
		// characters of three bytes each pass.
		if (string.IsNullOrEmpty(InputNotice.value) || InputNotice.value == InputNotice.defaultText
			|| Encoding.UTF8.GetBytes(InputNotice.value).Length < 4)
		{
			return;
		}

		// The filtered text is sent, not the raw input.
		string newNotice = Utility.FilterManager.Replace_Filter(InputNotice.value);

		NetWork_GuildForumWrite kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMWRITE, NetModifyNotice) as NetWork_GuildForumWrite;
		kNetWork.Send(newNotice, 1, 0, 0);
	}
	
	void NetModifyNotice(ErrorCode Code)
	{
		if (Code == ErrorCode.Success)
		{
			// Makes the new notice the baseline, so submitting the same text again is rejected.
			InputNotice.defaultText = InputNotice.value;
		}
	}
	
	public void OnClick_WritePost()
	{
		if (string.IsNullOrEmpty(InputPost.value) || Encoding.UTF8.GetBytes(InputPost.value).Length < 4
			|| InputPost.value == InputPost.defaultText)
		{
			return;
		}
		
		// Starting from 0, four posts pass; a fifth before any drain gets a warning tooltip
		// instead.
		if (iPostBlockCount > 3)
		{
			Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip((Localization.Get(LocKeys.Warning)), (Localization.Get(LocKeys.Msg_ErrorGuildBoard)), 0, 4.0f);
			return;
		}
		
		string Postmsg = Utility.FilterManager.Replace_Filter(InputPost.value);
		
		// Counted before the reply arrives, so sends that fail also count toward the limit.
		iPostBlockCount++;
		NetWork_GuildForumWrite kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMWRITE, NetWriteBoard) as NetWork_GuildForumWrite;
        if (TogglePush != null)
        {
            // The last argument is 1 when the push toggle is on, otherwise 0.
            kNetWork.Send(Postmsg, 0, 0, TogglePush.isToggle ? 1 : 0);
        }
        else
        {
            kNetWork.Send(Postmsg, 0, 0, 0);
        }
	}
	
	void UpdateBoard()
	{
		InputPost.value = InputPost.defaultText;

		PageCount = 1;
		postDatas.Clear();
		GetPostData(NetLoadBoard);
	}
	
	void NetWriteBoard(ErrorCode Code)
	{
		// The reload runs whatever the reply code, and the new-letter flag is set locally.
		UpdateBoard();

		Singleton<AccountInfo>.instance.guild.hasLetterNotice = true;
		UpdateHasLetterNotice();
	}
	
	void GetPostData(NetworkDelegate callback)
	{
		NetWork_GuildForumLoad kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMLOAD, callback) as NetWork_GuildForumLoad;
		kNetWork.Send(PageCount, postDatas);
	}

	void NetLoadBoard(ErrorCode Code)
	{
		if (Code == ErrorCode.Success)
		{
			// The packet is fetched without a callback only to read its BoardNotice.
			NetWork_GuildForumLoad kNetWork = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILD_FORUMLOAD) as NetWork_GuildForumLoad;
			
			// The current notice becomes the notice input's defaultText, which
			// OnClick_ModifyNotice compares against; the packet's copy is then emptied.
			InputNotice.defaultText = kNetWork.BoardNotice;
			kNetWork.BoardNotice = string.Empty;
			
			ResetPostData(true);
			PostScroll.ResetPosition();
			PostScroll.DisableSpring();
		}
	}
	
	void NetLoadBoard_NextPage(ErrorCode Code)
	{
		if (Code == ErrorCode.Success)
		{
			WrapContent.minIndex = -1 * (postDatas.Count - 1);
			WrapContent.UpdateDatas();
		}
	}

	void InitUIPostData()
	{
		if (ListPosts.Count == 0)
		{
			Utility.Game.sharedSB.Length = 0;
			Transform tr = WrapContent.transform;
			UnityEngine.Object objPrefab = UIGuildBoardPost.GetPrefab_UIGuildBoardPost();
			for (int i = 0; i < WrapItemMax; ++i)
			{
				GameObject goClone = Instantiate(objPrefab) as GameObject;
				Utility.Game.sharedSB.AppendFormat("post_{0:D3}", i);
				goClone.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				Transform cloneTr = goClone.transform;
				cloneTr.parent = tr;
				cloneTr.localPosition = Vector3.zero;
				cloneTr.localRotation = Quaternion.identity;
				cloneTr.localScale = Vector3.one;
				UIGuildBoardPost uiSlot = goClone.GetComponent<UIGuildBoardPost>();
				// Every slot reports edits and deletions back to this board.
				uiSlot.updateModifyCallback = this.UpdateModify;
				uiSlot.updateDeleteCallback = this.UpdateDelete;
				ListPosts.Add(uiSlot);
			}
		}
	}
		
	void ResetPostData(bool bUpdateData)
	{
		WrapContent.minIndex = -1 * (postDatas.Count - 1);
		for (int i = 0; i < ListPosts.Count; ++i)
		{
			ListPosts[i].cachedGameObject.SetActive(i < postDatas.Count);
		}

		if (!WrapContent.cachedGameObject.activeSelf)
		{
			WrapContent.cachedGameObject.SetActive(true);
		}

		if (bUpdateData)
		{
			WrapContent.ResetChildPositions();
		}
	}

	void OnInitializePostList(GameObject go, int wrapIndex, int realIndex)
	{	
		// realIndex is zero or negative from the wrap content; its absolute value is the index in
		// postDatas.
		realIndex = Mathf.Abs(realIndex);
		if (postDatas.Count > realIndex)
		{
			if (!ListPosts[wrapIndex].cachedGameObject.activeSelf)
			{
				ListPosts[wrapIndex].cachedGameObject.SetActive(true);
			}

			ListPosts[wrapIndex].SetData(realIndex, postDatas[realIndex]);
		}
		else
		{
			if (ListPosts[wrapIndex].cachedGameObject.activeSelf)
			{
				ListPosts[wrapIndex].cachedGameObject.SetActive(false);
			}
		}
		
		// The next page loads only while the list holds fewer than 300 posts, every page so far is
		// full, and the last row is shown. PageCount 2 with 20 posts at realIndex 19 requests page
		// 3, while 25 posts stop paging.
		if (postDatas.Count < 300 && postDatas.Count >= (10*PageCount) && postDatas.Count % 10 == 0 && postDatas.Count-1 <= realIndex)
		{
			PageCount++;
			GetPostData(NetLoadBoard_NextPage);
			PostScroll.DisableSpring();
			if (UICamera.current != null)
				UICamera.current.ProcessTouch(false, true);
		}
	}
}
