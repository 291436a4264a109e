/*
 * Runs a hero screen with four tabs (Info, Skill, Equipments, Growup) and keeps one sub-window
 * open at a time for the selected hero. OpenUI stores the hero, shows the object or reruns
 * OnEnable so the red dots refresh, then UpdateTabStates hides, blocks or forces tabs by visit
 * mode and creature type. Tab clicks reach UpdateWindow through OnSelectTab, which closes every
 * other sub-window, opens the current one and notifies HeroMainUI. Refresh updates the open tab
 * after a change and uses GetSlotType to decide whether the equipment slots are reset.
 */
using UnityEngine;

/// <summary>
/// 영웅, 출전, 스킬 창 관리
/// </summary>
public class UIHeroMngState : MonoBehaviour
{

    // CachedObject
    private GameObject cachedGameObject;

    // 선택한 캐릭터 정보
    private HeroInfo hInfo;

    // 부모 객체
    public UIHeroMngMain HeroMainUI;

    // 캐릭터 상세 정보
    public UIHeroMngState_Info StateInfo;

    // 스킬 상세 정보
    public UIHeroMngState_Skill SkillInfo;

    // 성장 상세 정보
    public UIHeroMngState_Growup GrowupInfo;

    public UIHeroMngState_Equip EquipInfo;
    /// <summary>
    /// 현재 캐릭터 장비창 보이는 슬롯
    /// </summary>
    public UIEquipSlots EquipSlots;


    public SimpleTabs Tabs;

    public GameObject GrowUpRedDot;
    public GameObject SkillUpRedDot;

    /// <summary>
    /// Each value is cast to int and passed to Tabs as a tab index, so changing the order changes
    /// which tab every call here targets.
    /// </summary>
    private enum ETabs
    {
        Info,
        Skill,
        Equipments,
        Growup,
    }

    //
    // MonoBehaviour functions
    //
    private void Awake()
    {
        cachedGameObject = gameObject;

        // From here on, every tab selection rebuilds the visible sub-window through OnSelectTab.
        Tabs.SelectedCallback = OnSelectTab;
    }

    //
    // public functions
    //
    /// <summary>
    /// UI를 연다.
    /// </summary>
    /// <param name="info">HeroInfo</param>
    public void OpenUI(HeroInfo info)
    {
        hInfo = info;

        // Unity calls OnEnable only when the object becomes active, so an already open panel calls
        // it directly so the red dots are recomputed for the new hero.
        if (cachedGameObject.activeSelf == false)
        {
            // 꺼져있으면 키고,
            cachedGameObject.SetActive(true);
        }
        else
        {
            // 켜져있으면 그냥 강제로 OnEnable 호출
            OnEnable();
        }

        // Runs after activation so that hInfo is already set for the tab checks.
        UpdateTabStates();
    }

    void OnEnable()
    {
        UpdateRedDot();
    }


    /// <summary>
    /// 현재 열려 있는 창을 최신 상태로 업데이트한다.
    /// 탭 잠금 상태도 변경한다.
    /// </summary>
    public void UpdateTabStates()
    {
        // Does nothing until OpenUI has supplied a hero.
        if (hInfo == null)
        {
            return;
        }

        if (UIHeroMngMain.IsVisit)
        {
            // 방문한 영웅일 경우.
            Tabs.ForceClickTab((int)ETabs.Info);
            Tabs.SetActiveTab((int)ETabs.Equipments, false);
            Tabs.SetActiveTab((int)ETabs.Growup, false);

            EquipSlots.OpenUI(hInfo);

            // When skill content is still locked in visit mode, the LockContent component on the
            // Skill tab's parent object is disabled.
            if (Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_HERO_Skill) == false)
            {
                var lockTarget = Tabs.TabSprites[(int)ETabs.Skill].cachedTransform.parent.gameObject.GetComponent<LockContent>();
                if (lockTarget != null)
                {
                    lockTarget.enabled = false;
                }
            }
        }
        else
        {
            // 일반일 경우
            // 성장 탭
            ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

            // True for any creature type other than Character or DeathKnight; such a hero has
            // Skill and Equipments blocked even when both contents are unlocked.
            bool bBlockTab = resCreature.Type != ResCreature.eType.Character && resCreature.Type != ResCreature.eType.DeathKnight;
            // 기물 인 경우
            // 스킬,장비 블락



            // 스킬 탭
            Tabs.BlockTab((int)ETabs.Skill, bBlockTab ||
                Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_HERO_Skill) == false);

