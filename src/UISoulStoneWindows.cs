/*
 * Fills a table with hero rows in one of two modes, chosen by OpenUI from the spell book's item:
 * the player's collected soul stones, or the heroes a special spell book offers for a month.
 * CreateHeroUI grows or shrinks the pool of rows in uiHeroList to match the count to show. In
 * special mode IsCurrentMonth toggles between this month and next, and UpdateSpecialBookHeros
 * picks that month's hero set. The Tick coroutine checks once per wait until a refresh time
 * passes, then reopens this window or the summon UI.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UISoulStoneWindows : MonoBehaviour 
{
	public enum eUIType
	{
		SoulStone,
		SpecialSummon,
	}

    GameObject mGo;
    GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    List<UISoulStoneHero> uiHeroList = new List<UISoulStoneHero>();

    bool IsCurrentMonth = false;

    public UILabel LbTitle;
    public UILabel LbRemainTime;
    public UITable SoulStonTable;
    public GameObject BtSwapMonth;
    public UILabel LbSwapMonth;

    ResSpellsBook spellBook;

    public void OpenUI(ResSpellsBook InSpellBook)
    {
        spellBook = InSpellBook;

        ResItem resitem = Singleton<ResourceManager>.instance.GetResItem(spellBook.ItemIndex);

        // This index is tested before the type check, so that item takes the soul-stone branch
        // whatever its type.
        if (resitem.Index == 90003)
        {
            UpdateSoulStoneData();
            LbTitle.text = Localization.Get(LocKeys.SoulStoneMy);
			LbRemainTime.text = string.Empty;
            BtSwapMonth.SetActive(false);
            cachedGameObject.SetActive(true);
        }
		else if (resitem.Type == ResItem.eType.Specialspells)
		{
			LbTitle.text = Localization.Get(LocKeys.SummonHeros);
			// Set to false so the SwapMonth call just after flips it to true, and opening starts
			// on the current month.
			IsCurrentMonth = false;
			SwapMonth();
			cachedGameObject.SetActive(true);
            // An earlier countdown is stopped first so reopening does not leave a second Tick
            // running.
            if (CorTick != null)
            {
				StopCoroutine(CorTick);
                CorTick = null;
            }
			StartCoroutine(CorTick = Tick());
		}
		else
		{
			CloseUI();
		}
    }

    void CreateHeroUI(int Count)
    {
        // Example: with 5 rows, Count 3 gives diff -2 and the first two rows are destroyed; Count
        // 7 gives diff 2 and two rows are added.
        int diff = Count - uiHeroList.Count;
        if (0 < diff)
        {
            Transform parent = SoulStonTable.transform;
            UnityEngine.Object prefab = UISummon.GetPrefab_UISoulStoneHero();

            for (int i = 0; i < diff; i++)
            {
                GameObject go = Instantiate(prefab) as GameObject;
                Transform goTransform = go.transform;
                goTransform.parent = parent;
                goTransform.localPosition = Vector3.zero;
                goTransform.localRotation = Quaternion.identity;
                goTransform.localScale = Vector3.one;

                UISoulStoneHero uiHero = go.GetComponent<UISoulStoneHero>();
                uiHeroList.Add(uiHero);
            }
        }
        else
        {
            if (0 < uiHeroList.Count)
            {
                while (Count < uiHeroList.Count)
                {
                    // Rows are taken from the front until only Count remain; the caller refills
                    // the survivors with SetData.
                    NGUITools.DestroyImmediate(uiHeroList[0].gameObject);
                    uiHeroList.RemoveAt(0);
                }
            }
        }
    }

    public void UpdateSoulStoneData()
    {
        CreateHeroUI(Singleton<AccountInfo>.instance.DicSoulStoneCounts.Count);

        int i = 0;
        // Row i gets the i-th dictionary entry in enumeration order, with the hero index as key
        // and the stone count as value.
        foreach (KeyValuePair<int, int> kp in Singleton<AccountInfo>.instance.DicSoulStoneCounts)
        {
            uiHeroList[i].SetData(eUIType.SoulStone, kp.Key, kp.Value);
            i += 1;
        }

        SoulStonTable.repositionNow = true;

        cachedGameObject.SetActive(true);
    }

    // 스펠북이나 추가 정보가 변경 되어야 호출
    public void UpdateSpecialBookHeros()
    {
        // With no special entries nothing is rebuilt, and rows and labels keep what they showed
        // before.
        if (spellBook.SpecilInfo.Length <= 0)
            return;

        DateTime StartTime = AccountInfo.ServerTime;
        if (!IsCurrentMonth)
            StartTime = StartTime.AddMonths(1);

        // Example: viewing next month in December gives StartTime in January and month 0, so with
        // 3 entries index 0 is used; March would give 2 % 3 = 2.
        int month = StartTime.Month - 1;
        int nextIndex = month % spellBook.SpecilInfo.Length;
        int iheroCount = spellBook.SpecilInfo[nextIndex].Heros != null ? spellBook.SpecilInfo[nextIndex].Heros.Length : 0;

        CreateHeroUI(iheroCount);

        for (int i = 0; i < iheroCount; i++)
            uiHeroList[i].SetData(eUIType.SpecialSummon, spellBook.SpecilInfo[nextIndex].Heros[i], 0);

        SoulStonTable.repositionNow = true;

        var StartDate = spellBook.GetStartDateTime();
        if (StartDate <= Utility.Game.DBTimeMinValue)
        {
            // 현제 서버가 스펠북 정지한 상태이다. NEXT 버튼 이다.
            // 다음달 1일 00시 00분까지의 시간을 구해라... 
            System.DateTime RefreshTime = AccountInfo.ServerTime.AddMonths(IsCurrentMonth ? 1 : 2);
            // Example: server time 20 May while viewing the current month gives 20 June, truncated
            // here to 1 June 00:00; viewing next month gives 1 July.
            RefreshTime = new System.DateTime(RefreshTime.Year, RefreshTime.Month, 1, 0, 0, 0);
            TimeSpan ts = RefreshTime.Subtract(AccountInfo.ServerTime);

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Refresh));
			Utility.Game.sharedSB.Append(Utility.Game.stringColon);
			Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
			Utility.Game.sharedSB.Append(Utility.Game.GetTimeFormatEx(ts, false, Localization.Get(LocKeys.After)));
			LbRemainTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

            BtSwapMonth.SetActive(true);
        }
        else
        {
            BtSwapMonth.SetActive(false);
            LbRemainTime.text = string.Empty;
        }

        cachedGameObject.SetActive(true);
    }

    void SwapMonth()
    {
        // Flips first, so the label names the other month the button will switch to; the rows are
        // then rebuilt for the new month.
        IsCurrentMonth = !IsCurrentMonth;
        LbSwapMonth.text = IsCurrentMonth ? Localization.Get(LocKeys.ShowNextMonth) : Localization.Get(LocKeys.ShowCurMonth);
        UpdateSpecialBookHeros();
    }

    public void OnClick_SwapMonth()
    {
        SwapMonth();
    }

    public void CloseUI()
    {
		// Only the reference is cleared; deactivating the game object also stops the coroutines
		// running on it in Unity.
		CorTick = null;
        cachedGameObject.SetActive(false);
    }

    IEnumerator CorTick = null;
	IEnumerator Tick()
	{
        System.DateTime StartDate = spellBook.GetStartDateTime();
        System.DateTime RefreshTime;
        // The target is fixed once when the coroutine starts: the first of next month for a book
        // with no running period, otherwise the book's end time.
        if (StartDate <= Utility.Game.DBTimeMinValue)
        {
            RefreshTime = AccountInfo.ServerTime.AddMonths(1);
            RefreshTime = new System.DateTime(RefreshTime.Year, RefreshTime.Month, 1, 0, 0, 0);
        }
        else
            RefreshTime = spellBook.GetEndDateTime();
		while (true)
		{
			TimeSpan ts = RefreshTime.Subtract(AccountInfo.ServerTime);
			// Once the target passes, a book with no period reopens this window, which restarts
			// Tick; otherwise the summon UI's selected book is cleared and that UI is reopened.
			if (ts <= TimeSpan.Zero)
			{
                if (StartDate <= Utility.Game.DBTimeMinValue)
                {
                    OpenUI(spellBook);
                }
                else
                {
                    UISummon uiSummon = MainLobbyController.mc.GetUI(eUI.UI_HERO_SUMMON) as UISummon;
                    uiSummon.SelectedBook = null;
                    uiSummon.OpenUI();
                }
				break;
			}
			yield return Utility.Game.WaitSeconds_1;
		}
	}
}
