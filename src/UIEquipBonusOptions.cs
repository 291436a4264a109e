/*
 * Colors a row of bonus-option markers, with optional value labels, for NumBonusOption slots. The
 * data comes either from an EquipmentInfo or from four explicit option/value pairs. For each slot
 * a grade is chosen first. PREVIEW_GRADE carries the grade directly in its value and shows no
 * text, and NONE keeps grade 0 and no text. Any other option gets its grade from
 * ResourceManager.GetBonusGrade, plus a formatted value and a grade color. The marker sprite is
 * tinted by the grade in every case. When the label array is null or empty, only the markers
 * change.
 */
using UnityEngine;

public class UIEquipBonusOptions : MonoBehaviour {
    public UISprite[] SpPoint;

    public UILabel[] LbDisplayBonusOptions;

    public virtual void SetData(EquipmentInfo eInfo)
    {
        // The shared StringBuilder is cleared before use and after every slot, so it is left empty
        // on return.
        Utility.Game.sharedSB.Length = 0;
        bool b_UseValueLabel = LbDisplayBonusOptions != null && LbDisplayBonusOptions.Length > 0;

        // SpPoint, and LbDisplayBonusOptions when used, need at least NumBonusOption entries.
        for (int i = 0; i < EquipmentInfo.NumBonusOption; i++)
        {
            EquipmentOptionInfo bonusOption = eInfo.GetBonusOption(i);

            eITEMOPTION option = bonusOption.option;
            int Grade = 0;

            if (option == eITEMOPTION.PREVIEW_GRADE)
            {
                // The cast truncates; a value of 3.0 gives grade 3, so the marker is colored as
                // grade 3 with no number shown.
                Grade = (int)bonusOption.value;
                if (b_UseValueLabel)
                    LbDisplayBonusOptions[i].text = string.Empty;
            }
            else if (option != eITEMOPTION.NONE)
            {
                float value = bonusOption.value;  
                Grade = Singleton<ResourceManager>.instance.GetBonusGrade(option, value);

                if (b_UseValueLabel)
                {
                    LbDisplayBonusOptions[i].text = Utility.Game.GetDisplayItemOptionValue(option, value);
                    LbDisplayBonusOptions[i].color = Utility.ColorTable.GetItemBonusOptionColor(Grade);
                }
            }
            else if (b_UseValueLabel)
                LbDisplayBonusOptions[i].text = string.Empty;
            
            Utility.Game.sharedSB.Length = 0;

            SpPoint[i].color = Utility.ColorTable.GetItemBonusMarkColor(Grade);
        }	
	}

	public virtual void SetData(eITEMOPTION bonusOption01, float bonusValue01, eITEMOPTION bonusOption02, float bonusValue02, eITEMOPTION bonusOption03, float bonusValue03,
	                            eITEMOPTION bonusOption04, float bonusValue04)
	{
        Utility.Game.sharedSB.Length = 0; ;
		// The four pairs are packed so that index i matches slot i. The loop below relies on
		// NumBonusOption being at most four.
		eITEMOPTION[] eOption = {bonusOption01, bonusOption02, bonusOption03, bonusOption04};
		float[] eValue = {bonusValue01, bonusValue02, bonusValue03, bonusValue04};

        bool b_UseValueLabel = LbDisplayBonusOptions != null && LbDisplayBonusOptions.Length > 0;
        
        for (int i = 0; i < EquipmentInfo.NumBonusOption; i++)
		{
			eITEMOPTION option  = eOption[i];
			int Grade = 0;
		
            if (option == eITEMOPTION.PREVIEW_GRADE)
            {
                Grade = (int)eValue[i];
                if (b_UseValueLabel)
                    LbDisplayBonusOptions[i].text = string.Empty;
            }
			else if (option != eITEMOPTION.NONE)
            {
                Grade = Singleton<ResourceManager>.instance.GetBonusGrade(option, eValue[i]);
                if (b_UseValueLabel)
                {
                    LbDisplayBonusOptions[i].text = Utility.Game.GetDisplayItemOptionValue(option, eValue[i]);
                    LbDisplayBonusOptions[i].color = Utility.ColorTable.GetItemBonusOptionColor(Grade);
                }

            }
			else if (b_UseValueLabel)
				LbDisplayBonusOptions[i].text = string.Empty;

            Utility.Game.sharedSB.Length = 0;

			SpPoint[i].color = Utility.ColorTable.GetItemBonusMarkColor(Grade);
		}
	}
}