            // 장비 탭
            Tabs.BlockTab((int)ETabs.Equipments, bBlockTab ||
                Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_HERO_Equip) == false);

            ETabs curTab = (ETabs)Tabs.CurrentTab;
            // A blocked hero cannot stay on Skill or Equipments, so the panel is moved to Info;
            // otherwise the current tab is reopened for the new hero.
            if (bBlockTab && (curTab == ETabs.Equipments || curTab == ETabs.Skill))
            {
                Tabs.ForceClickTab((int)ETabs.Info);
            }
            else
            {
                // 현재 열려 있는 창을 리프레시한다. 이미 열려 있는 창이라서 잠금 상태는 변경하진 않음.
                UpdateWindow();
            }

            // Undoes the hiding that visit mode applies, so switching back from a visited hero
            // shows these tabs again.
            Tabs.SetActiveTab((int)ETabs.Equipments, true);
            Tabs.SetActiveTab((int)ETabs.Growup, true);
        }
    }

    // 성장,스킬 호출
    public void UpdateRedDot()
    {
        if (hInfo == null)
        {
            return;
        }

        // Visit mode hides both dots; otherwise the growth dot shows when awakening, evolution or
        // a stat-mastery upgrade is possible, and the skill dot only for Character or DeathKnight
        // heroes with skillPoint above 0.
        if (UIHeroMngMain.IsVisit)
        {
            // 방문한 영웅일 경우.
            GrowUpRedDot.SetActive(false);
            SkillUpRedDot.SetActive(false);
        }
        else
        {
            // 일반일 경우
            ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

            // 성장 탭
            GrowUpRedDot.SetActive(hInfo.CanAwaken() || hInfo.CanEvolution() || GrowupInfo.CanUpgradeStatMastery(hInfo));

            // 스킬 탭
            SkillUpRedDot.SetActive((resCreature.Type == ResCreature.eType.Character || resCreature.Type == ResCreature.eType.DeathKnight) && hInfo.skillPoint > 0);
        }
    }

    /// <summary>
    /// UI를 닫는다.
    /// </summary>
    public void CloseUI()
    {
        // Only the sub-window of the current tab is closed here.
        switch ((ETabs)Tabs.CurrentTab)
        {
            case ETabs.Info:
                StateInfo.CloseUI();
                break;
            case ETabs.Skill:
                SkillInfo.CloseUI();
                break;
            case ETabs.Growup:
                GrowupInfo.CloseUI();
                break;
            case ETabs.Equipments:
                EquipInfo.CloseUI();
                break;
        }

        // 방문 Mode일 경우 장비에서 상세 정보를 선택 했을 때 필요한
        // 버튼이 해당 Script에 존재 하기 때문에 닫는다.
        if (UIHeroMngMain.IsVisit)
        {
            EquipInfo.CloseUI();
        }

        // Clears the line-drawing flag on StateInfo before the panel is hidden.
        StateInfo.bDrawLine = false;

        cachedGameObject.SetActive(false);
    }


    /// <summary>
    /// Equipments gives Equipments; Growup gives Model for Awake, Enchant or StatMastery and
    /// Consume for other growth types; Info and Skill give Model.
    /// </summary>
    public UIHeroMngMain.ESlotType GetSlotType()
    {
        var curTab = (ETabs)Tabs.CurrentTab;
        if (curTab == ETabs.Equipments)
        {
            return UIHeroMngMain.ESlotType.Equipments;
        }
        else if (curTab == ETabs.Growup &&
            (GrowupInfo.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Awake ||
            GrowupInfo.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Enchant
            || GrowupInfo.CurrentGrowType == UIHeroMngState_Growup.EGrowType.StatMastery))
        {
            return UIHeroMngMain.ESlotType.Model;
        }
        else if (curTab == ETabs.Growup || curTab == ETabs.Equipments)
        {
            return UIHeroMngMain.ESlotType.Consume;
        }
        else
        {
            return UIHeroMngMain.ESlotType.Model;
        }
    }



    /// <summary>
    /// Closes every sub-window except the current tab's, then opens the current one with hInfo.
    /// </summary>
    private void UpdateWindow()
    {
        ETabs curTab = (ETabs)Tabs.CurrentTab;

        if (curTab != ETabs.Info)
        {
            StateInfo.CloseUI();
        }

        if (curTab != ETabs.Skill)
        {
            SkillInfo.CloseUI();
        }


        if (curTab != ETabs.Growup)
        {
            GrowupInfo.CloseUI();

            // Whenever the current tab is not Growup and Growup's grow type is Awake, the hero
            // model and name info are reset from heroIndex, grade and DeathKnightLevel.
            if (GrowupInfo.CurrentGrowType == UIHeroMngState_Growup.EGrowType.Awake)
            {
                Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(hInfo.heroIndex);
                HeroMainUI.SetHeroNameInfo(hInfo.heroIndex, hInfo.grade, hInfo.DeathKnightLevel);
            }
        }

        if (curTab != ETabs.Equipments)
        {
            EquipInfo.CloseUI();
        }

        switch (curTab)
        {
            case ETabs.Info:
                StateInfo.OpenUI(hInfo);
                break;
            case ETabs.Skill:
                SkillInfo.OpneUI(hInfo);
                break;
            case ETabs.Growup:
                GrowupInfo.OpneUI(hInfo);
                break;
            case ETabs.Equipments:
                EquipInfo.OpneUI(hInfo);
                break;
        }

        // The main UI is notified only after the new sub-window has opened.
        HeroMainUI.CallbackUpdateStateTab();
    }

    /// <summary>
    /// ActiveEquipSlotNum, -1 by default, is passed unchanged to UpdateStatInfo and ResetSlot.
    /// </summary>
    public void Refresh(int ActiveEquipSlotNum = -1)
    {
        ETabs curTab = (ETabs)Tabs.CurrentTab;

        // 장비가 교체되었을 수도 있으니, 교체 된 슬롯을 리셋 시킴.
        if (curTab == ETabs.Info)
        {
            StateInfo.UpdateStatInfo(ActiveEquipSlotNum);
        }
        else if (curTab == ETabs.Equipments)
        {
            // 장비 옵션의 경우 예외 케이스 발생 가능성이 존재한다.
            EquipInfo.UpdateItemSetOption();
        }

        UIHeroMngMain.ESlotType slotType = GetSlotType();
        // GetSlotType returns Equipments only on the Equipments tab, so slots are reset only
        // there.
        if (slotType == UIHeroMngMain.ESlotType.Equipments)
        {
            EquipSlots.ResetSlot(ActiveEquipSlotNum);
        }
    }

    /// <summary>
    /// The index is not used; UpdateWindow reads Tabs.CurrentTab instead.
    /// </summary>
    public void OnSelectTab(int index)
    {
        UpdateWindow();
    }
}
