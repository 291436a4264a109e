/*
 * Adds reveal effects to the bonus-option display. A slot's marker stays visible while the option
 * is NONE or PREVIEW_GRADE, and it is hidden once a real option is present. AnimSetData records
 * which markers were visible, applies SetData, then plays effects for each marker that went from
 * visible to hidden. OnEnable turns every open effect off again.
 */
using UnityEngine;

public class UIEquipBonusOptions_Anim : UIEquipBonusOptions {
    [SerializeField]
    GameObject[] Fx_Opens;

    bool[] OldPointActive;

    void Awake()
    {
        // Sized to SpPoint, since AnimSetData snapshots one flag per marker.
        OldPointActive = new bool[SpPoint.Length];
    }

    void OnEnable()
    {
        for( int i=0; i<Fx_Opens.Length; i++ )
            Fx_Opens[i].SetActive( false );
    }

    public override void SetData(EquipmentInfo eInfo)
    {
        Utility.Game.sharedSB.Length = 0;

        for (int i = 0; i < EquipmentInfo.NumBonusOption; i++)
        {
            bool b_MarkActive = false;

            EquipmentOptionInfo bonusOption = eInfo.GetBonusOption(i);

            eITEMOPTION option = bonusOption.option;
            int Grade = 0;

            if (option == eITEMOPTION.PREVIEW_GRADE)
            {
                Grade = (int)bonusOption.value;
                // Unlike the base class, this override writes the labels without a null check, so
                // LbDisplayBonusOptions must be filled for every slot.
                LbDisplayBonusOptions[i].text = string.Empty;
            }
            else if (option != eITEMOPTION.NONE)
            {
                b_MarkActive = true;

                float value = bonusOption.value;
                LbDisplayBonusOptions[i].text = Utility.Game.GetDisplayItemOptionValue(option, value);
                Grade = Singleton<ResourceManager>.instance.GetBonusGrade(option, value);
                LbDisplayBonusOptions[i].color = Utility.ColorTable.GetItemBonusOptionColor(Grade);
            }
            else
                LbDisplayBonusOptions[i].text = string.Empty;

            Utility.Game.sharedSB.Length = 0;

            // The marker is hidden exactly when the slot holds a real option.
            SpPoint[i].cachedGameObject.SetActive(!b_MarkActive);
            SpPoint[i].color = Utility.ColorTable.GetItemBonusMarkColor(Grade);
        }
    }

    public void AnimSetData(EquipmentInfo eInfo)
    {
        for (int i = 0; i < OldPointActive.Length; i++)
            OldPointActive[i] = SpPoint[i].cachedGameObject.activeSelf;

        SetData(eInfo);

        for (int i = 0; i < OldPointActive.Length; i++)
        {
            // 이팩트 처리
            if( OldPointActive[i] && !SpPoint[i].cachedGameObject.activeSelf )
            {
                LabelGradientEffect FxSc = LbDisplayBonusOptions[i].GetComponent< LabelGradientEffect >();
                FxSc.enabled = true;
                Fx_Opens[i].SetActive( true );
            }
        }
    }
}
