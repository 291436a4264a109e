/*
 * Fills one hero entry of a hero-combine recipe list in one of three styles: a target hero, a
 * material hero with grade, awaken and level, or a hero shown with where it can be obtained.
 * SetData is the entry point. UpdateShowUI picks widgets for the style, and UpdateHeroData
 * resolves the hero and stores the recipe index in iUniqueID. The optional widgets then read the
 * account's combine data by that index, so UpdateHeroData must run first. When a recipe has a
 * running cooldown, a coroutine refreshes the remaining time every second until it expires, and
 * OnClick reports the stored recipe and hero indices through the two delegates.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIHeroDetailInfo : MonoBehaviour
{
    /// <summary>
    /// Filled on the first read of cachedGameObject and reused afterwards.
    /// </summary>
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
    public IntDelegate OnSelectedHeroIndex;
    /// <summary>
    /// Hero index resolved from the recipe's group and awaken value in UpdateHeroData; passed to
    /// OnSelectedHeroIndex.
    /// </summary>
    int iHeroIndex;
    [HideInInspector]
    public IntDelegate OnSelectedHeroCombineIndex;
    /// <summary>
    /// Recipe index from the last SetData; every combine-data lookup and OnSelectedHeroCombineIndex
    /// use it.
    /// </summary>
    int iUniqueID;

    public enum EStyle
    {
        TargetHero = 0,
        MaterialHero,
        AccquireHero,
    }
    private static readonly string strSeperator = " / ";
    private static readonly string strClass = "eClass{0}";
    public EStyle eCurStyle;
    public UIHeroInfo uiHeroInfo;
    public UILabel LbHeroName;
    public UILabel LbConstellation;
    public UISprite SpConstellation;
    public ButtonConstellation uiConstellation;
    public UISprite SpSelectLine;
    public UISprite SpEventRibbon;
    public UISprite SpClockIcon;
    public UILabel LbCombineCount;
    public UILabel LbShowText;
    /// <summary>
    /// Running cooldown ticker, kept so UpdateCombineCount can stop it before starting another.
    /// </summary>
    IEnumerator CorEventTick;
    public UILabel LbHeroDesc;
    public GameObject GmPlaceGroup;
    public UIToggle[] TgPlaceFlag =null;
    public UILabel LbLeftCoolTime;

    /// <summary>
    /// Widgets other than the hero info, name and description are optional and are updated only
    /// when assigned.
    /// </summary>
    public void SetData(ResHeroCombineItem InInfo)
    {
        UpdateShowUI();

		UpdateHeroData( InInfo );

        if (LbCombineCount != null)
        {
		    UpdateCombineCount();
	    }

        if (LbLeftCoolTime !=null)
        {
            UpdateCoolTimeData();
        }

        if (LbShowText !=null)
        {
            UpdateShowText();
        }

        if (SpEventRibbon != null)
        {
            UpdateEventData();
        }
	}

    /// <summary>
    /// Constellation and description are hidden only for AccquireHero, the place group is shown
    /// only for it, and the combine count is shown only for TargetHero; UpdateCombineCount, which
    /// SetData calls afterwards, can switch the count label on again.
    /// </summary>
    void UpdateShowUI()
    {
        if (SpConstellation != null)
        {
		    SpConstellation.cachedGameObject.SetActive(eCurStyle != EStyle.AccquireHero);
        }
        if (LbHeroDesc !=null)
        {
            LbHeroDesc.cachedGameObject.SetActive(eCurStyle != EStyle.AccquireHero);
        }
        if (GmPlaceGroup !=null)
        {//획득처 정보
            GmPlaceGroup.SetActive(eCurStyle == EStyle.AccquireHero);
        }
        if (LbCombineCount != null)
        {
            LbCombineCount.cachedGameObject.SetActive(eCurStyle == EStyle.TargetHero);
        }
    }

    void UpdateHeroData(ResHeroCombineItem InInfo)
    {
		// The obtain view always uses awaken 0, while the other styles use the recipe's awaken
		// value.
		if (eCurStyle == EStyle.AccquireHero)
        {
            iHeroIndex = HeroInfo.GetHeroIndex(InInfo.GroupIndex, 0);
        }
        else
        {
            iHeroIndex = HeroInfo.GetHeroIndex(InInfo.GroupIndex, InInfo.Awaken);
        }

        switch (eCurStyle)
        {
            case EStyle.MaterialHero:{
                // Material heroes show the recipe's level and grade; target and obtain views show
                // level 1 at the hero's birth grade.
                uiHeroInfo.SetData(iHeroIndex, (int)InInfo.Level, 0, (int)InInfo.Grade, false, false, true);
            }break;
            case EStyle.TargetHero:
            case EStyle.AccquireHero:
            {
                uiHeroInfo.SetData(iHeroIndex, 1, 0, HeroInfo.GetHeroBirthGrade(iHeroIndex), false, false, true);
            }break;
        }
        iUniqueID = InInfo.Index;
		
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);
		LbHeroName.text = resCreature.Name;

        if (uiConstellation != null)
        {
            uiConstellation.SetData(resCreature.Constellation, true);
            if (LbConstellation != null)
            {
                if (resCreature.Constellation != ButtonConstellation.EType.None)
                {
                    // The shared builder is emptied before use and after its text is read, because
                    // other code writes to it too. The title key is KeyConstTitle formatted with
                    // the enum name, and the label color is FontColorKey at the enum's int value.
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(ButtonConstellation.KeyConstTitle, resCreature.Constellation.ToString());
                    LbConstellation.text = Localization.Get(Utility.Game.sharedSB.ToString());
                    Utility.Game.sharedSB.Length = 0;
                    LbConstellation.color = ButtonConstellation.FontColorKey[(int)resCreature.Constellation];
                }
                else
                {
                    LbConstellation.text = string.Empty;
                }
            }
        }

        if (resCreature.Type == ResCreature.eType.Character)
        {
            if (eCurStyle == EStyle.MaterialHero)
            {//제물로 사용될 캐릭터면 허용가능한 최대치의 레벨을 보여준다.
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_HeroGrade), InInfo.Grade);
                Utility.Game.sharedSB.Append(strSeperator);
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_AwakeGrade), InInfo.Awaken);
                Utility.Game.sharedSB.Append(strSeperator);

                // Grade times ten is treated as the level cap: grade 4 gives 40, so level 40 or
                // above shows the Max text instead of the number.
                int iMaxLevel = InInfo.Grade * 10;
                if (InInfo.Level >= iMaxLevel)
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LevelCount), Localization.Get(LocKeys.LOC_Max));
                }
                else
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LevelCount), InInfo.Level);
                }

                Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Achievement));
                LbHeroDesc.text = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
                
            }
            else if (eCurStyle == EStyle.TargetHero)
            {//캐릭터 상세보기
                Utility.Game.sharedSB.Length = 0;
                // The class label's localization key is "eClass" followed by the class enum name.
                Utility.Game.sharedSB.AppendFormat(strClass, resCreature.Class.ToString());
                string className = Localization.Get(Utility.Game.sharedSB.ToString());
                Utility.Game.sharedSB.Length = 0;

                Utility.Game.sharedSB.Append(className);
                Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_BirthGrade), HeroInfo.GetHeroBirthGrade(resCreature.Index));
                Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Hero));
                LbHeroDesc.text = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;
            }
            else if (eCurStyle == EStyle.AccquireHero)
            {//획득처 보기
                // Bits 0x02, 0x04, 0x08 and 0x10 of PlaceFlag set toggles 0 to 3, and bit 0x01 is
                // not read; PlaceFlag 0x0A turns on toggles 0 and 2. TgPlaceFlag must hold at
                // least four entries.
                byte InFlag = 0x02;
                TgPlaceFlag[0].Set((resCreature.PlaceFlag & InFlag) == InFlag);
                InFlag = 0x04;
                TgPlaceFlag[1].Set((resCreature.PlaceFlag & InFlag) == InFlag);
                InFlag = 0x08;
                TgPlaceFlag[2].Set((resCreature.PlaceFlag & InFlag) == InFlag);
                InFlag = 0x10;
                TgPlaceFlag[3].Set((resCreature.PlaceFlag & InFlag) == InFlag);
            }
        }
        else
        {
            // Creatures that are not characters get an empty description.
            if (LbHeroDesc != null)
            {
                LbHeroDesc.text = string.Empty;
            }
        }
	}

    /// <summary>
    /// The ribbon is switched only when its current state differs from whether the recipe is an
    /// event item.
    /// </summary>
    void UpdateEventData()
    {
        if (Singleton<AccountInfo>.instance.HeroCombineEx.isEventItem(iUniqueID) == true )
        {
            if (SpEventRibbon.cachedGameObject.activeSelf == false)
            {
                SpEventRibbon.cachedGameObject.SetActive(true);
            }
        }
        else
        {
            if (SpEventRibbon.cachedGameObject.activeSelf == true )
            {
                SpEventRibbon.cachedGameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the reset period matching the recipe's cooldown type; any other type, or missing
    /// cooldown data, leaves the label empty.
    /// </summary>
    void UpdateCoolTimeData()
    {
        HeroCombineItem combineInfo = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(iUniqueID);
        ResHeroCombineCoolTime coolTimeInfo = combineInfo.mCoolTimeInfo;
        if (coolTimeInfo !=null )
        {
            if (coolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Monthly)
            {
                LbLeftCoolTime.text = Localization.Get(LocKeys.HeroCombine_MonthlyInit);
            }
            else if (coolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Weekly)
            {
                LbLeftCoolTime.text = Localization.Get(LocKeys.HeroCombine_WeeklyInit);
            }
            else if (coolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Daily)
            {
                LbLeftCoolTime.text = Localization.Get(LocKeys.HeroCombine_DailyInit);
            }
            else
            {//쿨타임이 없음
                LbLeftCoolTime.text = string.Empty;
            }
        }
        else
        {
            LbLeftCoolTime.text = string.Empty;
        }
    }

    /// <summary>
    /// Bonus text needs a positive plusItemCount. Event recipes show DescKey as it stands when it
    /// is non-empty; other recipes show Descript only when DescKey is a known localization key.
    /// </summary>
    void UpdateShowText()
    {
        HeroCombineItem combineInfo = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(iUniqueID);
        ResHeroCombinePlusReward plusRewardInfo = combineInfo.mPlusRewardInfo;
        if (plusRewardInfo != null)
        {
            ResHeroCombineItem.EDataType eType = HeroCombineInfoEx.GetDataType(iUniqueID);
            if (eType == ResHeroCombineItem.EDataType.Event)
            {
                if (plusRewardInfo.plusItemCount > 0 && string.IsNullOrEmpty(plusRewardInfo.DescKey) == false)
                {
                    LbShowText.text = plusRewardInfo.DescKey;
                }
                else
                {
                    LbShowText.text = string.Empty;
                }
            }
            else
            {
                if (plusRewardInfo.plusItemCount > 0 && Localization.Exists(plusRewardInfo.DescKey) == true)
                {
                    LbShowText.text = plusRewardInfo.Descript;
                }
                else
                {
                    LbShowText.text = string.Empty;
                }
            }
        }
        else
        {
            LbShowText.text = string.Empty;
        }
    }

	public void SetSelect(bool bValue)
	{	//선택상태 처리
		// SetActive is called only when the state actually changes.
		if (SpSelectLine != null && SpSelectLine.cachedGameObject.activeSelf != bValue)
        {
			SpSelectLine.cachedGameObject.SetActive(bValue);
		}
	}

    /// <summary>
    /// The old ticker is stopped first so that each entry runs at most one coroutine. A running
    /// cooldown starts the ticker and shows both label and clock. A count that should be displayed
    /// gets static progress text with the clock hidden. Otherwise both are hidden.
    /// </summary>
    void UpdateCombineCount()
    {
        if (CorEventTick != null)
        {
            StopCoroutine(CorEventTick);
            CorEventTick = null;
        }

        if (Singleton<AccountInfo>.instance.HeroCombineEx.isExistCoolTime(iUniqueID) == true )
        {
            CorEventTick = TickCombineCoolTime();
            StartCoroutine(CorEventTick);

            if (LbCombineCount.cachedGameObject.activeSelf == false)
            {
                LbCombineCount.cachedGameObject.SetActive(true);
            }

            if ( SpClockIcon.cachedGameObject.activeSelf == false )
            {
                SpClockIcon.cachedGameObject.SetActive(true);
            }
        }
        else if (Singleton<AccountInfo>.instance.HeroCombineEx.isDisplayCombineCount(iUniqueID) == true )
        {//1회용 레시피도 입력된 카운트 값은 보여줘야한다.
            UpdateCombinePerCount();

            if (LbCombineCount.cachedGameObject.activeSelf == false)
            {
                LbCombineCount.cachedGameObject.SetActive(true);
            }

            if (SpClockIcon.cachedGameObject.activeSelf == true)
            {
                SpClockIcon.cachedGameObject.SetActive(false);
            }
        }
        else
        {
            if (LbCombineCount.cachedGameObject.activeSelf == true)
            {
                LbCombineCount.cachedGameObject.SetActive(false);
            }

            if ( SpClockIcon.cachedGameObject.activeSelf == true )
            {
                SpClockIcon.cachedGameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Picks the monthly, weekly or daily end time by cooldown type, with any type other than
    /// monthly or weekly using the daily one. Remaining time is end time minus server time, so an
    /// end of 12:00:00 with a server time of 11:58:30 gives 1 minute 30 seconds. Above zero, the
    /// label gets the formatted time, a new line, a color tag and the completed-over-maximum
    /// counts, and bResetCoolTime becomes false. At zero or below nothing is drawn and it becomes
    /// true.
    /// </summary>
    void UpdateCombineLeftTime(ref bool bResetCoolTime)
    {
        HeroCombineItem combineInfo = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(iUniqueID);

        DateTime dtPrevTime;
        if (combineInfo.mCoolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Monthly)
        {
            dtPrevTime = Singleton<AccountInfo>.instance.HeroCombineEx.dtMonthlyEndTime;
        }
        else if (combineInfo.mCoolTimeInfo.eCoolTimeType == ResHeroCombineCoolTime.ECoolTimeType.Weekly)
        {
            dtPrevTime = Singleton<AccountInfo>.instance.HeroCombineEx.dtWeeklyEndTime;
        }
        else
        {
            dtPrevTime = Singleton<AccountInfo>.instance.HeroCombineEx.dtDailyEndTime;
        }

        int iCurIndex = combineInfo.iCompleteCount;
        int iMaxCount = combineInfo.mCoolTimeInfo.iMaxCount;

        TimeSpan leftTime = dtPrevTime.Subtract(AccountInfo.ServerTime);
        if ( leftTime > TimeSpan.Zero )
        {
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Utility.Game.GetTimeFormatEx(leftTime, true, string.Empty));
            Utility.Game.sharedSB.AppendLine();
            Utility.Game.sharedSB.Append("[FF1F1F]");
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroCombine_EventInfo), iCurIndex, iMaxCount);
            LbCombineCount.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;

            bResetCoolTime = false;
        }
        else
        {
            bResetCoolTime = true;
        }
    }

    /// <summary>
    /// Static progress text: a progress caption, a new line, then the completed count over the
    /// maximum.
    /// </summary>
    void UpdateCombinePerCount()
    {
        HeroCombineItem combineInfo = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(iUniqueID);
        int iCurIndex = combineInfo.iCompleteCount;
        int iMaxCount = combineInfo.mCoolTimeInfo.iMaxCount;

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(Localization.Get(LocKeys.HeroCombineProgress));
        Utility.Game.sharedSB.AppendLine();
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.HeroCombine_EventInfo), iCurIndex, iMaxCount);
        LbCombineCount.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }

    /// <summary>
    /// Waits one frame, then checks about once per second while the count label is active; a hidden
    /// label ends the loop, and only UpdateCombineCount starts a new one. On expiry the completed
    /// count is set to 0, the static progress text replaces the timer, and the loop ends.
    /// </summary>
    IEnumerator TickCombineCoolTime()
    {
        yield return null;
        bool bResetCoolTime = false;
        WaitForSeconds delay = new WaitForSeconds(1.0f);
        while (true)
        {
            if (LbCombineCount.cachedGameObject.activeSelf == true)
            {
                UpdateCombineLeftTime(ref bResetCoolTime);
                if (bResetCoolTime == true )
                {
                    HeroCombineItem combineInfo = Singleton<AccountInfo>.instance.HeroCombineEx.GetHeroCombineItem(iUniqueID);
                    combineInfo.iCompleteCount = 0;
                    UpdateCombinePerCount();
                    break;
                }
            }
            else
            {
                break;
            }
            yield return delay;
        }

        delay = null;
    }
    void OnClick()
    {
        // Clicks are ignored while buttons are globally disabled or a waiting indicator is
        // showing.
        if (UIButton.DisableAll == true || WaitingIndicator.PlayIndicator == true)
        {
            return;
        }

        Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

        // The recipe index is reported before the hero index.
        if (OnSelectedHeroCombineIndex != null)
        {
            OnSelectedHeroCombineIndex(iUniqueID);
        }

        if (OnSelectedHeroIndex !=null)
        {
            OnSelectedHeroIndex(iHeroIndex);
        }
	}


}
