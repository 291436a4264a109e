/*
 * Shows one selectable entry in a summon list: either a spell book with a count label, or a hero
 * with its soul-stone progress. The first SetData fills the name, icon and a count that depends on
 * the item type. The second SetData clears res and shows a hero. OnClick reports the book through
 * eventDele when res is set, otherwise the hero index through eventDele_SoulStone.
 */
using UnityEngine;

public class UISpellBook : MonoBehaviour {

    public delegate void SelectCallback(ResSpellsBook spellBook);

    protected GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    [HideInInspector]
    public SelectCallback eventDele;
    [HideInInspector]
    public IntDelegate eventDele_SoulStone;
    [HideInInspector]
    public ResSpellsBook res;
    int heroIndex = 0;

    public UISprite SpBookIcon;
    public UILabel LbName;
    public UILabel LbHasCount;

    public void SetData(ResSpellsBook InRes)
    {
        res = InRes;
        // Reset so a row reused after hero mode does not keep the previous hero.
        heroIndex = 0;

        ResItem resitem = Singleton<ResourceManager>.instance.GetResItem(res.ItemIndex);
        // If the item resource is missing, the labels keep their previous text.
        if (resitem != null)
        {
            LbName.text = resitem.Name;
            SpBookIcon.spriteName = resitem.IconName;

            Utility.Game.sharedSB.Length = 0;
            if (resitem.Type == ResItem.eType.SpellsBook)
            {
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SummonHasCount), res.HasCount);
                LbHasCount.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
            }
            else if (resitem.Type == ResItem.eType.Specialspells)
            {
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SummonSpecialCount), res.HasCount, InRes.NeedCount);
                LbHasCount.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
            }
            else if (resitem.Index == 90003)
            {
                // This index only reaches here when its type is neither of the two book types
                // above.
                LbHasCount.text = string.Empty;
            }
            else
            {
                // For other books the count is how many purchases the player can afford. Example:
                // 1,050 gold at a price of 100 gives 10 by integer division; a price of 0 or an
                // unlisted consume type leaves 0.
                int HasCount = 0;
                if (0 < res.Price)
                {
                    switch (res.ConsumeType)
                    {
                        case eConsumeType.Crystal:
                            HasCount = Singleton<AccountInfo>.instance.account.Crystal_Total / res.Price;
                            break;
                        case eConsumeType.Gold:
                            HasCount = Singleton<AccountInfo>.instance.account.Gold / res.Price;
                            break;
                        case eConsumeType.Heart:
                            HasCount = Singleton<AccountInfo>.instance.account.Heart / res.Price;
                            break;
                    }
                }
                // Written back to res, so the book data passed in now carries this computed count.
                res.HasCount = HasCount;
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SummonCount), HasCount);
                LbHasCount.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
            }
        }
    }

    public void SetData(int iHeroIndex, int iCount)
    {
        res = null;
        heroIndex = iHeroIndex;

        ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
        LbName.text = rc.Name;

		Utility.Game.sharedSB.Length = 0;
        // The sprite name is the two atlas name strings followed by the creature's icon name.
        Utility.Game.sharedSB.AppendFormat(AtlasNames.Atlas01);
		Utility.Game.sharedSB.AppendFormat(AtlasNames.Unit_Atlas);
		Utility.Game.sharedSB.AppendFormat(rc.IconName);
		SpBookIcon.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
        int NeedCount = Singleton<ResourceManager>.instance.GetResSoulStone(rc.Grade).NeedSoulStone;
        LbHasCount.text = Utility.Game.GetCountFormat(iCount, NeedCount);
    }

    void OnClick()
    {
        // A book takes precedence. eventDele_SoulStone runs only when res is null or eventDele is
        // unset, and for a book row heroIndex is then 0.
        if(eventDele != null && res != null)
        {
            eventDele(res);
        }
        else if (eventDele_SoulStone != null)
        {
            eventDele_SoulStone(heroIndex);
        }
    }
}
