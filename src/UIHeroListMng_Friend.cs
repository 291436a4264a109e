/*
 * Builds the helper-selection panel of a hero list, where a tab strip switches between the
 * player's own heroes and one shared scrolling list of friend heroes, guild members' heroes or
 * guild-war bots. The player's own heroes are shown by the base list manager. InitUI must run
 * first to store the base manager and two callbacks and to wire the tab callbacks. OpenUI then
 * shows the tabs allowed in the current battle mode and force-clicks the first tab and party. Each
 * list tab builds eight pooled items once, fills its own data list and points the wrap content's
 * item callback at the matching filler. UpdateFriendDisabled re-marks the visible items after the
 * party changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIHeroListMng_Friend : MonoBehaviour {
  /// <summary>
  /// Size of the pooled helper item set; lists longer than this scroll by recycling these items
  /// through the wrap content.
  /// </summary>
  private const int WrapItemMax_Friend = 8;

  public enum eHeroListSetting {
    MyHeros = 0,

    FriendHeros = 1,

    GuildHeros = 2,

    Soldier = 3,

    None = 4,
  }

  /// <summary>
  /// Last handled tab; click handlers return early when it already matches, and InitUI resets it to
  /// None so the first forced click always runs.
  /// </summary>
  [HideInInspector] public eHeroListSetting OldSelectedTab =
      eHeroListSetting.None;

  private static readonly string prefab_UIHeroListMng_Friend =
      "UIHeroListMng_Friend";

  private UIHeroInfo_Helper.SelectCallback OnSelectHelper;

  private IntDelegate OnChangeParty;

  private UIHeroListMng_Base HeroListBase;

  [SerializeField] private UITable Table;

  [SerializeField] public SimpleTabs Tabs;

  [SerializeField] private SimpleTabs PartyTabs;

  [SerializeField] private UIWrapContent WrapContent_Friends;

  [SerializeField] public UIScrollView FriendScrollView;

  private List<FriendInfo> ListFriendHeros =
      new List<FriendInfo>(30);  // 내가 가진 친구들

  /// <summary>
  /// Filled by InitItems; the wrap content's wrapIndex indexes straight into this pool.
  /// </summary>
  private UIHeroInfo_Helper[] FriendItems =
      new UIHeroInfo_Helper[WrapItemMax_Friend];

  private List<SGuildMember> ListGuildHeros =
      new List<SGuildMember>(30);  // 내가 가진 길드원들

  /// <summary>
  /// Bot table read from ResourceManager on the first soldier tab and kept for the component's
  /// lifetime.
  /// </summary>
  private SGuildWarBot[] WarBot;

  /// <summary>
  /// True when the party can take no more helpers; soldier modes use the full-party-slot check,
  /// other modes the friend-party check.
  /// </summary>
  private bool IsFriendFullParty;

  /// <summary>
  /// Guards InitItems so the pool is instantiated only once.
  /// </summary>
  private bool isInitialized = false;

  // 시작
  public void InitUI(UIHeroListMng_Base InHeroListBase,
                     UIHeroInfo_Helper.SelectCallback CallbackSelectHelper,
                     IntDelegate CallbackPartyChange) {
    this.HeroListBase = InHeroListBase;
    this.OnSelectHelper = CallbackSelectHelper;
    this.OnChangeParty = CallbackPartyChange;

    this.Tabs.Init(false);
    this.Tabs.SelectedCallback = OnSelectTab;
    this.OldSelectedTab = eHeroListSetting.None;
    this.PartyTabs.Init(false);
    this.PartyTabs.SelectedCallback = OnSelectPartyTab;
    // Labels each party tab with a 1-based number, so index 0 shows party 1.
    for (int i = 0; i < this.PartyTabs.TabLabels.Length; i++) {
      this.PartyTabs.TabLabels[i].text = Utility.Game.AppendForamtString(
          Localization.Get(LocKeys.PartyNumber), (i + 1));
    }
  }

  /// <summary>
  /// Copies the friend scroll view's position and clip region onto another scroll view so both
  /// lists occupy the same area when tabs swap.
  /// </summary>
  public void MatchDragScroll(UIScrollView HeroScroll) {
    Transform tf = HeroScroll.transform;
    tf.localPosition = FriendScrollView.transform.localPosition;
    HeroScroll.panel.baseClipRegion = FriendScrollView.panel.baseClipRegion;

    Transform child = tf.GetChild(0);
    if (child != null) {
      // Shifts the first child of that scroll view to a fixed local x offset.
      child.localPosition = new Vector3(-430f, 0f, 0f);
    }
  }

  private bool isActiveFriendTab() {
    // The friend tab is offered only in story and event map modes.
    return (SceneController.Mode == eBattleMode.STORY ||
            SceneController.Mode == eBattleMode.EVENTMAP);
  }

  private bool isActiveGuildTab() {
    // The guild tab is offered in story, event map, big boss and both guild raid modes.
    return (SceneController.Mode == eBattleMode.STORY ||
            SceneController.Mode == eBattleMode.EVENTMAP ||
            SceneController.Mode == eBattleMode.BIGBOSS ||
            SceneController.Mode == eBattleMode.GUILDRAID ||
            SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE);
  }

  private bool isActiveSoldierTab() {
    // The soldier tab is offered only when editing a guild war or arena cup defense party.
    return (SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY ||
            SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY);
  }

  // 친구, 길드원 등 나가도 되는 컨텐츠는 여기에서 활성/비활성 시킨다
  private void UpdateTabs() {
    // Tab indices 1, 2 and 3 here follow the enum values FriendHeros, GuildHeros and Soldier.
    bool isTrue = true;
    bool isActive = false;
    isActive = this.isActiveFriendTab();
    this.Tabs.SetActiveTab(1, isActive);

    isActive = this.isActiveGuildTab();
    this.Tabs.SetActiveTab(2, isActive);

    isActive = this.isActiveSoldierTab();
    this.Tabs.SetActiveTab(3, isActive);
    {
      // When the soldier tab is shown during a tutorial, a tutorial object is attached to that
      // tab's parent.
      if (isActive && TutorialManager.isTutorial) {
        // 길드전(방어부대 변경)에서 튜토리얼..
        TutorialManager.CreateTutorialObject<TutorialObject>(
            this.Tabs.TabSprites[3].transform.parent.gameObject, 50071);
      }
    }

    // The own-hero tab (index 0) shows only if at least one helper tab is active; in a mode
    // matching none of the checks, all four tabs are hidden.
    isActive = ((isActiveFriendTab() || isActiveGuildTab() ||
                 isActiveSoldierTab()) == isTrue);
    this.Tabs.SetActiveTab(0, isActive);

    // Asks the grid to lay out again after the visibility changes.
    this.Tabs.GetComponent<UIGrid>().repositionNow = true;
  }

  public void OpenUI() {
    // Visibility is set before the forced clicks so they act on the current tab set; selecting tab
    // 0 and party 0 restores the default view each time the UI opens.
    UpdateTabs();
    UpdatePartyTabs();

    Table.repositionNow = true;
    this.Tabs.ForceClickTab(0);
    PartyTabs.ForceClickTab(0);
  }

  public void CloseUI() {
    // UpdateFriendDisabled checks this active flag and does nothing while the list is hidden.
    WrapContent_Friends.cachedGameObject.SetActive(false);
  }

  private void UpdatePartyTabs() {
    // A single party hides every party tab; otherwise tabs below the count show, e.g. a count of 3
    // shows tabs 0 to 2.
    int partyCount =
        PartyManager.GetMultiPartyCount(SceneController.Mode);
    if (partyCount == 1)
      partyCount = 0;
    for (int i = 0; i < this.PartyTabs.TabSprites.Length; i++) {
      this.PartyTabs.SetActiveTab(i, i < partyCount);
    }
    this.PartyTabs.GetComponent<UIGrid>().repositionNow = true;
  }

  public void OnSelectPartyTab(int index) {
    // Forwards the party index to the callback given to InitUI, if one was set.
    if (OnChangeParty != null)
      OnChangeParty(index);
  }

  public void OnSelectTab(int index) {
    // Casts the tab index to the enum; None or any other value falls through the switch and does
    // nothing.
    eHeroListSetting tab = (eHeroListSetting)index;
    switch (tab) {
      case eHeroListSetting.MyHeros:
        OnClickMyHero();
        break;
      case eHeroListSetting.FriendHeros:
        OnClickFriendHero();
        break;
      case eHeroListSetting.GuildHeros:
        OnClickGuildHero();
        break;
      case eHeroListSetting.Soldier:
        OnClickSoldierHero();
        break;
    }
  }

  // 나의 영웅 리스트
  public void OnClickMyHero() {
    if (OldSelectedTab == eHeroListSetting.MyHeros) {
      return;
    }

    OldSelectedTab = eHeroListSetting.MyHeros;

    // Clearing the item callback stops the wrap content from refilling helper items while the base
    // manager shows the player's own heroes.
    WrapContent_Friends.onInitializeItem = null;
    HeroListBase.AcivePartyMng_Hero(true);
  }

  // 친구 영웅 리스트
  public void OnClickFriendHero() {
    if (OldSelectedTab == eHeroListSetting.FriendHeros) {
      return;
    }

    // Must run before MakeFriendHeroList, because ResetDatas dereferences every pooled item.
    InitItems();

    OldSelectedTab = eHeroListSetting.FriendHeros;
    HeroListBase.AcivePartyMng_Hero(false);
    FriendScrollView.cachedGameObject.SetActive(true);
    WrapContent_Friends.onInitializeItem = OnInitializeFriendList;

    MakeFriendHeroList();
  }

  private void MakeFriendHeroList() {
    // The list is rebuilt from the account data on each switch to this tab, sorted by story cool
    // time, and the scroll is reset to the top.
    ListFriendHeros.Clear();

    Singleton<AccountInfo>.instance.MakeFriendsList(ref ListFriendHeros,
                                                    ResCreature.eClass.None);
    ListFriendHeros.Sort(FriendInfo.SortStoryCoolTime);

    ResetDatas(true, ListFriendHeros.Count);
  }

  private void OnInitializeFriendList(GameObject go, int wrapIndex,
                                      int realIndex) {
    // realIndex is the data position and wrapIndex the pool slot; negative data positions are
    // skipped.
    if (realIndex < 0)
      return;

    if (realIndex < this.ListFriendHeros.Count) {
      this.FriendItems[wrapIndex].cachedGameObject.SetActive(true);
      this.FriendItems[wrapIndex].SetData(ListFriendHeros[realIndex], true);

      // After the loop, i is the party friend slot holding this friend, or the slot count if none
      // does; e.g. with 3 slots and the friend in slot 1, i is 1, the mark comes from
      // SelectedLines[1] and the item is not blocked.
      int i = 0;
      for (; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                     .Count;
           i++) {
        FriendHeroInfo slot =
            Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i];
        // Slots with an owner id of zero or below are empty.
        if (slot.ownerUID <= 0) {
          continue;
        }

        if (slot.ownerUID == ListFriendHeros[realIndex].uid) {
          this.FriendItems[wrapIndex].SetCheckMark(
              this.HeroListBase.SelectedLines[i]);
          break;
        }
      }

      if (i >= Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                   .Count) {
        this.FriendItems[wrapIndex].ClearCheckMark();
      }

      // An item is blocked only when the friend is in no party slot and the party is already full.
      this.FriendItems[wrapIndex].SetBlock(
          i >= Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                       .Count &&
          this.IsFriendFullParty);
    } else {
      // Data positions past the end of the list hide the pool item.
      this.FriendItems[wrapIndex].cachedGameObject.SetActive(false);
    }
  }

  // 길드원  영웅 리스트
  public void OnClickGuildHero() {
    if (OldSelectedTab == eHeroListSetting.GuildHeros) {
      return;
    }

    InitItems();

    OldSelectedTab = eHeroListSetting.GuildHeros;
    HeroListBase.AcivePartyMng_Hero(false);
    FriendScrollView.cachedGameObject.SetActive(true);
    // Same flow as the friend tab, but it fills from the guild member list.
    WrapContent_Friends.onInitializeItem = OnInitializeGuildList;

    MakeGuildHeroList();
  }

  private void MakeGuildHeroList() {
    ListGuildHeros.Clear();
    Singleton<AccountInfo>.instance.guild.MakeGuildMemberHeroList(
        ref ListGuildHeros, ResCreature.eClass.None);
    // Sorted in place by cool time for the current battle mode.
    GuildInfo.SortCoolTime(ref ListGuildHeros, SceneController.Mode);

    ResetDatas(true, ListGuildHeros.Count);
  }

  private void OnInitializeGuildList(GameObject go, int wrapIndex,
                                     int realIndex) {
    if (realIndex < 0)
      return;

    // Marking and blocking follow the same slot search as the friend filler.
    if (realIndex < ListGuildHeros.Count) {
      this.FriendItems[wrapIndex].cachedGameObject.SetActive(true);
      this.FriendItems[wrapIndex].SetData(ListGuildHeros[realIndex], true);

      int i = 0;
      for (; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                     .Count;
           i++) {
        FriendHeroInfo slot =
            Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i];
        if (slot.ownerUID <= 0) {
          continue;
        }

        if (slot.ownerUID == ListGuildHeros[realIndex].uid) {
          this.FriendItems[wrapIndex].SetCheckMark(
              this.HeroListBase.SelectedLines[i]);
          break;
        }
      }

      if (i >= Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                   .Count) {
        this.FriendItems[wrapIndex].ClearCheckMark();
      }
      this.FriendItems[wrapIndex].SetBlock(
          i >= Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                       .Count &&
          this.IsFriendFullParty);
    } else {
      this.FriendItems[wrapIndex].cachedGameObject.SetActive(false);
    }
  }

  // 길드원 병사 리스트
  public void OnClickSoldierHero() {
    if (OldSelectedTab == eHeroListSetting.Soldier) {
      return;
    }

    InitItems();

    OldSelectedTab = eHeroListSetting.GuildHeros;
    HeroListBase.AcivePartyMng_Hero(false);
    FriendScrollView.cachedGameObject.SetActive(true);
    // Bots are matched to party slots by their dummy uid instead of a player id.
    WrapContent_Friends.onInitializeItem = OnInitializeSoldierList;

    MakeSoldierHeroList();
  }

  private void MakeSoldierHeroList() {
    // Bots are loaded once; later visits reuse the cached array.
    if (WarBot == null) {
      WarBot = Singleton<ResourceManager>.instance.GetGuildWarBots();
    }

    ResetDatas(true, WarBot.Length);
  }

  private void OnInitializeSoldierList(GameObject go, int wrapIndex,
                                       int realIndex) {
    if (realIndex < 0)
      return;

    if (realIndex < WarBot.Length) {
      this.FriendItems[wrapIndex].cachedGameObject.SetActive(true);
      // The bot's data index is passed along with its dummy uid, hero index, grade and level.
      this.FriendItems[wrapIndex].SetData(realIndex, WarBot[realIndex].dummy_uid,
                             WarBot[realIndex].hero_index,
                             WarBot[realIndex].grade, WarBot[realIndex].level,
                             true);

      int i = 0;
      for (; i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                     .Count;
           ++i) {
        FriendHeroInfo slot =
            Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[i];
        if (slot.ownerUID == 0)
          continue;

        if (slot.ownerUID == WarBot[realIndex].dummy_uid) {
          // The mark for a bot comes from the matching slot's own slot number rather than the loop
          // position.
          this.FriendItems[wrapIndex].SetCheckMark(
              HeroListBase.SelectedLines[slot.slotNum]);
          break;
        }
      }

      bool isExistFriend =
          (i < Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend
                       .Count);
      if (!isExistFriend) {
        this.FriendItems[wrapIndex].ClearCheckMark();
      }

      bool isDisabled = false;
      // In soldier modes a bot is also blocked when isSameGroup_MyHero returns true for its hero
      // index, unless it is already in the party.
      if (this.isActiveSoldierTab()) {
        isDisabled = this.HeroListBase.isSameGroup_MyHero(
            WarBot[realIndex].hero_index);
      }

      this.FriendItems[wrapIndex].SetBlock(
          !isExistFriend && (IsFriendFullParty || isDisabled));
    } else {
      this.FriendItems[wrapIndex].cachedGameObject.SetActive(false);
    }
  }

  // 친구/길드원 리스트에서 선택시
  private void OnSelectedHelper(long OwnerUID, int HeroIndex, int HeroGrade,
                                int HeroLevel,
                                int HeroDeathKnightLevel) {
    if (OnSelectHelper != null) {
      OnSelectHelper(OwnerUID, HeroIndex, HeroGrade, HeroLevel,
                     HeroDeathKnightLevel);
    }
  }

  public void UpdateFriendDisabled() {
    if (!WrapContent_Friends.cachedGameObject.activeSelf) {
      return;
    }

    // All marks are cleared first, so only items still found in a party slot get marked again
    // below.
    ClearFriendCheckMark();

    if (this.isActiveSoldierTab()) {
      IsFriendFullParty =
          Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
    } else {
      IsFriendFullParty =
          Singleton<AccountInfo>.instance.PartyManager.party.IsFullFriendParty();
    }

    for (int i = 0; i < FriendItems.Length; i++) {
      // Skips unbuilt, empty or hidden pool items, so only items currently on screen are
      // refreshed.
      if (FriendItems[i] == null || FriendItems[i].OwnerUID == 0 ||
          !FriendItems[i].cachedGameObject.activeSelf) {
        continue;
      }

      for (int j = 0; j < Singleton<AccountInfo>.instance.PartyManager.party
                              .PartyFriend.Count;
           j++) {
        FriendHeroInfo slot =
            Singleton<AccountInfo>.instance.PartyManager.party.PartyFriend[j];
        if (slot.ownerUID == 0) {
          continue;
        }

        // There is no break here, so if several slots match, the last one's mark stays.
        if (slot.ownerUID == FriendItems[i].OwnerUID) {
          FriendItems[i].SetCheckMark(HeroListBase.SelectedLines[slot.slotNum]);
        }
      }

      bool isDisabled = false;
      if (this.isActiveSoldierTab()) {
        isDisabled = this.HeroListBase.isSameGroup_MyHero(
            FriendItems[i].HeroIndex);
      }

      // Unlike the fillers, membership here comes from ExistFriendPartySlot, not from the slot
      // search.
      bool isExistFriend = Singleton<AccountInfo>.instance.PartyManager.party
                               .ExistFriendPartySlot(FriendItems[i].OwnerUID);
      FriendItems[i].SetBlock(!isExistFriend &&
                              (IsFriendFullParty || isDisabled));
    }
  }

  private void ClearFriendCheckMark() {
    for (int i = 0; i < this.FriendItems.Length; i++) {
      if (this.FriendItems[i] != null) {
        this.FriendItems[i].ClearCheckMark();
      }
    }
  }

  private void InitItems() {
    if (this.isInitialized) {
      return;
    }

    Transform parent = this.WrapContent_Friends.transform;
    UnityEngine.Object prefab = UIHeroInfo_Helper.GetPrefab_UIHeroInfo_Helper();
    for (int i = 0; i < this.FriendItems.Length; i++) {
      GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
      // The shared builder is emptied before and after use, giving names helper_000 to helper_007
      // and leaving it empty.
      Utility.Game.sharedSB.Length = 0;
      Utility.Game.sharedSB.AppendFormat("helper_{0:D3}", i);
      go.name = Utility.Game.sharedSB.ToString();
      Utility.Game.sharedSB.Length = 0;
      Transform tf = go.transform;
      // Each item is parented under the wrap content with an identity local transform so the wrap
      // content can place it.
      tf.parent = parent;
      tf.localPosition = Vector3.zero;
      tf.localRotation = Quaternion.identity;
      tf.localScale = Vector3.one;

      this.FriendItems[i] = go.GetComponent<UIHeroInfo_Helper>();
      this.FriendItems[i].OnSelectedHelper = OnSelectedHelper;
    }

    this.isInitialized = true;
  }

  private void ResetDatas(bool bResetScroll, int ItemCount) {
    if (this.isActiveSoldierTab()) {
      IsFriendFullParty =
          Singleton<AccountInfo>.instance.PartyManager.party.IsFullPartySlot();
    } else {
      IsFriendFullParty =
          Singleton<AccountInfo>.instance.PartyManager.party.IsFullFriendParty();
    }

    // The wrap content gets the data count as its index limit.
    this.WrapContent_Friends.maxIndex = ItemCount;

    // Hides pool items beyond the data count; e.g. 5 friends leave items 0 to 4 active and 5 to 7
    // hidden.
    for (int i = 0; i < this.FriendItems.Length; i++) {
      FriendItems[i].cachedGameObject.SetActive(i < ItemCount);
    }

    // Re-shows the list, which CloseUI hides.
    if (!this.WrapContent_Friends.cachedGameObject.activeSelf) {
      this.WrapContent_Friends.cachedGameObject.SetActive(true);
    }

    // Every caller here passes true, which moves the list back to the top; the other branch
    // refreshes items in place and clamps the scroll.
    if (bResetScroll) {
      this.WrapContent_Friends.ResetChildPositions();

      this.FriendScrollView.ResetPosition();
      this.FriendScrollView.DisableSpring();
    } else {
      this.WrapContent_Friends.UpdateDatas();
      this.FriendScrollView.InvalidateBounds();
      this.FriendScrollView.RestrictWithinBounds(false, true, false);
    }
  }

  /// <summary>
  /// Instantiates the panel prefab under the given parent with an identity local transform and
  /// returns its component.
  /// </summary>
  public static UIHeroListMng_Friend GetComponent(Transform parent) {
    GameObject go =
        (GameObject)UnityEngine.Object.Instantiate(GetPrefab_UIHeroListMng_Friend());
    Transform tf = go.transform;
    tf.parent = parent;
    tf.localPosition = Vector3.zero;
    tf.localRotation = Quaternion.identity;
    tf.localScale = Vector3.one;

    return go.GetComponent<UIHeroListMng_Friend>();
  }

  private static UnityEngine.Object GetPrefab_UIHeroListMng_Friend() {
    // Loads the panel prefab by name from the UIHeroMng asset bundle.
    return ResourceManager.LoadData<UnityEngine.Object>(
        AssetBundleNames.UIHeroMng, prefab_UIHeroListMng_Friend,
        ResourceManager.StringKeys.ext, false);
  }
}
