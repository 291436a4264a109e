/*
 * Plays a short versus intro before a guild war. Two unit models are moved under left and right
 * anchors, both sides' guild marks, names and power totals are filled in, and each model plays a
 * random animation before going back to its old parent. The singleton is found in the scene or
 * built from a prefab. Callers set both models and then call Show, which starts the Close
 * coroutine; Close restores state and destroys the object, so the next access builds a fresh one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGuildWarVS : MonoBehaviour {
  // Reference Variables.
  protected static UIGuildWarVS s_Instance;
  protected GameObject mGo;
  protected Transform mTrans;

  // Referenced by Inspector.
  public Transform TrLeftPos;
  public Transform TrRightPos;
  public UIGuildMark LeftGuildMark;
  public UILabel LbLeftName;
  public UILabel LbLeftGuildName;
  public UILabel LbLeftCount;
  public UIGuildMark RightGuildMark;
  public UILabel LbRightName;
  public UILabel LbRightGuildName;
  public UILabel LbRightCount;

  private Transform TrOldLeftParent;
  private Transform TrOldRightParent;
  private float fOldTimeScale;
  private List<string> ListAniNames = new List<string>();

  public static UIGuildWarVS instance {
    get {
      if (s_Instance == null) {
        s_Instance = UnityEngine.Object.FindObjectOfType(typeof(UIGuildWarVS)) as UIGuildWarVS;
      }

      if (s_Instance == null) {
        // A prefab instance is built only when none exists in the scene, and Init hides it until
        // Show runs.
        GameObject go = (GameObject)UnityEngine.GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(UIGuildWarVS).Name, ResourceManager.StringKeys.ext));
        s_Instance = go.GetComponent(typeof(UIGuildWarVS)) as UIGuildWarVS;
        s_Instance.Init();
      }

      return s_Instance;
    }
  }

  void OnDestroy() {
    // Clearing the static lets instance create a new copy after Close destroys this one.
    s_Instance = null;
  }

  [HideInInspector]
  public new GameObject cachedGameObject {
    get {
      if (mGo == null)
        mGo = gameObject;
      return mGo;
    }
  }

  [HideInInspector]
  public new Transform cachedTransform {
    get {
      if (mTrans == null)
        mTrans = transform;
      return mTrans;
    }
  }

  protected virtual void Awake() {
    if (s_Instance == null) {
      s_Instance = gameObject.GetComponent<UIGuildWarVS>();
    } else if (s_Instance != this) {
      // Only this component is removed from a duplicate; its GameObject stays.
      Destroy(this);
    }
  }

  public void Init() {
    cachedGameObject.SetActive(false);
  }

  public void SetLeftModel(GameObject GoLeftModel) {
    TrOldLeftParent = GoLeftModel.transform.parent;
    // Passing false keeps the model's local position, rotation and scale, so it sits relative to
    // the anchor; the old parent is remembered so Close can put the model back.
    GoLeftModel.transform.SetParent(TrLeftPos, false);
  }

  public void SetRightModel(GameObject GoRightModel) {
    TrOldRightParent = GoRightModel.transform.parent;
    GoRightModel.transform.SetParent(TrRightPos, false);
  }

  void UpdateMyDeckPoint() {
    int myCount = 0;

    for (int i = 0; i < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); i++) {
      long uid = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(i, true);

      // Positive uids are the player's own heroes, and uids below -10000 are looked up as a
      // resource creature with guild-war bot level data. Any other value adds nothing.
      if (uid > 0) {
        myCount += Singleton<AccountInfo>.instance.Heroes[uid].GetTotalPower();
      } else {
        if (uid < -10000L) {
          int indexNum = Singleton<AccountInfo>.instance.PartyManager.party.GetFriendHeroIndex(uid);

          if (indexNum <= 0) {
            continue;
          }

          ResCreature res_creature = Singleton<ResourceManager>.instance.GetResCreature(indexNum);

          if (res_creature == null) {
            continue;
          }

          SGuildWarBot guildBotInfo = Singleton<ResourceManager>.instance.FindGuildWarBot(indexNum);
          myCount += Mathf.RoundToInt((float)HeroInfo.GetHeroPower(res_creature.Grade, res_creature.Grade, guildBotInfo.level, HeroInfo.GetHeroAwake(indexNum), 0, res_creature.Type == ResCreature.eType.DeathKnight, 0));
        }
      }
    }

    // The n0 format adds group separators and no decimals, so 12345 shows as 12,345 in an English
    // culture.
    LbLeftCount.text = myCount.ToString("n0");
  }

  public float Show() {
    // With either anchor empty, nothing is shown and 0 is returned.
    if (TrLeftPos.childCount == 0 || TrRightPos.childCount == 0)
      return 0f;

    LeftGuildMark.SetData(Singleton<AccountInfo>.instance.guild.markPattern, Singleton<AccountInfo>.instance.guild.markBG,
        Singleton<AccountInfo>.instance.guild.markOutline, Singleton<AccountInfo>.instance.guild.markColor);
    LbLeftName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.account.Level, Singleton<AccountInfo>.instance.account.Nickname);
    LbLeftGuildName.text = Singleton<AccountInfo>.instance.guild.name;
    UpdateMyDeckPoint();

    RightGuildMark.SetData(Singleton<AccountInfo>.instance.EnemyParty.GuildMarkIndex, Singleton<AccountInfo>.instance.EnemyParty.GuildBgIndex,
            Singleton<AccountInfo>.instance.EnemyParty.GuildLineIndex, Singleton<AccountInfo>.instance.EnemyParty.GuildColorIndex);
    LbRightName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.EnemyParty.iLevel, Singleton<AccountInfo>.instance.EnemyParty.strUserName);
    LbRightGuildName.text = Singleton<AccountInfo>.instance.EnemyParty.GuildName;
    LbRightCount.text = Utility.Game.GetMoneyFormatString(Singleton<AccountInfo>.instance.EnemyParty.iPower);

    // Time scale is forced to 1 so the scaled waits in Close last their stated seconds; Close
    // restores the saved value.
    fOldTimeScale = Time.timeScale;
    Time.timeScale = 1f;
    // The object is activated before StartCoroutine, since Unity cannot start a coroutine on an
    // inactive object.
    cachedGameObject.SetActive(true);
    StartCoroutine(Close());
    PlayAnimation(TrLeftPos.GetChild(0).gameObject);
    PlayAnimation(TrRightPos.GetChild(0).gameObject);

    UIButton.DisableAll = true;

    // Close returns the models after 2.7 s and destroys the intro after 4.0 s.
    return 2.8f;
  }

  void PlayAnimation(GameObject Go) {
    Utility.Game.GetUnitMainAniNameList(Go, ref ListAniNames);

    if (ListAniNames.Count <= 0) {
      return;
    }

    Utility.Game.ListRandomShuffle(ListAniNames);

    Animation anim = Go.GetComponent<Animation>();
    
    if (anim == null) {
      return;
    }

    anim.CrossFade(ListAniNames[0], 0.2f);
    // Idle is queued to start once the cross-faded random clip completes.
    anim.PlayQueued("Idle", QueueMode.CompleteOthers);
  }

  IEnumerator Close() {
    yield return new WaitForSeconds(2.7f);

    TrLeftPos.GetChild(0).SetParent(TrOldLeftParent, false);
    TrRightPos.GetChild(0).SetParent(TrOldRightParent, false);

    yield return new WaitForSeconds(1.3f);

    Time.timeScale = fOldTimeScale;
    cachedGameObject.SetActive(false);
    UIButton.DisableAll = false;
    // Button input is turned back on before the object is destroyed; destroying it triggers
    // OnDestroy and clears the singleton.
    DestroyImmediate(cachedGameObject);
  }
}
