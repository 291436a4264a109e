/*
 * Shows a sale mark over a cost label when a global buff changes that cost, and stores the buffed
 * number in AppliedValue. A caller sets the buff class, base value and overlap count through
 * SetOriginalValue or SetOriginalValue_BattleResult. Both pick a display style and run
 * ChangedBuffSate at once. The same refresh also runs on enable and on each
 * AccountInfo.ChangeGlobalBuffNoti event. ChangedBuffSate reads the current buff value, creates
 * the mark prefab on first need, writes the mark text through UpdateUIMarkDesc, and then rewrites
 * LbCost through UpdateCostLabel.
 */
using UnityEngine;

public class GlobalBuffMark : MonoBehaviour
{
    /// <summary>
    /// Chooses the mark text and the cost format: Key prints the cost in the multiplier format, and
    /// BattleResult names the reward kind instead of Increase or Discount.
    /// </summary>
    private enum eDisplayType
    {
        None = 0,
        Normal,
        Key,
        BattleResult,
    }

    eDisplayType DisplayType = eDisplayType.None;

    protected GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }

    public static readonly string prefab_SaleMark = "UISaleMark";

    public ResGlobalBuff.eClass BuffType = ResGlobalBuff.eClass.None;

    public UILabel LbCost;

    /// <summary>
    /// The mark child is created by CreateMark the first time a nonzero buff is shown while the
    /// object is active in the hierarchy, and LbBuff is its first UILabel; both stay null until
    /// then.
    /// </summary>
    GameObject mark;
    UILabel LbBuff;

    /// <summary>
    /// Base value that every AppliedValue computation starts from; iOverlapCount multiplies the
    /// rounded result and defaults to 1, which leaves it unchanged.
    /// </summary>
    float fOriginalValue = 0f;

    [HideInInspector]
    public int AppliedValue = 0;

    int iOverlapCount = 1;

    public void SetOriginalValue(ResGlobalBuff.eClass buffClass, float OriginalValue, int iOverlap = 1)
    {
        // The six key and ticket decrease classes get the Key style; every other class, None
        // included, gets Normal.
        if (buffClass == ResGlobalBuff.eClass.Storykey_Dec || buffClass == ResGlobalBuff.eClass.Signkey_Dec
            || buffClass == ResGlobalBuff.eClass.Treasurekey_Dec || buffClass == ResGlobalBuff.eClass.Gigantickey_Dec
            || buffClass == ResGlobalBuff.eClass.Heroticket_Dec || buffClass == ResGlobalBuff.eClass.Secretkey_Dec)
        {
            DisplayType = eDisplayType.Key;
        }
        else
        {
            DisplayType = eDisplayType.Normal;
        }

        BuffType = buffClass;
        fOriginalValue = OriginalValue;

        iOverlapCount = iOverlap;

        ChangedBuffSate();
    }

    public void SetOriginalValue_BattleResult(ResGlobalBuff.eClass buffClass, float OriginalValue, int iOverlap = 1)
    {
        DisplayType = eDisplayType.BattleResult;

        BuffType = buffClass;
        fOriginalValue = OriginalValue;

        iOverlapCount = iOverlap;

        ChangedBuffSate();
    }

    public void DisableMark()
    {
        cachedGameObject.SetActive(false);
        // With no buff, AppliedValue is the base rounded half away from zero and then multiplied,
        // so base 2.5 with overlap 2 gives 3 × 2 = 6, not 5.
        AppliedValue = (int)System.Math.Round(fOriginalValue, System.MidpointRounding.AwayFromZero) * iOverlapCount;
    }

    void Awake()
    {
        // Subscribes for the lifetime of the object so that changes to global buffs refresh the mark
        // even while it is hidden; OnDestroy unsubscribes again.
        AccountInfo.ChangeGlobalBuffNoti += ChangedBuffSate;
    }

    void OnEnable()
    {
        ChangedBuffSate();
    }

    void OnDestroy()
    {
        AccountInfo.ChangeGlobalBuffNoti -= ChangedBuffSate;
    }

    public void ChangedBuffSate()
    {
        // Class None hides the whole object, not just the mark, but still refreshes the cost label
        // so it shows the unbuffed value.
        if (BuffType == ResGlobalBuff.eClass.None)
        {
            DisableMark();
            UpdateCostLabel();
            return;
        }

        // A zero buff or class None may have hidden the object earlier; when this call turns it
        // back on, Unity can run OnEnable, which calls this method again before the rest of this
        // run.
        cachedGameObject.SetActive(true);

        bool IsFixedValue = ResGlobalBuff.bIsFixValueClass(BuffType);

        float BuffValue = Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(BuffType);

        if (BuffValue != 0f)
        {
            // When a parent is inactive the method returns here, leaving AppliedValue and LbCost
            // as they were; OnEnable refreshes them once the object becomes active in the
            // hierarchy.
            if (!cachedGameObject.activeInHierarchy)
                return;

            if (null == mark)
                CreateMark();
            mark.SetActive(true);

            UpdateUIMarkDesc(IsFixedValue, BuffValue);


            // Percent classes scale the base, and fixed classes add to it and are clamped at zero.
            // Base 100 with buff -0.2 gives 80, and base 3 with fixed buff -5 gives 0. The result
            // is rounded before the overlap multiply, so 80 with overlap 2 becomes 160.
            float AppliedTempValue = !IsFixedValue ? fOriginalValue + (fOriginalValue * BuffValue) : Mathf.Max(0, fOriginalValue + BuffValue);

            AppliedValue = (int)System.Math.Round (AppliedTempValue, System.MidpointRounding.AwayFromZero) * iOverlapCount;            
        }
        else
        {
            DisableMark();
        }

        UpdateCostLabel();
    }

    void UpdateUIMarkDesc(bool IsFixedValue, float BuffValue)
    {
        // Builds the text in the shared StringBuilder, emptying it before and after so the next
        // user of the buffer starts from nothing.
        Utility.Game.sharedSB.Length = 0;

        Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocTotal));
        Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
        // Fixed buffs print the signed raw value; percent buffs print only the magnitude, so -0.2
        // becomes 20%, and the direction comes from the Increase or Discount word appended below.
        Utility.Game.sharedSB.Append(IsFixedValue ? BuffValue.ToString() : Mathf.Abs(BuffValue).ToString("0%"));
        Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
       if (DisplayType == eDisplayType.BattleResult)
        {
            // Only these four classes append a reward name; any other class ends the text after
            // the value and a space.
            switch (BuffType)
            {
                case ResGlobalBuff.eClass.Goldget_up: Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Buff_ResultGold)); break;
                case ResGlobalBuff.eClass.Heroexp_up: Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Buff_ResultExp)); break;
                case ResGlobalBuff.eClass.Spellget_up: Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Buff_ResultTakeSpell)); break;
                case ResGlobalBuff.eClass.Giganticboss_up: Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Buff_ResultBigBoss)); break;
            }
        }
        else
        {
            Utility.Game.sharedSB.Append(BuffValue > 0 ? Localization.Get(LocKeys.Increase) : Localization.Get(LocKeys.Discount));
        }
        
        LbBuff.text = Utility.Game.sharedSB.ToString();

        Utility.Game.sharedSB.Length = 0;
    }

    void UpdateCostLabel()
    {
        if (null != LbCost)
        {
            switch (DisplayType)
            {
                // The Key style uses the shared multiplier format; the other styles print the
                // value with thousands separators.
                case eDisplayType.Key : LbCost.text = Utility.Game.GetMultiPlyValueFormat(this.AppliedValue); break;
                default : LbCost.text = AppliedValue.ToString("N0"); break;
            }
        }
    }

    void CreateMark()
    {
        // The instance is parented under this object with zero position, identity rotation and
        // unit scale, so it sits at this object's origin.
        mark = Object.Instantiate(GetPrefab_UISaleMark()) as GameObject;
        Transform mTransform = mark.transform;
        mTransform.parent = transform;
        mTransform.localPosition = Vector3.zero;
        mTransform.localRotation = Quaternion.identity;
        mTransform.localScale = Vector3.one;

        LbBuff = mark.GetComponentInChildren<UILabel>();
    }

    public static Object GetPrefab_UISaleMark()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, prefab_SaleMark, ResourceManager.StringKeys.ext);
    }
}
