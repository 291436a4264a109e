/*
 * Shows a hero's info panel: level and transcend-level labels, an experience bar, and either a
 * pentagon summary or a two-column list of detailed stat labels. OpenUI stores the hero, then
 * either activates the object so Unity calls OnEnable, or calls OnEnable itself when the object is
 * already active, so the refresh runs once either way. OnEnable fills the labels and passes the
 * hero's slot number to UpdateStatInfo, which picks the simple or detail view from the bViewDetail
 * toggle. OnDisable clears the hero, so an enable without a preceding OpenUI draws nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UIHeroMngState_Info : MonoBehaviour
{
    protected GameObject mGo;

	[HideInInspector]
	public bool bDrawLine = false;

	/// <summary>
	/// Set by OpenUI and cleared by OnDisable; OnEnable returns early while it is null.
	/// </summary>
	private HeroInfo hInfo;
	/// <summary>
	/// One label per DisplayUnitStatTables entry, matched by index. The array is allocated in
	/// OpenUI, and its elements are created on the first detail view and reused after that.
	/// </summary>
	private UIHeroInfoStatLabel[] UIStats;

	[SerializeField]
	private KeyValuePair<UnitStat.EUnitStat, bool>[] DisplayUnitStatTables = new KeyValuePair<UnitStat.EUnitStat, bool>[] 
	{
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK,				false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.DEF,				false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HP,					false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.BLOODSUCK,		false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.MP_REGEN,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.MP_REGEN,			true),				
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HP_REGEN,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HP_REGEN,			true),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK_SPEED,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK_SPEED,			true),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.CRITICAL,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_CRITICAL,	false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.CRITICAL_RATE,	false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_CRITICAL_RATE,	false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HIT_RATING,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.EVASION,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.PIERCING,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_PIERCING,	false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HIT_RATING_DEBUFF,	false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_DEBUFF,		false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.FIGHTBACK,			false),
		new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK_RANGE,			false),
	};

	public UILabel LbHeroNormalLevel;
	public UILabel LbHeroTranscendLevel;
	public UILabel LbShowDetailButton;
	public SimpleSlider ExpSlider;
	public UIStatusPentagon uiPentagon;
	public GameObject CanEvolution;
	public GameObject ViewDetailObject;
	public UIGrid LeftStatsGrid;
	public UIGrid RightStatsGrid;

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if( mGo == null ) 
                mGo = gameObject;

            return mGo;
        }
    }
    
	public void CloseUI()
	{
        cachedGameObject.SetActive( false );
	}

	void OnDisable()
	{
		hInfo = null;
	}

	public void OpenUI(HeroInfo info)
	{
		hInfo = info;
		// Allocated only once, so its length must stay equal to the table length for the index
		// loops in UpdateDetailStats.
		if (UIStats == null)
		{
			UIStats = new UIHeroInfoStatLabel[DisplayUnitStatTables.Length];
		}

        if (cachedGameObject.activeSelf == false)
        {
            cachedGameObject.SetActive(true);
        }
		else
		{
			// Unity does not fire OnEnable on an object that is already active, so it is called
			// directly to redraw for the new hero.
			OnEnable();
		}

	}

	void OnEnable()
	{
		if (hInfo == null)
		{
			return;
		}

		CanEvolution.SetActive( hInfo.CanEvolution() );

		sb.Append(Localization.Get( LocKeys.NormalLevel ));
		// HeroMaxLevel is indexed by grade - 1, so grade is treated as 1-based. D2 pads to two
		// digits, so level 7 with a max of 30 gives " 07/30".
		sb.AppendFormat(" {0:D2}/{1:D2}", hInfo.level, Utility.Game.HeroMaxLevel[hInfo.grade - 1]);
		LbHeroNormalLevel.text = sb.ToString();
		// Resetting Length empties the shared builder so the next label starts fresh.
		sb.Length = 0;

		sb.Append(Localization.Get( LocKeys.TranscendLevel ));
		sb.AppendFormat(" {0:D2}/{1:D2}", hInfo.transcendLevel, Utility.Game.HeroTranscendMaxLevel);
		LbHeroTranscendLevel.text = sb.ToString();
		sb.Length = 0;

		float percent = Singleton<ResourceManager>.instance.GetExpPercent(hInfo.exp, hInfo.grade, hInfo.level) * 100;
		// Truncates to two decimals rather than rounding. For example, 0.4567 becomes 45.67,
		// floors to 45 and ends as 0.45.
		percent = Mathf.Floor(percent) / 100;
		ExpSlider.SetSliderValue(percent);

		// Remembered so that OnClickViewDetail can redraw the same slot after toggling.
		showEquipSlotNum = hInfo.SlotNum;

		UpdateStatInfo(showEquipSlotNum);
	}

	int showEquipSlotNum = 0;
	/// <summary>
	/// A slot of -1 or lower falls back to UIHeroMngMain.iSelectedEquipSlotNum. The detail path
	/// sets its own button text in UpdateDetailStats.
	/// </summary>
	public void UpdateStatInfo(int ActiveEquipSlotNum = -1)
	{
		if( bViewDetail == true ) //detail view
        {
            uiPentagon.cachedGameObject.SetActive(false);
            ViewDetailObject.SetActive(true);
            UpdateDetailStats(ActiveEquipSlotNum);
        }
		else		//simple view
		{
			ViewDetailObject.SetActive( false );
			LbShowDetailButton.text = Localization.Get(LocKeys.LOC_ViewDetail);

			uiPentagon.cachedGameObject.SetActive(true);
			if (ActiveEquipSlotNum <= -1)
				uiPentagon.SetData(hInfo, UIHeroMngMain.iSelectedEquipSlotNum);
			else
				uiPentagon.SetData(hInfo, ActiveEquipSlotNum);
		}
	}
	
	void UpdateDetailStats(int ActiveEquipSlotNum = -1)
	{
		LbShowDetailButton.text = Localization.Get(LocKeys.LOC_ViewSimple);

		Dictionary<eITEMOPTION, float> EquipmentOption;
		List<ResSetOption> CurrentSetOption;

		if (ActiveEquipSlotNum <= -1)
		{
			EquipmentOption = hInfo.GetEquipmentsOptionValues_Slot(UIHeroMngMain.iSelectedEquipSlotNum);
			CurrentSetOption = hInfo.GetHeroEquipSetOption_Slot(UIHeroMngMain.iSelectedEquipSlotNum, true);
		}
		else
		{
			EquipmentOption = hInfo.GetEquipmentsOptionValues_Slot(ActiveEquipSlotNum);
			CurrentSetOption = hInfo.GetHeroEquipSetOption_Slot(ActiveEquipSlotNum, true);
		}

		// Folds the set bonuses into the equipment option totals, adding to an existing entry. For
		// example, an equipment value of 10 plus a set value of 5 for the same option gives 15.
		for (int i = 0; i < CurrentSetOption.Count; i++)
		{
			for (int set = 0; set < CurrentSetOption[i].StatOptions.Length; set++)
			{
				ResItemOptionInfo ro = CurrentSetOption[i].StatOptions[set];
				if (EquipmentOption.ContainsKey(ro.option) == false)
					EquipmentOption.Add(ro.option, ro.Value);
				else
					EquipmentOption[ro.option] += ro.Value;
			}
		}
		// 이미 만들어져 있으면 갱신. 없으면 생성.
		// 좌우에 나눠서 붙여야함.
		if (UIStats.Length > 0 && UIStats[0] != null)
		{
			for (int i = 0; i < UIStats.Length; i++)
			{
				UIStats[i].SetData(DisplayUnitStatTables[i].Key, hInfo, EquipmentOption, DisplayUnitStatTables[i].Value);
			}
		}
		else
		{
			Transform lGrid = LeftStatsGrid.transform;
			Transform rGrid = RightStatsGrid.transform;
			Object prefab = UIHeroMngMain.GetPrefab_UIHeroInfoStatLabel();
			for (int i = 0; i < UIStats.Length; i++)
			{
				GameObject item = Instantiate(prefab) as GameObject;
				Transform itemTransform = item.transform;
				// Odd indices go to the right grid, so ATK (0) sits on the left and DEF (1) on the
				// right.
				itemTransform.parent = (i % 2 > 0) ? rGrid : lGrid;
				itemTransform.localPosition = Vector3.zero;
				itemTransform.localRotation = Quaternion.identity;
				itemTransform.localScale = new Vector3(0.6f, 0.6f, 0);

				UIStats[i] = item.GetComponent<UIHeroInfoStatLabel>();
				UIStats[i].SetData(DisplayUnitStatTables[i].Key, hInfo, EquipmentOption, DisplayUnitStatTables[i].Value);
			}
			// Asks both grids to lay out the newly parented labels.
			LeftStatsGrid.repositionNow = true;
			RightStatsGrid.repositionNow = true;
		}
	}

	StringBuilder sb = new StringBuilder();


	/// <summary>
	/// Not reset by OnDisable, so the chosen view carries over to the next open.
	/// </summary>
	bool bViewDetail = false;

	public void OnClickViewDetail()
	{
		bViewDetail = !bViewDetail;
		UpdateStatInfo(showEquipSlotNum);
	}


    /// <summary>
    /// Every frame, while another popup is on top, forces that popup's local z to -10 if it has any
    /// other value.
    /// </summary>
    void Update()
    {
		if (Singleton_PrefabUI_Count.TopPopup != null && 
		    Singleton_PrefabUI_Count.TopPopup != this)
		{
            float z = Singleton_PrefabUI_Count.TopPopup.cachedTransform.localPosition.z;
            if (z != -10f)
            {
                Vector3 v = Singleton_PrefabUI_Count.TopPopup.cachedTransform.localPosition;
                v.z = -10f;
                Singleton_PrefabUI_Count.TopPopup.cachedTransform.localPosition = v;
            }
        }
	}
}
