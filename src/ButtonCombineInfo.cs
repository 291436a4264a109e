/*
 * Hides itself while the combination content is locked; otherwise it stores the hero and target
 * hero indices and shows itself. A click builds a tooltip that lists each target hero's localized
 * constellation name and hero name.
 */
using UnityEngine;
using System.Text;

public class ButtonCombineInfo : MonoBehaviour
{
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

    int heroIndex = 0;
    int[] targetHeroIndex;
    StringBuilder sb = new StringBuilder();

    public void SetData(int inHeroIndex, int[] inTargetHeroIndex)
    {
        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.COMBINATION))
        {
            cachedGameObject.SetActive(false);
            return;
        }

        heroIndex = inHeroIndex;
        targetHeroIndex = inTargetHeroIndex;
        cachedGameObject.SetActive(true);
    }

    private void OnClick()
    {
        Utility.Game.sharedSB.Length = 0;

        // SetData must have supplied targetHeroIndex before a click. Each entry appends one
        // localized, formatted line to the shared builder.
        for (int i = 0; i < targetHeroIndex.Length; i++)
        {
            ResCreature resTargetHero = Singleton<ResourceManager>.instance.GetResCreature(targetHeroIndex[i]);

            // sb builds the localization key from LocKeys.StarName followed by the constellation
            // enum name.
            sb.Length = 0;
            sb.Append(LocKeys.StarName);
            sb.Append(resTargetHero.Constellation.ToString());
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroCombineMaterialNoti), Localization.Get(sb.ToString()), resTargetHero.Name);
        }
        
        // Drops the last character appended by the final entry.
        Utility.Game.sharedSB.Length -= 1;
		Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(eUI.UI_HERO_COMBINE.ToString()), Utility.Game.sharedSB.ToString(), 0, 4f);
        Utility.Game.sharedSB.Length = 0;
    }
}
