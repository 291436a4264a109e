/*
 * Renders one equipment-set entry: icon, name, option summary, owned count and new-item marker. A
 * null set gives a localized recently-unequipped entry instead. Clicking forwards the stored set
 * resource and the current name and option texts to eventDele.
 */
using UnityEngine;

public class UIEquipSet : MonoBehaviour
{
    [HideInInspector]
	public UIEquipSetDelegate eventDele;
    ResSetOption setRes;


	public UISprite SpSetIcon;
    public GameObject NewIcon;
	public UILabel LbSetName;
	public UILabel LbOptionValue;
	public UILabel LbItemCount;


    /// <summary>
    /// D2 zero-pads the index: index 5 becomes "itemset_05" and index 12 becomes "itemset_12".
    /// </summary>
    public static readonly string SetIcon = "itemset_{0:D2}";
    public void SetData(ResSetOption set, int HasSetCount, bool HasNewItem)
    {
        if (set != null)
        {
            this.setRes = set;
            this.LbSetName.text = set.SetName;
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(SetIcon, set.Index);
            this.SpSetIcon.spriteName = Utility.Game.sharedSB.ToString();

            Utility.Game.sharedSB.Length = 0;
            // Builds the localized set-count text, then a colon and option 0, then each further
            // option after a comma and a space.
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipSet), set.SetCount);
            // 옵션값이 들어갈 곳에 세트 옵션 값 정보가 표시 될 수 있도록.
            Utility.Game.sharedSB.AppendFormat(": {0}", set.GetDisplayOptionValue(0));
            // Starts at 1 because option 0 was already appended after the colon.
            for (int i = 1; i < set.StatOptions.Length; i++)
            {
                Utility.Game.sharedSB.Append(Utility.Game.stringComma);
                Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                Utility.Game.sharedSB.Append(set.GetDisplayOptionValue(i));
            }
            // 문자열 세팅
            this.LbOptionValue.text = Utility.Game.sharedSB.ToString();

        
            Utility.Game.sharedSB.Length = 0;
            // 현재 해당 세트 아이템이 몇개나 있는지.
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HasFormat), HasSetCount);
            // 문자열 세팅
            this.LbItemCount.text = Utility.Game.sharedSB.ToString();

            Utility.Game.sharedSB.Length = 0;
           
            NewIcon.SetActive(HasNewItem);
        }
        else
        {
            // Cleared so that OnClick passes null for the recently-unequipped entry.
            setRes = null;

            this.LbSetName.text = Localization.Get("RecentUnequip");
            this.SpSetIcon.spriteName = Localization.Get("RecentUnequipIconName");
            this.LbOptionValue.text = Localization.Get("RecentUnequipDesc");

            Utility.Game.sharedSB.Length = 0;
            // 현재 해당 세트 아이템이 몇개나 있는지.
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HasFormat), HasSetCount);
            // 문자열 세팅
            this.LbItemCount.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            NewIcon.SetActive(HasNewItem);
        }        
    }

    public void OnClick()
    {
        // Passes the label texts as currently displayed rather than rebuilding them.
        if (eventDele != null)
			eventDele(setRes, LbSetName.text, LbOptionValue.text);
    }


    public delegate void UIEquipSetDelegate(ResSetOption res, string SetName, string SetValue);
}
