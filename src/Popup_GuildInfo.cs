/*
 * Popup showing another guild's name, raid score, rank, emblem and a scrolling member list.
 * OpenPopup fills the header labels and emblem, opens the window, and then sets the wrap content
 * to the member count. OnInitializeMemberList fills each row on demand. The popup is a singleton
 * that is found or instantiated lazily, and disabling it drops the member list.
 */
using UnityEngine;

using System.Collections.Generic;

public class Popup_GuildInfo : SingletonUiInterface
{
    protected static Popup_GuildInfo s_Instance;

    List<UIGuildMember_Raid.SGuildMemberRaid> MemberList;

    [SerializeField]
    UILabel LbGuildName;

    [SerializeField]
    UILabel LbGuildScore;

    [SerializeField]
    UILabel LbGuildRank;

    [SerializeField]
    UIGuildMark GuildIcon;

    [SerializeField]
    UIGuildMember_Raid[] uiMembers;

    [SerializeField]
    UIScrollView MemberScrollView;

    [SerializeField]
    UIWrapContent WrapContents;

    public void OpenPopup(string guildname, int mark_pattern, int mark_bg, int mark_outline, int mark_color, long raid_point, int rank, List<UIGuildMember_Raid.SGuildMemberRaid> member_list)
    {
        // The caller's list is kept by reference, not copied; OnDisable clears it, which empties
        // the caller's list as well.
        MemberList = member_list;
        LbGuildName.text = guildname;
        LbGuildScore.text = raid_point.ToString("n0");
        // The rank is inserted into the localized rank format.
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.GuildRaidMyRank), rank);
        LbGuildRank.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        GuildIcon.SetData(mark_pattern, mark_bg, mark_outline, mark_color);

        OpenWindow();
        // Runs after MemberList is set, because it reads the member count.
        ResetMemberData();
    }

    public override void OnDisable()
    {
        if (MemberList != null)
        {
            MemberList.Clear();
            MemberList = null;
        }

        base.OnDisable();
    }

    #region WRAP_MEMBER
    void ResetMemberData()
    {
        // Rows are indexed downward, so 5 members give minIndex -4, and realIndex values 0 to -4
        // are made positive in OnInitializeMemberList.
        WrapContents.minIndex = -1 * (MemberList.Count - 1);

        // The handler is attached on the first open, and later opens keep it.
        if (WrapContents.onInitializeItem == null)
        {
            WrapContents.onInitializeItem = OnInitializeMemberList;
        }
        WrapContents.ResetChildPositions();

        MemberScrollView.ResetPosition();
        MemberScrollView.DisableSpring();
        if (!WrapContents.cachedGameObject.activeSelf)
            WrapContents.cachedGameObject.SetActive(true);
    }

    void OnInitializeMemberList(GameObject go, int wrapIndex, int realIndex)
    {
        realIndex = Mathf.Abs(realIndex);

        // uiMembers is indexed by wrapIndex, so it must hold one entry per wrap child. Slots past
        // the end of the list are hidden.
        if (MemberList.Count > realIndex)
        {
            if (!uiMembers[wrapIndex].cachedGameObject.activeSelf)
                uiMembers[wrapIndex].cachedGameObject.SetActive(true);
            uiMembers[wrapIndex].SetData(MemberList[realIndex].iRank, MemberList[realIndex]);
        }
        else
        {
            if (uiMembers[wrapIndex].cachedGameObject.activeSelf)
                uiMembers[wrapIndex].cachedGameObject.SetActive(false);
        }
    }
    #endregion

    #region INSTANCE
    public static Popup_GuildInfo instance
    {
        get
        {
            // Looks for a popup already in the scene first; otherwise it instantiates the prefab
            // named after this type from the guild bundle and runs Init on it.
            if (s_Instance == null)
                s_Instance = FindObjectOfType(typeof(Popup_GuildInfo)) as Popup_GuildInfo;
            if (s_Instance == null)
            {
                GameObject go = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuild, typeof(Popup_GuildInfo).Name, ResourceManager.StringKeys.ext)) as GameObject;

                s_Instance = go.GetComponent(typeof(Popup_GuildInfo)) as Popup_GuildInfo;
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
        // The first instance registers itself, and a later, different instance removes its own
        // Popup_GuildInfo component, so the static keeps pointing at the first.
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_GuildInfo>();
        }
        else if (s_Instance != this)
        {
            GameObject.Destroy(this);
        }
    }
    #endregion
}
