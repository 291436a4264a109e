/*
 * Shows one guild war member's defence party in a popup. OpenPopup fills the member header, turns
 * on one hero slot for each party entry, hides the other slots, and then opens the window. The
 * instance property first reuses the cached popup, then looks for one in the scene, and only then
 * loads and initializes the prefab from the guild war bundle. Awake and OnDestroy keep that single
 * static reference in step with the live object.
 */
using UnityEngine;

public class Popup_DefenceParty : SingletonUiInterface
{
    #region MonoBehaviour Functions
    static protected Popup_DefenceParty s_Instance;
    #endregion

    [SerializeField]
    private UIHeroInfo_Simple[] DeckItems = new UIHeroInfo_Simple[10];

    [SerializeField]
    private UIGWRequest_Member MemberItem;

    #region Functions
    public void OpenPopup(GuildWarRequestMember Member, ResultDelegate resultDele = null)
    {
        MemberItem.SetData(Member);
        // A null DefenceParty counts as zero entries, so every slot is hidden instead of failing
        // on a null array.
        int memberDeckCount = Member.DefenceParty == null ? 0 : Member.DefenceParty.Length;

        for (int i = 0; i < DeckItems.Length; ++i)
        {
            // Slots at or past the party length are hidden. With 3 entries and 10 slots, slots 0–2
            // are filled and slots 3–9 are turned off. Party entries beyond the slot count are
            // never shown.
            if (memberDeckCount <= i)
            {
                DeckItems[i].cachedGameObject.SetActive(false);
            }
            else
            {
                DeckItems[i].cachedGameObject.SetActive(true);
                DeckItems[i].SetData(1, Member.DefenceParty[i].index, null, 0, Member.DefenceParty[i].level, Member.DefenceParty[i].grade, Member.DefenceParty[i].deathknightLevel);
            }
        }

        OpenWindow(resultDele);
    }
    #endregion

    #region MonoBehaviour Functions
    static public Popup_DefenceParty instance
    {
        get
        {
            // The lookup goes in this order: the static cache, then an existing scene object, then
            // a new instance made from the prefab.
            if (s_Instance == null)
                s_Instance = FindObjectOfType(typeof(Popup_DefenceParty)) as Popup_DefenceParty;

            if (s_Instance == null)
            {
                GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(Popup_DefenceParty).Name);
                GameObject goInstance = Instantiate(prefab) as GameObject;
                s_Instance = goInstance.GetComponent(typeof(Popup_DefenceParty)) as Popup_DefenceParty;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    virtual protected void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_DefenceParty>();
        }
        else if (s_Instance != this)
        {
            // A second copy removes only this component, not its GameObject, so the first instance
            // stays the singleton.
            Destroy(this);
        }
    }
    #endregion
}
