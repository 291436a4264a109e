/*
 * Energy-saving on/off setting drawn with two indicator objects. On enable it reads the stored
 * value and applies it to CheckOn and CheckOff one frame later. Turning it on goes through a
 * confirm popup; accepting sets every scroll bar in EnergyTargets to 0 and marks the setting on.
 * Callback_ChangedTarget switches it off whenever it is called while on. The base class saves the
 * CheckOn state as "1" or "0" on disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIConfig_CheckBoxItem_Energy : UIConfig_Item
{
    [SerializeField]
    private UIConfig_ScrollBarItem[] EnergyTargets;
    [SerializeField]
    private GameObject CheckOn;
    [SerializeField]
    private GameObject CheckOff;

    public override string value
    {
        get
        {
            // Without CheckOn, the setting reports off.
            if (CheckOn != null)
                return CheckOn.activeSelf ? string_one : string_zero;
            else
                return string_zero;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        bool isActive = int.Parse(ConfigManager.instance.GetWantedValue(configType)) == 1 ? true : false;

        // The indicators are set one frame later, through the coroutine, not during OnEnable.
        StartCoroutine( WaitFrameForInit(isActive) );
    }

    IEnumerator WaitFrameForInit(bool bCheck)
    {
        yield return null;
        CheckOn.SetActive(bCheck);
        CheckOff.SetActive(!bCheck);
    }

    public void OnClick_On()
    {
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Callback_MessageBox, Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.ApplyEnergy_Restart), null, null, false);
        
    }

    private void Callback_MessageBox(bool bResult)
    {
        if (bResult)
        {
            ChangeLowerEnergy();
            CheckOn.SetActive(true);
            CheckOff.SetActive(false);
        }
    }

    public void OnClick_Off()
    {
        CheckOn.SetActive(false);
        CheckOff.SetActive(true);
    }

    private void ChangeLowerEnergy()
    {
        if (EnergyTargets == null)
            return;


        for (int i = 0; i < EnergyTargets.Length; i++)
        {
            // Each target scroll bar is moved to 0.
            EnergyTargets[i].scrollBar.value = 0f;
        }
    }

    public void Callback_ChangedTarget()
    {
        // Acts only while on, so calls made while off change nothing.
        if (CheckOn.activeSelf)
            OnClick_Off();
    }
}
