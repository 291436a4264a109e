/*
 * Hosts the friend window and its two tabs, the friend list and friend management. Tab clicks
 * reach OnSelectTab through SimpleTabs. UpdateWindow then closes the open panel that was not
 * chosen and opens the chosen one. OpenUI always starts on the friend list tab, and CloseUI clears
 * both panels' data before hiding.
 */
using UnityEngine;

public class UIFriendMng : MonoBehaviour, IManagerUI {
    public enum eFriendTab
    {
        GAME_FRIENDS = 0,
        FRIEND_MANAGE,
    }

    private GameObject cachedGameObject;

    //친구리스트
    public UIFriend_Game FriendGame;
    //친구 관리하기
    public UIFriend_Manage FriendManage;

    public SimpleTabs Tabs;

    void Awake()
    {
        cachedGameObject = gameObject;

        // The selection callback is attached here in Awake, so the forced tab click in OpenUI
        // reaches UpdateWindow.
        Tabs.Init(false);
        Tabs.SelectedCallback = OnSelectTab;
    }

    #region Window
    public void OpenUI()
    {
        cachedGameObject.SetActive(true);
        Tabs.ForceClickTab((int)eFriendTab.GAME_FRIENDS);
    }

    public void CloseUI(bool bDontDestroy)
    {
        FriendGame.ClearData();
        FriendManage.ClearData();
        cachedGameObject.SetActive(false);
    }
    #endregion

    public void OnSelectTab(int index)
    {
        UpdateWindow((eFriendTab)index);
    }

    private void UpdateWindow(eFriendTab CurrentTab)
    {
        if ((eFriendTab.GAME_FRIENDS) != CurrentTab && FriendGame.cachedGameObject.activeSelf)
            FriendGame.CloseUI();
        if ((eFriendTab.FRIEND_MANAGE) != CurrentTab && FriendManage.cachedGameObject.activeSelf)
            FriendManage.CloseUI();


        switch (CurrentTab)
        {
            case eFriendTab.GAME_FRIENDS: FriendGame.OpenUI(); break;
            case eFriendTab.FRIEND_MANAGE: FriendManage.OpenUI(); break;
            default: break;
        }
    }
}
