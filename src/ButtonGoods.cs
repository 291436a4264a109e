/*
 * Shows the account's amount of one consume type on a label with its icon. It also has a plus or
 * cart button that opens the matching shop page. For Key and BattleStone, CorSwitchFunc flips the
 * label every three seconds between the amount and a recharge countdown run by CorChargeTimeFunc.
 * UpdateGoodsValue stops the flip when it finds the amount at its maximum. The value and maxvalue
 * fields cache what the label shows, so unchanged refreshes are skipped. While enabled, the button
 * also refreshes when the shop popup reports that it closed.
 */
using UnityEngine;
using System.Collections;

public class ButtonGoods : MonoBehaviour
{
    public static readonly string PlusImage = "lobby_06";
    public static readonly string CartImage = "lobby_28";

    #region UnityEngine.MonoBehaviour Field

    protected GameObject mGo;

    #endregion
    #region UnityEngine.MonoBehaviour Property

    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
            {
                mGo = gameObject;
            }

            return mGo;
        }
    }

    #endregion

    public UISprite SpCost;
    public UILabel  LbCost;
    public UIButton BtPlus;
    public eConsumeType type;
    /// <summary>
    /// Cached amount and maximum last written to the label; -1 stands for "not yet written".
    /// </summary>
    int value = -1;
    int maxvalue = -1;
    /// <summary>
    /// True while the label shows the amount and false while it shows the countdown.
    /// UpdateGoodsValue does nothing while it is false.
    /// </summary>
    bool bShowValue;
    IEnumerator CorChargeTime;
    IEnumerator CorSwitch;

    void Awake()
    {
        // A type set in the Inspector is applied here. OnEnable, which runs after Awake on an
        // active object, calls SetData again.
        if (type != eConsumeType.None)
        {
            SetData(type);
        }
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means only enabled buttons refresh when
        // the shop closes.
        Popup_Shop.callbackClosed += UpdateGoodsValue;

        SetData(type);
    }

    void OnDisable()
    {
        Popup_Shop.callbackClosed -= UpdateGoodsValue;
    }

    public void SetData(eConsumeType InType)
    {
        type = InType;

        // None hides the button and returns before the loops below are touched.
        if (type == eConsumeType.None)
        {
            cachedGameObject.SetActive(false);
            return;
        }

        if (!cachedGameObject.activeSelf)
        {
            cachedGameObject.SetActive(true);
        }

        // Running loops are stopped first, so a new type does not keep the old type's flip or
        // countdown.
        if (CorSwitch != null)
        {
            StopCoroutine(CorSwitch);
        }

        CorSwitch = null;

        if (CorChargeTime != null)
        {
            StopCoroutine(CorChargeTime);
        }

        CorChargeTime = null;

        // Unity cannot start a coroutine on an inactive object, so the flip only starts when the
        // object is active in the hierarchy.
        if (cachedGameObject.activeInHierarchy)
        {
            if (type == eConsumeType.Key || type == eConsumeType.BattleStone)
            {
                StartCoroutine(CorSwitch = CorSwitchFunc());
            }
        }

        // Resetting value and bShowValue makes the amount show at once, even if the countdown was
        // on screen.
        value = -1;
        bShowValue = true;
        UpdateGoodsValue();

        SpCost.spriteName = Utility.Game.GetConsumeTypeOfSprite(type);

        UpdatePlusButton();
    }

    void UpdatePlusButton()
    {
        if (BtPlus == null)
        {
            return;
        }

        string szImage = string.Empty;
        switch (type)
        {
            case eConsumeType.Arenapoint:
            case eConsumeType.Raidpoint:
            case eConsumeType.Checkpoint:
                szImage = CartImage;
                break;
            case eConsumeType.Heart:
            case eConsumeType.Clearticket:
            case eConsumeType.HeroExpDrug:
                break;
            default:
                szImage = PlusImage;
                break;
        }

        if (string.IsNullOrEmpty(szImage))
        {
            if (BtPlus.cachedGameObject.activeSelf)
            {
                BtPlus.cachedGameObject.SetActive(false);
            }
        }
        else
        {
            if (!BtPlus.cachedGameObject.activeSelf)
            {
                BtPlus.cachedGameObject.SetActive(true);
            }

            BtPlus.normalSprite = szImage;
        }
    }

    public void UpdateGoodsValue()
    {
        if (!bShowValue)
        {
            return;
        }

        // Types not listed, such as Arcanum or AccountScore, read as 0. Only Heart, Key and
        // BattleStone have a maximum.
        int newValue = 0, newMaxValue = 0;
        switch (type)
        {
            case eConsumeType.Crystal:
                newValue = Singleton<AccountInfo>.instance.account.Crystal_Total;
                break;
            case eConsumeType.Gold:
                newValue = Singleton<AccountInfo>.instance.account.Gold;
                break;
            case eConsumeType.Arenapoint:
                newValue = Singleton<AccountInfo>.instance.account.Arenapoint;
                break;
            case eConsumeType.Raidpoint:
                newValue = Singleton<AccountInfo>.instance.account.Raidpoint;
                break;
            case eConsumeType.Checkpoint:
                newValue = Singleton<AccountInfo>.instance.account.Checkpoint;
                break;
            case eConsumeType.Heart:
                newMaxValue = Singleton<AccountInfo>.instance.account.HeartMax;
                newValue = Singleton<AccountInfo>.instance.account.Heart;
                break;
            case eConsumeType.Key:
                newMaxValue = Singleton<AccountInfo>.instance.account.GameKeyMax;
                newValue = Singleton<AccountInfo>.instance.account.GameKey;
                break;
            case eConsumeType.BattleStone:
                newMaxValue = Singleton<AccountInfo>.instance.account.BattleStoneMax;
                newValue = Singleton<AccountInfo>.instance.account.BattleStone;
                break;
            case eConsumeType.Clearticket:
                newValue = Singleton<AccountInfo>.instance.account.Clearticket;
                break;
            case eConsumeType.EnchantStone:
                newValue = Singleton<AccountInfo>.instance.account.EquipmentEnchantStone;
                break;
            case eConsumeType.HeroDungeonTicket:
                newValue = Singleton<AccountInfo>.instance.account.HeroDungeonTicket;
                break;
            case eConsumeType.HeroExpDrug:
                newValue = Singleton<AccountInfo>.instance.account.ExpPotion;
                break;
            case eConsumeType.EquipmentUnseal:
                newValue = Singleton<AccountInfo>.instance.account.EquipmentUnsealCount;
                break;
        }

        if (value == newValue && maxvalue == newMaxValue)
        {
            return;
        }

        value = newValue;
        maxvalue = newMaxValue;

        // A positive maximum selects the current/maximum format, for example 3 of 5 keys;
        // otherwise the plain money format is used.
        if (newMaxValue > 0)
        {
            LbCost.text = Utility.Game.GetCurSlashMaxFormat(newValue, newMaxValue);
        }
        else
        {
            LbCost.text = Utility.Game.GetMoneyFormatString(newValue);
        }

        bool bIsMax = false;

        // At 5 keys out of 5, the flip loop is stopped, so the label stays on the amount instead
        // of switching to a countdown that would only show MAX.
        if (type == eConsumeType.Key)
        {
            bIsMax = (Singleton<AccountInfo>.instance.account.GameKey >= Singleton<AccountInfo>.instance.account.GameKeyMax);
        }
        else if (type == eConsumeType.BattleStone)
        {
            bIsMax = (Singleton<AccountInfo>.instance.account.BattleStone >= Singleton<AccountInfo>.instance.account.BattleStoneMax);
        }

        if (bIsMax)
        {
            if (CorSwitch != null)
            {
                StopCoroutine(CorSwitch);
            }

            CorSwitch = null;
        }
    }

    public void SwitchGoodsValue(bool bEnabled)
    {
        // Enabling reruns SetData for the current type, which restarts the flip where it applies.
        if (bEnabled)
        {
            SetData(type);
        }
        else
        {
            if (CorChargeTime != null)
            {
                StopCoroutine(CorChargeTime);
            }

            CorChargeTime = null;

            if (CorSwitch != null)
            {
                StopCoroutine(CorSwitch);
            }

            CorSwitch = null;

            // Rewrites the cached amount but leaves bShowValue unchanged. If this runs during the
            // countdown phase, later parameterless refreshes return early until SetData runs
            // again.
            UpdateGoodsValue(value, maxvalue);
        }
    }

    IEnumerator CorSwitchFunc()
    {
        // One WaitForSeconds instance is reused for every three-second wait.
        WaitForSeconds delay = new WaitForSeconds(3.0f);

        while (true)
        {
            yield return delay;

            bShowValue = !bShowValue;

            // Each flip fades the label in from fully transparent over half a second.
            LbCost.alpha = 0.0f;
            TweenAlpha.Begin(LbCost.cachedGameObject, 0.5f, 1.0f);

            if (bShowValue)
            {
                if (CorChargeTime != null)
                {
                    StopCoroutine(CorChargeTime);
                }

                CorChargeTime = null;

                // Clearing the cache forces the amount to be written over the countdown text.
                value = -1;

                UpdateGoodsValue();
            }
            else
            {
                StartCoroutine(CorChargeTime = CorChargeTimeFunc());
            }
        }
    }

    IEnumerator CorChargeTimeFunc()
    {
        while (true)
        {
            bool bIsMax = false;

            // Only Key and BattleStone start this loop, so the else branch reads the BattleStone
            // values.
            if (type == eConsumeType.Key)
            {
                bIsMax = (Singleton<AccountInfo>.instance.account.GameKey >= Singleton<AccountInfo>.instance.account.GameKeyMax);
            }
            else
            {
                bIsMax = (Singleton<AccountInfo>.instance.account.BattleStone >= Singleton<AccountInfo>.instance.account.BattleStoneMax);
            }

            // At the maximum, the label shows the MAX text and the loop ends, clearing its own
            // handle.
            if (bIsMax)
            {
                LbCost.text = Utility.Game.stringMAX;
                CorChargeTime = null;
                yield break;
            }

            System.TimeSpan tsRemainTime = System.TimeSpan.Zero;

            if (type == eConsumeType.Key)
            {
                tsRemainTime = Singleton<AccountInfo>.instance.account.GameKeyTime.Subtract(AccountInfo.ServerTime);
            }
            else
            {
                tsRemainTime = Singleton<AccountInfo>.instance.account.BattleStoneTime.Subtract(AccountInfo.ServerTime);
            }


            // An overdue recharge shows zero instead of a negative time.
            if (tsRemainTime.TotalSeconds <= 0.0)
            {
                LbCost.text = Utility.Game.GetTimeFormat(0, 0);
            }
            else
            {
                // Minutes and Seconds are components of the TimeSpan, so hours are not passed: 1 h
                // 05 min 10 s passes 5 and 10.
                LbCost.text = Utility.Game.GetTimeFormat(tsRemainTime.Minutes, tsRemainTime.Seconds);
            }

            // The loop repeats after Utility.Game.WaitSeconds_1 and reads the account again each
            // time.
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    void OnClick()
    {
        // Types without a case show no tooltip.
        switch (type)
        {
            case eConsumeType.Crystal:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.CrystalDesc), 0, 4f);
                break;
            case eConsumeType.Gold:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.GoldDesc), 0, 4f);
                break;
            case eConsumeType.Key:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.KeyDesc), 0, 4f);
                break;
            case eConsumeType.BattleStone:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.BattleStoneDesc), 0, 4f);
                break;
            case eConsumeType.Arenapoint:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.ArenaPointDesc), 0, 4f);
                break;
            case eConsumeType.Raidpoint:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.GuildPointDesc), 0, 4f);
                break;
            case eConsumeType.Checkpoint:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.CheckPointDesc), 0, 4f);
                break;
            case eConsumeType.HeroDungeonTicket:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.HeroDGCoinDesc), 0, 4f);
                break;
            case eConsumeType.HeroExpDrug:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.HeroExpDrugDesc), 0, 4f);
                break;
            case eConsumeType.Clearticket:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.ClearticketDesc), 0, 4f);
                break;
            case eConsumeType.Heart:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.HeartDesc), 0, 4f);
                break;
            case eConsumeType.Arcanum:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.ArcanumDesc), 0, 4f);
                break;
            case eConsumeType.AccountScore:
                Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(type.ToString()), Localization.Get(LocKeys.AccountScoreDesc), 0, 4f);
                break;
        }
    }

    public void OnClick_Plus()
    {
        // Key and BattleStone open the Key_Max and Battlestone_Max items. Point currencies open
        // their own shop categories with no item, and unlisted types do nothing.
        switch (type)
        {
            case eConsumeType.Crystal:
                Popup_Shop.instance.OpenUI(ResItem.eType.Crystal, EShopMainCategory.Key, -1);
                break;
            case eConsumeType.Gold:
                Popup_Shop.instance.OpenUI(ResItem.eType.Gold, EShopMainCategory.Key, -1);
                break;
            case eConsumeType.Key:
                Popup_Shop.instance.OpenUI(ResItem.eType.Key_Max, EShopMainCategory.Key, -1);
                break;
            case eConsumeType.BattleStone:
                Popup_Shop.instance.OpenUI(ResItem.eType.Battlestone_Max, EShopMainCategory.Key, -1);
                break;
            case eConsumeType.Arenapoint:
                Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Arena, -1);
                break;
            case eConsumeType.Raidpoint:
                Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Guild, -1);
                break;
            case eConsumeType.Checkpoint:
                Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Apple, -1);
                break;
            case eConsumeType.HeroDungeonTicket:
                Popup_Shop.instance.OpenUI(ResItem.eType.HeroDungeonTicket, EShopMainCategory.Key, -1);
                break;
        }
    }

    /// <summary>
    /// Writes the given amount directly, ignoring bShowValue and the account. It updates the cache,
    /// so a later UpdateGoodsValue skips the write if the account matches these numbers.
    /// </summary>
    public void UpdateGoodsValue(int curValue, int MaxValue = 0)
    {
        value = curValue;
        maxvalue = MaxValue;

        if (MaxValue > 0)
        {
            LbCost.text = Utility.Game.GetCurSlashMaxFormat(curValue, MaxValue);
        }
        else
        {
            LbCost.text = Utility.Game.GetMoneyFormatString(curValue);
        }
    }
}
