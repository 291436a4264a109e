/*
 * Plays a versus intro between the player and the arena opponent. The two unit models are moved
 * into left and right slots, names and trophy counts are filled in, and each model plays a random
 * main animation. SetLeftModel and SetRightModel must run before Show; Show returns 0 and does
 * nothing if either slot is empty. Show forces normal time. The Close coroutine later moves the
 * models back to their original parents, restores the time scale, re-enables buttons and destroys
 * the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIArenaVS : MonoBehaviour
{
    protected static UIArenaVS s_Instance;
    protected GameObject mGo;
    protected Transform mTrans;

    public Transform TrLeftPos;
    public Transform TrRightPos;
    public UILabel LbLeftName;
    public UILabel LbLeftCount;
    public UILabel LbRightName;
    public UILabel LbRightCount;
    public GameObject LeftTrophyIcon;
    public GameObject RightTrophyIcon;
    public GameObject LeftTrophyCountBG;
    public GameObject RightTrophyCountBG;

    private Transform TrOldLeftParent;
    private Transform TrOldRightParent;
    /// <summary>
    /// Time scale saved by Show and written back at the end of Close.
    /// </summary>
    private float fOldTimeScale;
    /// <summary>
    /// One list is reused for both models; each PlayAnimation call refills it by reference.
    /// </summary>
    private List<string> ListAniNames = new List<string>();

    public static UIArenaVS instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(UIArenaVS)) as UIArenaVS;
            }

            if (s_Instance == null)
            {
                // When no instance exists, the prefab is loaded from the battle UI bundle, and
                // Init hides it until Show.
                GameObject ResetObj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(UIArenaVS).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = ResetObj.GetComponent(typeof(UIArenaVS)) as UIArenaVS;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    [HideInInspector]
    public GameObject cachedGameObject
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

    [HideInInspector]
    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
            {
                mTrans = transform;
            }
            return mTrans;
        }
    }

    private void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<UIArenaVS>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public void Init()
    {
        cachedGameObject.SetActive(false);
    }

    public void SetLeftModel(GameObject GoLeftModel)
    {
        // The original parent is kept so Close can move the model back. Passing false keeps the
        // model's local transform values, which now apply relative to the slot.
        TrOldLeftParent = GoLeftModel.transform.parent;
        GoLeftModel.transform.SetParent(TrLeftPos, false);
    }

    public void SetRightModel(GameObject GoRightModel)
    {
        TrOldRightParent = GoRightModel.transform.parent;
        GoRightModel.transform.SetParent(TrRightPos, false);
    }

    public float Show()
    {
        // Show needs a model in each slot and uses child 0 of each.
        if (TrLeftPos.childCount == 0 || TrRightPos.childCount == 0)
            return 0;

        // set left
        LbLeftName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.account.Level, Singleton<AccountInfo>.instance.account.Nickname);
        // In arena cup battles no trophies are shown: the count text is cleared, the icon and
        // background are hidden, and the name moves to y 0.
        if (SceneController.Mode == eBattleMode.ARENACUP)
        {
            LbLeftCount.text = string.Empty;
            LbLeftName.cachedTransform.localPosition = new Vector3(LbLeftName.cachedTransform.localPosition.x, 0f, LbLeftName.cachedTransform.localPosition.z);
            LeftTrophyIcon.SetActive(false);
            LeftTrophyCountBG.SetActive(false);
        }
        else
        {
            LbLeftCount.text = Singleton<AccountInfo>.instance.Arena.CurMyInfo.iTrophyCount.ToString();
        }

        // set right
        LbRightName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.EnemyParty.iLevel, Singleton<AccountInfo>.instance.EnemyParty.strUserName);
        if (SceneController.Mode == eBattleMode.ARENACUP)
        {
            LbRightCount.text = string.Empty;
            LbRightName.cachedTransform.localPosition = new Vector3(LbRightName.cachedTransform.localPosition.x, 0f, LbRightName.cachedTransform.localPosition.z);
            RightTrophyIcon.SetActive(false);
            RightTrophyCountBG.SetActive(false);
        }
        else
        {
            LbRightCount.text = Singleton<AccountInfo>.instance.EnemyParty.iTrophy.ToString();
        }

        fOldTimeScale = Time.timeScale;
        // WaitForSeconds in Close counts scaled time. Forcing scale 1 makes its waits last real
        // seconds even if the battle was paused or sped up.
        Time.timeScale = 1f;
        cachedGameObject.SetActive(true);
        StartCoroutine(Close());

        PlayAnimation(TrLeftPos.GetChild(0).gameObject);
        PlayAnimation(TrRightPos.GetChild(0).gameObject);

        // Buttons stay disabled until Close turns them back on.
        UIButton.DisableAll = true;

        // Returns the intro length in seconds. The object itself lives for about 4 seconds (2.7 +
        // 1.3).
        return 2.8f;
    }

    private void PlayAnimation(GameObject Go)
    {
        Utility.Game.GetUnitMainAniNameList(Go, ref ListAniNames);
        if (ListAniNames.Count <= 0)
            return;

        // Shuffling and taking the first name picks a random animation. Idle is queued to start
        // once the other animations complete.
        Utility.Game.ListRandomShuffle<string>(ListAniNames);
        Animation An = Go.GetComponent<Animation>();
        if (An == null)
            return;

        An.CrossFade(ListAniNames[0], 0.2f);
        An.PlayQueued("Idle", QueueMode.CompleteOthers);
    }

    private IEnumerator Close()
    {
        yield return new WaitForSeconds(2.7f);

        // The models go back to their original parents at 2.7 seconds, before the object is
        // destroyed.
        TrLeftPos.GetChild(0).SetParent(TrOldLeftParent, false);
        TrRightPos.GetChild(0).SetParent(TrOldRightParent, false);

        yield return new WaitForSeconds(1.3f);

        Time.timeScale = fOldTimeScale;
        cachedGameObject.SetActive(false);
        UIButton.DisableAll = false;
        DestroyImmediate(cachedGameObject);
    }
}
