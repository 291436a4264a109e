/*
 * Shows a read-only friend list in a popup that reuses six pooled rows through a wrap-content
 * scroller. OpenPopup stores the title and list, opens the window, then builds the rows on first
 * use and resets the scroller. From then on the wrap content calls OnInitializeMemberList to fill
 * whichever row comes into view. The static instance is found in the scene or loaded from the
 * friend asset bundle on first access, and it is cleared on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_SimpleFriends : SingletonUiInterface
{
	private const int WrapItemMax = 6;
	protected static Popup_SimpleFriends s_Instance;

	private List<FriendInfo_Simple> memberLists;
	private List<UIFriendMember_Simple> ListMembers = new List<UIFriendMember_Simple>( Popup_SimpleFriends.WrapItemMax );

	public UIScrollView MemberScroll;
	public UIWrapContent WrapContent;
	public UILabel LbTitle;

	public static bool IsInstantiate() { return s_Instance != null; }

	public static Popup_SimpleFriends instance
    {
        get
        {
            // Init runs only on the prefab-loaded path; an instance found in the scene is returned
            // as it is.
            if ( s_Instance == null )
                s_Instance = (Popup_SimpleFriends) FindObjectOfType( typeof( Popup_SimpleFriends ) );
            
            if ( s_Instance == null )
            {
                GameObject tempObject_;
                tempObject_ = (GameObject) Instantiate( ResourceManager.LoadData<GameObject>( AssetBundleNames.UIFriend, typeof( Popup_SimpleFriends ).Name, ResourceManager.StringKeys.ext ) );
                s_Instance = (Popup_SimpleFriends) tempObject_.GetComponent( typeof( Popup_SimpleFriends ) );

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
        // The first instance to wake registers itself; a later duplicate destroys its own
        // component.
        if ( s_Instance == null )
            s_Instance = this.cachedGameObject.GetComponent<Popup_SimpleFriends>();

        else if ( s_Instance != this )
            Destroy( this );
    }

	public override void Init()
	{
		base.Init();
	}

	public void OpenPopup( string Title, List<FriendInfo_Simple> InMemberLists, ResultDelegate resultDele = null )
	{
		LbTitle.text = Title;
		memberLists = InMemberLists;

		OpenWindow( resultDele );

		InitUIMemberData();
	}

	private void InitUIMemberData()
	{
		// Rows are created only on the first open and kept for later opens, since ListMembers is
		// never cleared.
		if ( ListMembers.Count == 0 )
		{
			Utility.Game.sharedSB.Length = 0;

			Transform wrapTransform_ = WrapContent.transform;
			UnityEngine.Object memberPrefab_ = UIFriendMember_Simple.GetPrefab_UIFriendMember_Simple();

			for ( int i = 0; i < Popup_SimpleFriends.WrapItemMax; ++i )
			{
				GameObject memberObj_ = Instantiate( memberPrefab_ ) as GameObject;
				
				// Zero-padded names (member_000 to member_005) make SortAlphabetically order the
				// rows in creation order. The shared builder is emptied after each use because
				// other code appends to it too.
				Utility.Game.sharedSB.AppendFormat( "member_{0:D3}", i );
				memberObj_.name = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				
				Transform objTransform_ = memberObj_.transform;
				objTransform_.parent = wrapTransform_;
				objTransform_.localPosition = Vector3.zero;
				objTransform_.localRotation = Quaternion.identity;
				objTransform_.localScale = Vector3.one;
				
				UIFriendMember_Simple tempMember_ = memberObj_.GetComponent<UIFriendMember_Simple>();
				ListMembers.Add( tempMember_ );
			}
		}

		// The handler is assigned before the reset, so later row refills read the list just stored
		// in memberLists.
		WrapContent.onInitializeItem = OnInitializeMemberList;
		ResetMemberData();

		MemberScroll.ResetPosition();
		WrapContent.SortAlphabetically();
	}
	
	private void ResetMemberData()
	{
		// Real indices count downward, so minIndex is the negative of the last list index: 10
		// members give minIndex -9 and indices 0 to -9. Rows beyond the list length are hidden, so
		// with 3 members only the first three of the six rows show.
		WrapContent.minIndex = -1 * ( memberLists.Count - 1 );

		for ( int i = 0; i < ListMembers.Count; ++i )
			ListMembers[i].cachedGameObject.SetActive( i < memberLists.Count );
			
		if ( WrapContent.cachedGameObject.activeSelf == false )
			WrapContent.cachedGameObject.SetActive( true );
	}
	
	private void OnInitializeMemberList( GameObject go, int wrapIndex, int realIndex )
	{
		// Real indices are zero or negative here, so the absolute value is the list position; a
		// row past the end of the list is hidden instead of filled.
		realIndex = Mathf.Abs( realIndex );

		if ( memberLists.Count > realIndex )
		{
			if ( ListMembers[wrapIndex].cachedGameObject.activeSelf == false )
				ListMembers[wrapIndex].cachedGameObject.SetActive( true );
				
			ListMembers[wrapIndex].SetData( memberLists[realIndex] );
		}
		else
		{
			if ( ListMembers[wrapIndex].cachedGameObject.activeSelf == true )
				ListMembers[wrapIndex].cachedGameObject.SetActive( false );
		}
	}
}
