/*
 * Shows one hero portrait for the soul-stone and special-summon windows and opens the hero info
 * popup for that hero when clicked. SetData shows a collected/needed count only in soul-stone
 * mode. SUISoulStoneHeroes gathers the UISoulStoneHero components of the first Count children of a
 * container.
 */
using UnityEngine;

public class UISoulStoneHero : MonoBehaviour 
{
    GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    public UIHeroInfo uiHeroInfo;
    public UILabel LbCount;
    public BoxCollider2D collider2d;

    int heroIndex = 0;

    public void SetData(UISoulStoneWindows.eUIType uiType, int iHeroIndex, int Count)
    {
        heroIndex = iHeroIndex;
        uiHeroInfo.SetData(heroIndex, 1, 0, 0, false, false, true);

        if (uiType == UISoulStoneWindows.eUIType.SoulStone)
        {
            ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
            // The target count comes from the creature's grade, so heroes of the same grade share
            // one target.
            int NeedCount = Singleton<ResourceManager>.instance.GetResSoulStone(rc.Grade).NeedSoulStone;
            LbCount.text = Utility.Game.GetCountFormat(Count, NeedCount);

            if (LbCount.cachedGameObject.activeSelf == false)
                LbCount.cachedGameObject.SetActive(true);
        }
        else
        {
            if (LbCount.cachedGameObject.activeSelf == true)
                LbCount.cachedGameObject.SetActive(false);
        }

        // 디폴트가 94, 94
		collider2d.size = new Vector2 (94, 94); 
    }

    void OnClick()
    {
        ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
        // Uses the index from the last SetData; before any SetData it is zero.
        Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(heroIndex, 1, 0, rc.Grade);
    }
}

public struct SUISoulStoneHeroes
{
    public GameObject cachedGameObject;
    public UISoulStoneHero[] SelectItems;
    public SUISoulStoneHeroes(GameObject go, int Count)
    {
        cachedGameObject = go;
        Transform parent = go.transform;
        SelectItems = new UISoulStoneHero[Count];
        for (int i = 0; i < Count; i++)
        {
            // Needs at least Count children under go, each carrying a UISoulStoneHero; array order
            // follows child order.
            SelectItems[i] = parent.GetChild(i).GetComponent<UISoulStoneHero>();
        }
    }
}
