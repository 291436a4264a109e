/*
 * Shows a banner with the skill name, shout text and unit icon when a unit uses its ultimate
 * skill. One instance is found in the scene, or instantiated from the UIBattle bundle on first
 * access, and Awake removes extra components. Each Play hides the animated sprite, fills the texts
 * and reactivates the sprite at the end of the frame.
 */
using System.Collections;
using UnityEngine;

public class UltimateSkillMessage : SingletonUiInterface
{
    protected static UltimateSkillMessage s_Instance = null;

    public UISprite SpAniObject;
    public UILabel SkillNameText;
    public UILabel SkillShoutText;
    public UISprite UnitIcon;

    //----------------------------------------
    // Properties
    //----------------------------------------
    public static UltimateSkillMessage instance
    {
        get
        {
            // When no instance exists in the scene, it loads the prefab named after this type and
            // calls Init on it.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(UltimateSkillMessage)) as UltimateSkillMessage;
            }

            // instance used before instantiation
            if (s_Instance == null)
            {
                GameObject obj = (GameObject)Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(UltimateSkillMessage).Name, ResourceManager.StringKeys.ext));
                s_Instance = obj.GetComponent(typeof(UltimateSkillMessage)) as UltimateSkillMessage;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    //----------------------------------------
    // Destructor
    //----------------------------------------
    void OnDestroy()
    {
        s_Instance = null;
    }

    //----------------------------------------
    // Init & Clear
    //----------------------------------------
    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<UltimateSkillMessage>();
        }
        else
        {
            if (s_Instance != this)
            {
                // Destroy(this) removes only this component, leaving its GameObject in place.
                Destroy(this);
            }
        }
    }

    public override void Init()
    {
        base.Init();

        SpAniObject.cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Empty overrides, so enabling or disabling does not run the base handlers.
    /// </summary>
    public override void OnEnable() { }
    public override void OnDisable() { }

    public void Play(Unit ut)
    {
        if (ut.UltimateSkill == null) return;
        // Units with a team index above 0 get no banner.
        if (ut.GetTeamIndex() > 0) return;

        // Stopping coroutines cancels a pending reactivation from an earlier Play. Hiding now and
        // showing at the end of the frame gives the sprite a fresh activation on every call.
        StopAllCoroutines();
        SpAniObject.cachedGameObject.SetActive(false);
        SpAniObject.alpha = 1f;

        // With hero info, the name includes the enchant level of the ultimate skill; otherwise the
        // plain resource name is used.
        if (ut.heroInfo != null)
        {
            int skillLevel = ut.heroInfo.GetEnchantSkillLevel(ut.UltimateSkill.Res_Skill.Index);
            SkillNameText.text = Utility.Game.GetEnchantSkillNameFormatString(ut.UltimateSkill.Res_Skill, skillLevel);  
        }
        else
        {
            SkillNameText.text = ut.UltimateSkill.Res_Skill.Name;
        }

        SkillShoutText.text = ut.UltimateSkill.Res_Skill.Speech;
        UnitIcon.spriteName = ut.res_Creature.IconName;
        StartCoroutine(CorNextFrame());
    }

    IEnumerator CorNextFrame()
    {
        yield return new WaitForEndOfFrame();
        SpAniObject.cachedGameObject.SetActive(true);
    }
}
