/*
 * A popup that lets the player pick Kabbalah slots and reset their skills for a crystal cost.
 * OpenPopup shows one checkbox per usable slot and wires each to ChangedCheckBox. ChangedCheckBox
 * packs the toggled boxes into the resetSlot bitmask and enables the reset button only when at
 * least one is set. On confirm, the CloseWindow override checks the crystal balance and whether
 * the chosen slots hold any skills. Only then does it pass the mask to resetDele before the base
 * close.
 */
using UnityEngine;

public class Popup_KabbalahSkillReset : Singleton_AssetUI<Popup_KabbalahSkillReset>
{
    public UISprite SpConsumeIcon;
    public UILabel LbCount;
    public UILabel LbTitle;
    public UILabel LbDesc;
    public SimpleCheckToggle[] CheckBox;
    public UIButton BtSkillReset;
    public UIGrid Grid;

    [HideInInspector]
    public delegate void KabbalahResetDelegate(int slotNum);
    public KabbalahResetDelegate resetDele;

    private int resetSlot;

    public void OpenPopup(KabbalahResetDelegate inResetDele)
    {
        // When the account has more slots than there are checkboxes, the popup is not opened at
        // all.
        if (Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount > CheckBox.Length)
            return;

        // The visible box count is the smaller of the account's slot count and
        // kabbalahEnableSlotMax. For example, 3 slots with a max of 5 shows boxes 0 to 2.
        var diffLevel = Mathf.Min(Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount, NetDataManager.kabbalahEnableSlotMax);
        for (int i = 0; i < CheckBox.Length; i++)
        {
            if (i < diffLevel)
            {
                CheckBox[i].gameObject.SetActive(true);
                var lbName = CheckBox[i].GetComponentInChildren<UILabel>();
                if (lbName != null)
                    lbName.text = Singleton<AccountInfo>.instance.Kabbalah.GetName(i);
            }
            else
            {
                CheckBox[i].gameObject.SetActive(false);
            }
        }

        LbTitle.text = Localization.Get(LocKeys.LOC_SkillReset);
        LbDesc.text = Localization.Get(LocKeys.Msg_KabbalahSkillResetAll);

        resetDele = inResetDele;

        SpConsumeIcon.spriteName = Utility.Game.GetConsumeTypeOfSprite(eConsumeType.Crystal);

        Utility.Game.sharedSB.Length = 0;
        // N0 prints the cost with no decimals and with group separators, such as 1500 as "1,500".
        Utility.Game.sharedSB.AppendFormat("{0:N0}", ResKabbalah.ResetCrystal);
        LbCount.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;


        for (int i = 0; i < CheckBox.Length; i++)
        {
            CheckBox[i].ChangedCallback = ChangedCheckBox;
        }

        // The button stays disabled until a checkbox change produces a non-zero mask.
        BtSkillReset.isEnabled = false;

        Grid.repositionNow = true;

        OpenWindow();
    }

    void ChangedCheckBox(GameObject Target, bool isToggled)
    {
        resetSlot = 0;
        for (int i = 0; i < CheckBox.Length; i++)
        {
            // Each toggled box i adds bit i. Boxes 0 and 2 give 1 + 4 = 5. Masking with 0x1f keeps
            // the shift within 0..31.
            if (CheckBox[i].isToggle)
                resetSlot += (1 << (i & 0x1f));
        }

        if (resetSlot > 0)
            BtSkillReset.isEnabled = true;
        else
            BtSkillReset.isEnabled = false;
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        if (bConfirm && resetSlot > 0)
        {
            // When crystals are short, the popup closes with no confirm flag and the delegate is
            // not called.
            if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Crystal, ResKabbalah.ResetCrystal))
            {
                CloseWindow();
                return;
            }
            else
            {
                var exitSkillSlot = false;
                for (int slot = 0; slot < Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount; slot++)
                {
                    if ((resetSlot & (1 << (slot & 0x1f))) == 0)
                        continue;

                    var skillDict = Singleton<AccountInfo>.instance.Kabbalah.SelectKabbalahDictionary(slot);

                    if (skillDict != null && skillDict.Count > 0)
                    {
                        exitSkillSlot = false;
                        break;
                    }

                    // The flag ends true only if every selected slot reached has no skills. For
                    // mask 5, an empty slot 0 sets it true, but skills in slot 2 reset it to false
                    // and stop the loop.
                    exitSkillSlot = true;
                }

                // 초기화할 IndrasNet에 스킬이 없을때.
                if (exitSkillSlot == true)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, Localization.Get(LocKeys.Msg_DontHaveKabbalahSkill));
                    CloseWindow();
                    return;
                }
            }

            // The delegate receives the bitmask, not a single slot index, and it runs before the
            // base close.
            if (resetDele != null)
                resetDele(resetSlot);
        }

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }

    public void OnClickConfirm()
    {
        CloseWindow(true);
    }

    public void OnClickCancel()
    {
        CloseWindow();
    }
}
