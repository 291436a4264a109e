/*
 * Boss version of the ultimate skill banner, with the same instance lookup, duplicate removal and
 * hide-then-show sequence. It shows either a given skill's name and shout, or a free line of boss
 * speech in the name label with the shout label cleared.
 */
using System.Collections;
using UnityEngine;

public class UltimateSkillMessage_Boss : SingletonUiInterface
{
    protected static UltimateSkillMessage_Boss s_Instance = null;

    [SerializeField]
    UISprite SpAniObject;
    [SerializeField]
    UILabel SkillNameText;
    [SerializeField]
    UILabel SkillShoutText;
    [SerializeField]
    UISprite UnitIcon;

    public static UltimateSkillMessage_Boss instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(UltimateSkillMessage_Boss)) as UltimateSkillMessage_Boss;
            }

            // When no scene instance exists, it loads the prefab named after this type from
            // UIBattle and calls Init.
            if (s_Instance == null)
            {
                GameObject obj = (GameObject)Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(UltimateSkillMessage_Boss).Name, ResourceManager.StringKeys.ext));
                s_Instance = obj.GetComponent(typeof(UltimateSkillMessage_Boss)) as UltimateSkillMessage_Boss;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<UltimateSkillMessage_Boss>();
        }
        else
        {
            if (s_Instance != this)
            {
                // Removes only the extra component, not its GameObject.
                Destroy(this);
            }
        }
    }

    public override void Init()
    {
        base.Init();

        SpAniObject.cachedGameObject.SetActive(false);
    }

    public override void OnEnable() { }
    public override void OnDisable() { }

    public void Play(Unit owner, Skill skill)
    {
        // A null owner or skill shows nothing; unlike the hero banner, there is no team check.
        if(owner == null || skill == null)
        {
            return;
        }

        // Cancels any pending reactivation so only the latest message is shown.
        StopAllCoroutines();
        SpAniObject.cachedGameObject.SetActive(false);
        SpAniObject.alpha = 1f;

        SkillNameText.text = skill.Res_Skill.Name;
        SkillShoutText.text = skill.Res_Skill.Speech;
        UnitIcon.spriteName = owner.res_Creature.IconName;
        StartCoroutine(CorNextFrame());
    }

    public void PlayBossSay(Unit Owner, string strSay)
    {
        if (Owner == null) return;

        StopAllCoroutines();
        SpAniObject.cachedGameObject.SetActive(false);
        SpAniObject.alpha = 1f;

        // The speech goes into the skill name label, and the shout label is emptied.
        SkillNameText.text = strSay;
        SkillShoutText.text = string.Empty;
        UnitIcon.spriteName = Owner.res_Creature.IconName;
        StartCoroutine(CorNextFrame());
    }

    IEnumerator CorNextFrame()
    {
        // The sprite is reactivated at the end of the frame, after the texts and icon have been
        // set.
        yield return new WaitForEndOfFrame();
        SpAniObject.cachedGameObject.SetActive(true);
    }
}
