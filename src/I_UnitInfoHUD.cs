/*
 * Pools battle HUD elements for units: floating damage and crowd-control texts, and a per-unit
 * panel with an HP bar, a level label and up to eight buff icons. Each manager reuses inactive
 * entries, grows its pool on demand, and ticks every entry from an endless coroutine, every 0.1
 * seconds for texts and every 0.2 seconds for panels. Panel positions follow their units every
 * frame in Update. Both element types are parented to a HUD panel that UnitInfoHUDManager.HUDPanel
 * creates lazily under the tagged UI camera and forgets when that manager is destroyed.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

//===============================================================================
public class UnitDamageHUDManager : Singleton<UnitDamageHUDManager>
{
    //===============================================================================
    public class UnitDamageHUD
    {
        public static readonly string PrefabName = "DamageText";
        public Unit Owner;                              //맞는유니트 대상
        public Transform cachedOwnerTrans;
        public bool bIsActive = false;
        /// <summary>
        /// Time.time when Set ran; Active counts same-unit texts started within the last 0.1
        /// seconds to stack new ones.
        /// </summary>
        public float ActiveTime = 0;
        GameObject cachedGameObject;
        Transform cachedTransform;
        DamageTextController damageTextController;
        CCTextController ccTextController;

        public UnitDamageHUD()
        {
            // Each entry owns one instance of the DamageText prefab, parented under the shared HUD
            // panel and kept inactive until used.
            cachedGameObject = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, PrefabName)) as GameObject;
            cachedTransform = cachedGameObject.transform;
            cachedOwnerTrans = null;
            damageTextController = cachedGameObject.GetComponent<DamageTextController>();
            ccTextController = cachedGameObject.GetComponent<CCTextController>();

            cachedTransform.parent = UnitInfoHUDManager.HUDPanel;
            cachedTransform.localScale = Vector3.one;
            cachedGameObject.SetActive(false);
        }

        public void Set(Unit ut, float fAmount, UDH_Type InType, bool InCritical, bool InSkill, Unit.ECrowdControl cc, float fHeight = 0.0f,
            Transform utTrans = null)
        {
            Owner = ut;
            cachedOwnerTrans = utTrans;
            ActiveTime = Time.time;
            // fHeight is the stacking offset from Active; with two recent texts on the same unit
            // it is 40, so AddHeight becomes 20 - 40 = -20.
            damageTextController.AddHeight = 20.0f - fHeight;
            bIsActive = true;

            // Exactly one controller is enabled: the crowd-control one for crowd control or
            // Resist, the same one for Etc, and the damage one for every other type. Return is
            // passed as the finish callback that frees the entry.
            if (cc != Unit.ECrowdControl.None || InType == UDH_Type.Resist)
            {
                ccTextController.enabled = true;
                damageTextController.enabled = false;
                ccTextController.Play(ut, fAmount, InType, InCritical, InSkill, cc, Return);
            }
            else if (InType == UDH_Type.Etc)
            {
                ccTextController.enabled = true;
                damageTextController.enabled = false;
                ccTextController.Play(ut, utTrans, fAmount, fHeight, Return);
            }
            else
            {
                ccTextController.enabled = false;
                damageTextController.enabled = true;
                damageTextController.Play(ut, fAmount, InType, InCritical, InSkill, cc, Return);
            }
        }

        public void Tick()
        {
            // Only the controller enabled in Set is ticked.
            if (bIsActive == false) return;

            if(damageTextController.enabled)
                damageTextController.Tick();

            if (ccTextController.enabled)
                ccTextController.Tick();
        }

        public delegate void onFinishedTextEffect();
        /// <summary>
        /// Hides the object and clears the owner and flag, so both Active overloads see the slot as
        /// free.
        /// </summary>
        public void Return()
        {
            bIsActive = false;
            Owner = null;
            cachedOwnerTrans = null;
            cachedGameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Zero unless Init has set it before Start; Start pre-creates that many entries.
    /// </summary>
    int InitCount = 0;
    List<UnitDamageHUD> Pool = new List<UnitDamageHUD>();

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < InitCount; i++)
        {
            Pool.Add(new UnitDamageHUD());
        }

        StartCoroutine(StartManager());
    }

    IEnumerator StartManager()
    {
        while (true)
        {
            Tick();
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void Dummy() { }

    public override void Init()
    {
        InitCount = 15;
    }

    public enum UDH_Type
    {
        Attack,         // 공격
        Damage,         // 스킬에 의한 일반 데미지
        CCDamage,       // 스킬에 의한 CC 추가 데미지
        Heal,           // 힐 
        Miss,           // 회피에 의한 미스
        Evasion,        // 상대 스킬에 의한 미스
        Resist,         // 저항
        CCAddDamage,    // 상대의 CC에 의한 추가데미지
        Etc
    }
    public void Active(Unit ut, float fAmount, UDH_Type InType, bool bIsCritical = false, bool bIsSkill = false, Unit.ECrowdControl cc = Unit.ECrowdControl.None)
    {
        // Does nothing when the damage-text setting is off.
        if(ConfigManager.instance.GetWantedBool(ConfigType.CT_ShowDamageText) == false)
        {
            return;
        }

        // Counts this unit's texts started less than 0.1 seconds ago. Each one adds 20 to the
        // height passed to Set, so rapid hits stack instead of overlapping.
        int ActiveCount = 0;
        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].bIsActive == false) continue;
            if (Pool[i].Owner != ut) continue;

            float fFinTime = 0.1f;
            if ((Pool[i].ActiveTime + fFinTime) > Time.time)
            {
                ActiveCount++;
            }
        }

        // The first inactive entry is used; if none is free, a new entry is appended and set with
        // height 0.
        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].bIsActive == true) continue;
            
            Pool[i].Set(ut, fAmount, InType, bIsCritical, bIsSkill, cc, 20 * ActiveCount);
            return;
        }

        Pool.Add(new UnitDamageHUD());
        Pool[Pool.Count - 1].Set(ut, fAmount, InType, bIsCritical, bIsSkill, cc, 0);
    }

    /// <summary>
    /// Shows an Etc text at the given transform with a caller-supplied extra height; it skips the
    /// damage-text setting and the stacking count.
    /// </summary>
    public void Active(Unit ut, Transform utTrans, float fAmount, float fAddHeight = 0f)
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].bIsActive == true) continue;

            Pool[i].Set(ut, fAmount, UDH_Type.Etc, false, false, Unit.ECrowdControl.None, fAddHeight, utTrans);
            return;
        }

        Pool.Add(new UnitDamageHUD());
        Pool[Pool.Count - 1].Set(ut, fAmount, UDH_Type.Etc, false, false, Unit.ECrowdControl.None, fAddHeight, utTrans);
    }

    void Tick()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            Pool[i].Tick();
        }
    }
}
//===============================================================================
public class UnitInfoHUD
{
    /// <summary>
    /// Number of buff icon slots, looked up as prefab children named Buff1 through Buff8.
    /// </summary>
    private const int BufferViewCount = 8;

    public Unit Owner = null;
    GameObject Panel_Object;
    UISprite Panel;
    UISprite HPBar;
    UISprite[] Buffer;
    UILabel[] BufferOverlap;
    UILabel LbLevel;
    UISprite SpLevelBG;

    Transform cachedTransform;
    /// <summary>
    /// Time.time at which Tick returns the panel; Set and ExtendTime push it Unit.Time_Disappear
    /// ahead.
    /// </summary>
    public float EndTime = 0;
    public bool bIsActive = false;

    public class StringKey
    {
        public static readonly string BufferFormat = "Buff{0}";
        public static readonly string HPBar = "HPBar";
        public static readonly string LB_Level = "LB_Level";
        public static readonly string PrefabsName = "Panel_UnitInfo";
    }

    public UnitInfoHUD()
    {
        // Children are found by name, so the prefab needs HPBar, LB_Level with a sprite beneath
        // it, and Buff1 to Buff8, each with a label beneath it.
        Panel_Object = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, StringKey.PrefabsName)) as GameObject;
        cachedTransform = Panel_Object.transform;
        cachedTransform.parent = UnitInfoHUDManager.HUDPanel;
        cachedTransform.localScale = Vector3.one;
        Panel = Panel_Object.GetComponent<UISprite>();

        HPBar = Panel_Object.transform.FindChild(StringKey.HPBar).GetComponent<UISprite>();
        LbLevel = Panel_Object.transform.FindChild(StringKey.LB_Level).GetComponent<UILabel>();
        SpLevelBG = LbLevel.GetComponentInChildren<UISprite>();
        Buffer = new UISprite[BufferViewCount];
        BufferOverlap = new UILabel[BufferViewCount];
        for (int i = 0; i < BufferViewCount; i++)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat(StringKey.BufferFormat, i+1);
            GameObject buff = Panel_Object.transform.FindChild(stringBuilder.ToString()).gameObject;
            Buffer[i] = buff.GetComponent<UISprite>();
            BufferOverlap[i] = buff.GetComponentInChildren<UILabel>();
        }

        Panel_Object.SetActive(false);
    }

    private static readonly string AllyHp = "ui_slot_b_hp1";
    private static readonly string EnemyHp = "ui_slot_b_hp2";
    private static readonly string LevelBG = "ui_slot_";
    /// <summary>
    /// Static builder shared by every panel; each use resets its length first.
    /// </summary>
    private static StringBuilder stringBuilder = new StringBuilder();

    public void ExtendTime()
    {
        // Ownerless or dead panels are not extended, so they still time out.
        if(Owner == null || Owner.isDied == true)
        {
            return;
        }

        EndTime = Time.time + Unit.Time_Disappear;
    }

    public void Set(Unit ut, bool bShowBuffIcon = true)
    {
        Owner = ut;
        bIsActive = true;
        Panel_Object.SetActive(true);
        EndTime = Time.time + Unit.Time_Disappear;

        stringBuilder.Length = 0;

        // Real team index 0 gets the ally bar sprite, and any other index gets the enemy one.
        if(ut.GetRealTeamIndex() == 0)
        {
            HPBar.spriteName = AllyHp;
        }
        else
        {
            HPBar.spriteName = EnemyHp;
        }

        stringBuilder.Length = 0;
        stringBuilder.Append(Owner.heroInfo.level);
        LbLevel.text = stringBuilder.ToString();

        stringBuilder.Length = 0;
        // The level background sprite name is "ui_slot_" followed by the name of the race enum
        // value.
        stringBuilder.Append(LevelBG);
        stringBuilder.Append(ut.res_Creature.Race.ToString());
        SpLevelBG.spriteName = stringBuilder.ToString();

        stringBuilder.Length = 0;

        if(bShowBuffIcon == false)
        {
            HideBuffIcon();
        }

        // Runs one Tick and positions the panel right away instead of waiting for the next manager
        // tick or frame.
        Tick();
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (bIsActive == false) return;

        // Passes both the feet and a point 1.5 unit heights above them to WorldToNGUIPoint, whose
        // result becomes the panel's local position.
        Vector3 WorldPos = Owner.GetFeetPosition();
        Vector3 UnitHeadPos = WorldPos;
        UnitHeadPos.y += Owner.GetHeight() * 1.5f;
        Vector3 VectorUI = Utility.Screen.WorldToNGUIPoint(WorldPos, UnitHeadPos);

        Panel_Object.transform.localPosition = VectorUI;
    }

    public void HideBuffIcon()
    {
        for (int i = 0; i < BufferViewCount; i++)
        {
            Buffer[i].gameObject.SetActive(false);
        }
    }

    public void ShowBuffIcon()
    {
        if (Owner == null) return;

        // iCountIndex is the next free icon slot. Buffs the owner should not display are skipped,
        // and filling stops after eight.
        int iCountIndex = 0;
        for (int i = 0; i < Owner.Buffer.Count; i++)
        {
            if(Owner.Buffer[i].IsShowBuffIcon(Owner) == false)
            {
                continue;
            }

            if (Buffer[iCountIndex].gameObject.activeSelf == false)
            {
                Buffer[iCountIndex].gameObject.SetActive(true);
            }

            int overlapCount = Owner.Buffer[i].GetOverlapCount(Owner);
            GameObject overlapObj = BufferOverlap[iCountIndex].gameObject;
            // The stack count label appears only for counts above 1.
            if(overlapCount > 1)
            {
                if(overlapObj.activeSelf == false)
                {
                    overlapObj.SetActive(true);
                }

                BufferOverlap[iCountIndex].text = overlapCount.ToString();
            }
            else
            {
                if (overlapObj.activeSelf == true)
                {
                    overlapObj.SetActive(false);
                }
            }

            Buffer[iCountIndex].spriteName = Owner.Buffer[i].Res_Skill.IconName;
            iCountIndex++;
            if (iCountIndex >= BufferViewCount) break;
        }

        // Slots after the last filled one are hidden, so icons of ended buffs disappear.
        for (int i = iCountIndex; i < BufferViewCount; i++)
        {
            if (Buffer[i].gameObject.activeSelf == true)
                Buffer[i].gameObject.SetActive(false);
        }
    }

    public void Tick()
    {
        if (bIsActive == false) return;

        HPBar.fillAmount = (float)(Owner.GetHP() / Owner.GetMaxHP());

        if(UnitInfoHUDManager.instance.bIsShowBuffIcon == true)
            ShowBuffIcon();

        // Past EndTime the panel is returned. Otherwise alpha follows the time left, capped at 1,
        // so 0.4 seconds left gives 0.4, unless the manager is hiding all panels, which sets alpha
        // to 0.
        if (Time.time > EndTime)
        {
            Return();
        }
        else
        {
            if(UnitInfoHUDManager.instance.isHidden == true)
            {
                Panel.alpha = 0.0f;
            }
            else
            {
                float falpha = Mathf.Min(1, EndTime - Time.time);
                Panel.alpha = falpha;
            }
        }
    }

    public void Return()
    {
        bIsActive = false;
        EndTime = 0;
        Owner = null;
        Panel_Object.SetActive(false);
        HideBuffIcon();
    }
}
public class UnitInfoHUDManager : Singleton<UnitInfoHUDManager>
{
    float HeightScale = 0.0f;
    protected static Transform TrHUDPanel = null;
    int InitCount = 0;
    List<UnitInfoHUD> Pool = new List<UnitInfoHUD>();
    bool bIsHidden = false;
    bool bIsStarted = false;

    // 인포 HUD 출력여부를 결정한다.
    public bool bIsShowBuffIcon = true;

    private static readonly string strKey_HUDPanel = "HUDPanel";
    public static Transform HUDPanel
    {
        get
        {
            if (TrHUDPanel == null)
            {
                // Creates the panel only when an object tagged as the UI camera exists; otherwise
                // it returns null and tries again on the next access. The new panel gets depth 10
                // and an identity local transform.
                GameObject ObjectUICamera = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
                if (ObjectUICamera != null)
                {
                    GameObject obj = new GameObject(strKey_HUDPanel);
                    obj.AddComponent<UIPanel>().depth = 10;
                    obj.transform.parent = ObjectUICamera.transform;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.identity;
                    obj.transform.localScale = Vector3.one;
                    obj.layer = 5;

                    TrHUDPanel = obj.transform;
                }
            }

            return TrHUDPanel;
        }
    }

    public bool isHidden
    {
        get
        {
            return bIsHidden;
        }
        set
        {
            bIsHidden = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < InitCount; i++)
        {
            Pool.Add(new UnitInfoHUD());
        }

        StartCoroutine(StartManager());
        bIsStarted = true;
    }

    IEnumerator StartManager()
    {
        while (true)
        {
            Tick();
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void Dummy() { }

    public override void Init()
    {
        InitCount = 10;
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
        // Clearing the static lets a later manager build a fresh HUD panel.
        TrHUDPanel = null;
    }

    public void SetShowBuffIcon(bool b)
    {
        bIsShowBuffIcon = b;

        // Turning icons on fills them at once instead of waiting for the next tick.
        if (bIsShowBuffIcon == false)
        {
            for (int i = 0; i < Pool.Count; i++)
            {
                Pool[i].HideBuffIcon();
            }
        }
        else
        {
            for (int i = 0; i < Pool.Count; i++)
            {
                Pool[i].ShowBuffIcon();
            }
        }
    }

    public void DeActive(Unit ut)
    {
        // Ignored until Start has built the pool and begun ticking.
        if (bIsStarted == false) return;

        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].Owner == ut)
            {
                Pool[i].Return();
                return;
            }
        }
    }

    public void Active(Unit ut)
    {
        if(bIsStarted == false)
        {
            return;
        }

        if (ut == null)
            return;

        // Dead or not-yet-spawned units get no panel.
        if(ut.isDied || !ut.isSpawn)
        {
            return;
        }

        // A panel this unit already owns is refreshed, which resets its timer, instead of taking a
        // second one. Otherwise the first inactive panel is used, and only then does the pool
        // grow.
        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].Owner == ut)
            {
                Pool[i].Set(ut, bIsShowBuffIcon);
                return;
            }
        }

        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].bIsActive == true) continue;
            Pool[i].Set(ut, bIsShowBuffIcon);
            return;
        }

        Pool.Add(new UnitInfoHUD());
        Pool[Pool.Count - 1].Set(ut, bIsShowBuffIcon);
    }

    public void AllActiveCurrentAreaUnits()
    {
        if(GameController.gc == null)
        {
            return;
        }

        for(int i = 0; i < GameController.gc.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GameController.gc.GetCurrentAreaUnit(i);
            Active(ut);
        }
    }

    void Tick()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            // With the always-show setting on, each tick pushes EndTime forward for living owners
            // so their panels do not expire.
            if(ConfigManager.instance.GetWantedBool(ConfigType.CT_AlwaysHPBar) == true)
            {
                Pool[i].ExtendTime();
            }
            Pool[i].Tick();
        }
    }

    /// <summary>
    /// Positions update every frame, while HP, buffs and expiry update only in the 0.2-second Tick.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            Pool[i].UpdatePosition();
        }
    }
}
