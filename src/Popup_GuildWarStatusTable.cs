/// <summary>
/// Shows one guild's attack and defence records against each other guild in the war, with one tab
/// per guild. The instance property reuses a cached or scene instance, or else instantiates the
/// prefab from the guild war asset bundle and calls Init. OpenPopup turns on one named tab per
/// guild in UIGuildWar.ListGuilds, turns off the spare tabs and force-clicks tab 0. The tab handler
/// gives each other guild a row in list order, so with guilds A, B and C, picking tab 1 shows A
/// then C. Attack comes from GetGuildWarAttackRecord(selected, other) and defence from (other,
/// selected); the rows are then summed into freshly cleared totals.
/// </summary>
public class Popup_GuildWarStatusTable : SingletonUiInterface
{
    public SimpleTabs simpleTabs;
    public UIGuildWarStatusTableRow[] uiRows;
    public UIGuildWarStatusTableTotal uiTotal;
    public UnityEngine.GameObject buttonRefresh;
    protected static Popup_GuildWarStatusTable s_Instance;
    private System.Collections.Generic.Dictionary<long, GuildWarStatusInfo> _guildWarStatusInfos = new System.Collections.Generic.Dictionary<long, GuildWarStatusInfo>();
    private System.Collections.Generic.List<int> _guildIndexWillBeDisplayed = new System.Collections.Generic.List<int>();
    private GuildWarStatusInfo.Record _totalAttackRecord = new GuildWarStatusInfo.Record();
    private GuildWarStatusInfo.Record _totalDefenceRecord = new GuildWarStatusInfo.Record();
    public static Popup_GuildWarStatusTable instance
    {
      get
      {
        if (Popup_GuildWarStatusTable.s_Instance == null)
          Popup_GuildWarStatusTable.s_Instance = UnityEngine.Object.FindObjectOfType(typeof (Popup_GuildWarStatusTable)) as Popup_GuildWarStatusTable;
        if (Popup_GuildWarStatusTable.s_Instance == null)
        {
          UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(ResourceManager.LoadData<UnityEngine.GameObject>(AssetBundleNames.UIGuildWar, typeof (Popup_GuildWarStatusTable).Name, ResourceManager.StringKeys.ext, false));
          Popup_GuildWarStatusTable.s_Instance = gameObject.GetComponent(typeof (Popup_GuildWarStatusTable)) as Popup_GuildWarStatusTable;
          Popup_GuildWarStatusTable.s_Instance.Init();
        }
        return Popup_GuildWarStatusTable.s_Instance;
      }
    }
    public static bool IsInstanceOpened()
    {
        return null != Popup_GuildWarStatusTable.s_Instance && Popup_GuildWarStatusTable.s_Instance.cachedGameObject.activeSelf;
    }

    public void OpenPopup(System.Collections.Generic.Dictionary<long, GuildWarStatusInfo> guildWarStatusInfos)
    {
      this.OpenWindow((object) null);
      this._guildWarStatusInfos = guildWarStatusInfos;
      this.simpleTabs.SelectedCallback = new IntDelegate(this._OnGuildTabTouched);
      UIGuildWar uiGuildWar = (UIGuildWar) MainLobbyController.mc.GetUI(eUI.UI_GUILDWAR);
      System.Collections.Generic.List<GuildCrestInfo> listGuilds = uiGuildWar.ListGuilds;
      for (int tabIndex = 0; tabIndex < listGuilds.Count; ++tabIndex)
      {
        this.simpleTabs.SetActiveTab(tabIndex, true);
        this.simpleTabs.TabLabels[tabIndex].text = listGuilds[tabIndex].name;
      }
      for (int index = listGuilds.Count; index < this.simpleTabs.Length; ++index)
        this.simpleTabs.SetActiveTab(index, false);
      this.simpleTabs.ForceClickTab(0);
    }

    private void _OnGuildTabTouched(int tabIndex)
    {
      this._guildIndexWillBeDisplayed.Clear();
      UIGuildWar uiGuildWar = (UIGuildWar) MainLobbyController.mc.GetUI(eUI.UI_GUILDWAR);
      System.Collections.Generic.List<GuildCrestInfo> listGuilds = uiGuildWar.ListGuilds;
      long guildUid = 0;
      for (int index = 0; index < listGuilds.Count; ++index)
      {
        long uid = listGuilds[index].uid;
        if (tabIndex == index)
          guildUid = uid;
        else
          this._guildIndexWillBeDisplayed.Add(index);
      }
      for (int index = 0; index < this._guildIndexWillBeDisplayed.Count; ++index)
      {
        this.uiRows[index].gameObject.SetActive(true);
        long uid = listGuilds[this._guildIndexWillBeDisplayed[index]].uid;
        GuildWarStatusInfo.Record attackRecord = uiGuildWar.GetGuildWarAttackRecord(guildUid, uid);
        GuildWarStatusInfo.Record defenceRecord = uiGuildWar.GetGuildWarAttackRecord(uid, guildUid);
        GuildCrestInfo guildCrestInfo = listGuilds[this._guildIndexWillBeDisplayed[index]];
        this.uiRows[index].SetData(guildCrestInfo, attackRecord, defenceRecord);
      }
      for (int length = this._guildIndexWillBeDisplayed.Count; length < this.uiRows.Length; ++length)
        this.uiRows[length].gameObject.SetActive(false);
      this._totalAttackRecord.Clear();
      this._totalDefenceRecord.Clear();
      for (int index = 0; index < this._guildIndexWillBeDisplayed.Count; ++index)
      {
        this.uiRows[index].SumRecord(this._totalAttackRecord, UIGuildWarStatusTableRow.BattleType.Attack);
        this.uiRows[index].SumRecord(this._totalDefenceRecord, UIGuildWarStatusTableRow.BattleType.Defence);
      }
      this.uiTotal.SetData(this._totalAttackRecord, this._totalDefenceRecord);
    }

    public void OnButtonClose()
    {
        this.CloseWindow(false, false, false);
    }

    public void OnClickRefresh()
    {
      UIGuildWar uiGuildWar = (UIGuildWar) MainLobbyController.mc.GetUI(eUI.UI_GUILDWAR);
      if (!(null != uiGuildWar))
        return;
      uiGuildWar.RefreshStatusTableData();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
