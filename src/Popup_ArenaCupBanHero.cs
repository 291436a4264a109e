/*
 * Shows the heroes banned this week and next week in the arena cup, two per week. The static
 * instance property returns the popup already in the scene, or loads it from the UIArenaCup asset
 * bundle and calls Init. Awake and OnDestroy keep the static reference on one live copy. OpenPopup
 * opens the window and then fills icons and names from AccountInfo.
 */
using UnityEngine;

public class Popup_ArenaCupBanHero : SingletonUiInterface
{
    protected static Popup_ArenaCupBanHero s_Instance;

    public UISprite[] SpNextWeek_HeroIcones;
    public UILabel[] LbNextWeek_HeroNames;
    public UISprite[] SpThisWeek_HeroIcones;
    public UILabel[] LbThisWeek_HeroNames;

    public static Popup_ArenaCupBanHero instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_ArenaCupBanHero)) as Popup_ArenaCupBanHero;
            }
            if (s_Instance == null)
            {
                GameObject go = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArenaCup, typeof(Popup_ArenaCupBanHero).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = go.GetComponent(typeof(Popup_ArenaCupBanHero)) as Popup_ArenaCupBanHero;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        // Clearing the reference makes the next instance access search the scene or load the
        // prefab again.
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this.cachedGameObject.GetComponent<Popup_ArenaCupBanHero>();
        }
        else if (s_Instance != this)
        {
            // Destroy(this) removes only the duplicate component, not its GameObject.
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();
    }

    public void OpenPopup(ResultDelegate result = null)
    {
        OpenWindow(result);
        Refresh();
    }

    public void OnClickClose()
    {
        CloseWindow(true);
    }

    void Refresh()
    {
        // Sized by the this-week icon array; the two out parameters write slots 0 and 1, so that
        // array needs at least two elements, and the same array is reused for next week.
        int[] anCharIDs = new int[SpThisWeek_HeroIcones.Length];
        Singleton<AccountInfo>.instance.ArenaCup.GetThisWeekBanPick(out anCharIDs[0], out anCharIDs[1]);
        for (int i = 0; i < 2; ++i)
        {
            // An id of zero or less means no ban in that slot: the icon is hidden and the name
            // cleared.
            if (anCharIDs[i] <= 0)
            {
                SpThisWeek_HeroIcones[i].cachedGameObject.SetActive(false);
                LbThisWeek_HeroNames[i].text = string.Empty;
            }
            else
            {
                // The ban is held as an upgrade id, so it is converted to a character id before
                // looking up the creature resource that supplies the icon and name.
                int charId = Singleton<ResourceManager>.instance.GetCharIDByUpgradeID(anCharIDs[i]);
                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(charId);
                SpThisWeek_HeroIcones[i].spriteName = resCreature.IconName;
                LbThisWeek_HeroNames[i].text = resCreature.Name;
            }
        }

        // Next week's pair overwrites slots 0 and 1 and is shown in the same way on the next-week
        // widgets.
        Singleton<AccountInfo>.instance.ArenaCup.GetNextWeekBanPick(out anCharIDs[0], out anCharIDs[1]);
        for (int i = 0; i < 2; ++i)
        {
            if (anCharIDs[i] <= 0)
            {
                SpNextWeek_HeroIcones[i].cachedGameObject.SetActive(false);
                LbNextWeek_HeroNames[i].text = string.Empty;
            }
            else
            {
                int charId = Singleton<ResourceManager>.instance.GetCharIDByUpgradeID(anCharIDs[i]);
                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(charId);
                SpNextWeek_HeroIcones[i].spriteName = resCreature.IconName;
                LbNextWeek_HeroNames[i].text = resCreature.Name;
            }
        }
    }
}
