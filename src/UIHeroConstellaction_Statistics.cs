/*
 * Shows server statistics for the hero chosen in WikiInfo as bars, plus a list of contents with
 * grades. Init hides the panel and sends a new request only when the constellation changes;
 * otherwise it just calls RefreshDele. RequestAnalysis empties the shared statistics list and
 * contents dictionary before sending. On success, NetRequestAnalysis finds the largest value,
 * sorts the list, fills or hides the contents labels, shows the panel and calls RefreshUI.
 * RefreshUI draws each bar at its value divided by that largest value and shows the refresh date.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIHeroConstellaction_Statistics : MonoBehaviour
{
	protected GameObject mGo;

	/// <summary>
	/// Called by Init when no request is needed, by ChangeHero, and once per bar in RefreshUI.
	/// </summary>
	[HideInInspector]	public EmptyDelegate RefreshDele;

	public enum eGraphType
	{
		Heroes,
		Constellations
	}
	
	public UILabel LbRefreshTime;

	public UIStatisticsConstellGraphItem[] uiConstellationGraphItem;

	// 종류는 많지않으며 0, 1, 2 정도면 충분하다.
	public UILabel[]	LbContentsName;
	public UILabel[]	LbContentsGrade;

	/// <summary>
	/// Starts at MAX, so the first Init with any other constellation sends a request.
	/// </summary>
	ResCreature.eConstellation	selectedConstellation = ResCreature.eConstellation.MAX;

	[HideInInspector] public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public void Init(
		ResCreature.eConstellation con,
		EmptyDelegate refreshDele = null)
	{
		cachedGameObject.SetActive(false);

		// A null refreshDele keeps the callback set by an earlier Init.
		if (refreshDele != null)
			RefreshDele = refreshDele;

		if ( selectedConstellation != con )
		{
			selectedConstellation = con;

			RequestAnalysis();			
		}
		else
		{
			if (RefreshDele != null)
				RefreshDele();
		}
	}

	/// <summary>
	/// Redraws the bars for another constellation from the data already held, without a new request
	/// and without touching fill amounts.
	/// </summary>
	public void ChangeHero(ResCreature.eConstellation con)
	{
		int iItemCount = 0;

		for ( iItemCount = 0 ; iItemCount < Singleton<AccountInfo>.instance.StatisticsItems.Count; ++iItemCount )
		{
			uiConstellationGraphItem[iItemCount].SetData(Singleton<AccountInfo>.instance.StatisticsItems[iItemCount].Key,
				Singleton<AccountInfo>.instance.StatisticsItems[iItemCount].Value, true, con, eGraphType.Constellations);
		}

		if (RefreshDele != null)
			RefreshDele();
	}

	public void CloseUI()
	{
		cachedGameObject.SetActive(false);
	}			

	/// <summary>
	/// Largest statistics value from the last reply, used as the denominator for every bar's fill.
	/// </summary>
	double dBaseValue;

	public void RequestAnalysis()
	{
		// Both collections are emptied before sending, so they stay empty until the reply arrives.
		Singleton<AccountInfo>.instance.StatisticsItems.Clear();
		Singleton<WikiInfo>.instance.DicContentsUsingGrade.Clear();

		NetWork_Load_Hero_Analysys analysis = (NetWork_Load_Hero_Analysys)Singleton<NetWorkObject>.instance.GetPacket(
			PacketCode.COMM_PROTOCOL_LOAD_HERO_ANALYSYS,
			NetRequestAnalysis );

		analysis.Send( Singleton<WikiInfo>.instance.HeroIndex );
	}

	void NetRequestAnalysis(ErrorCode Code)
	{
		if (Code == ErrorCode.none)
		{
			if (Singleton<AccountInfo>.instance.StatisticsItems != null && Singleton<AccountInfo>.instance.StatisticsItems.Count > 0)
				cachedGameObject.SetActive( true );

			// Starting from double.MinValue, the loop keeps the maximum; e.g. values 40, 100 and
			// 25 give 100. An empty list sets it to 0.
			dBaseValue = double.MinValue;

			if (Singleton<AccountInfo>.instance.StatisticsItems.Count > 0)
			{
				for ( int i = 0; i < Singleton<AccountInfo>.instance.StatisticsItems.Count; i++ )
				{
					if (dBaseValue < Singleton<AccountInfo>.instance.StatisticsItems[i].Value)
						dBaseValue = Singleton<AccountInfo>.instance.StatisticsItems[i].Value;
				}
			}
			else
			{
				dBaseValue = 0.0;
			}

			Singleton<AccountInfo>.instance.StatisticsItems.Sort ( CompareStatisticsItem );

			if (LbContentsName != null && LbContentsGrade != null)
			{
				// Labels are filled in dictionary order, one name/grade pair per entry. A null or
				// empty key from ResourceManager leaves that label's previous text.
				IEnumerator<KeyValuePair<ResContentsNameKey.eContentsState, int>> itr = Singleton<WikiInfo>.instance.DicContentsUsingGrade.GetEnumerator();
				try
				{
					// iIndex ends at the last filled pair, or -1 for an empty dictionary. The loop
					// that follows hides every pair after it, e.g. two entries with three label
					// pairs hides pair 2.
					int iIndex = -1;
					while (itr.MoveNext())
					{
						++iIndex ;
						KeyValuePair<ResContentsNameKey.eContentsState, int> cur = itr.Current;
						if (!LbContentsName[iIndex].cachedGameObject.activeSelf)
							LbContentsName[iIndex].cachedGameObject.SetActive(true);
						if (!LbContentsGrade[iIndex].cachedGameObject.activeSelf)
							LbContentsGrade[iIndex].cachedGameObject.SetActive(true);
						string nameKey = Singleton<ResourceManager>.instance.GetContentsNameKey(cur.Key);
						if ( !string.IsNullOrEmpty(nameKey) )
						{
							LbContentsName[iIndex].text = Localization.Get(nameKey);
						}

						nameKey = Singleton<ResourceManager>.instance.GetContentsGradeKey(cur.Value);
						if ( !string.IsNullOrEmpty(nameKey) )
						{
							LbContentsGrade[iIndex].text = Localization.Get(nameKey);
						}
					}

					// 서버에서 보내지 않은경우..
					// 이전 Contents가 활성화되지않았거나 일부가 활성화되지 않았을수 있으므로 해당 처리
					while(LbContentsName.Length > iIndex + 1 && LbContentsGrade.Length > iIndex + 1)
					{
						iIndex ++ ;
						if (LbContentsName[iIndex].cachedGameObject.activeSelf)
							LbContentsName[iIndex].cachedGameObject.SetActive(false);

						if (LbContentsGrade[iIndex].cachedGameObject.activeSelf)
							LbContentsGrade[iIndex].cachedGameObject.SetActive(false);
					}

				}
				finally
				{
					// The enumerator is disposed even if a lookup above throws.
					itr.Dispose();
				}
			}

			
			// Shown here even when the list is empty.
			if ( !cachedGameObject.activeSelf )
				cachedGameObject.SetActive(true);
			RefreshUI();
		}
	}

	/// <summary>
	/// Linear search for the entry whose key equals the group index. Returns -1 when no entry
	/// matches or the list is null.
	/// </summary>
	int FindIndexStatisticsItem(int InHeroGroupIndex)
	{
		if ( null == Singleton<AccountInfo>.instance.StatisticsItems )
			return -1;

		for (int i = 0; i < Singleton<AccountInfo>.instance.StatisticsItems.Count; ++i)
			if (Singleton<AccountInfo>.instance.StatisticsItems[i].Key == InHeroGroupIndex)
				return i;

		return -1;
	}

	// 첫번째 Bar에 따른 Rank 관계
	public void RefreshUI()
	{
		int iItemCount = 0;
		// Takes the constellation from WikiInfo, replacing the one stored by Init.
		selectedConstellation = Singleton<WikiInfo>.instance.eLastConstellation;

		for ( iItemCount = 0 ; iItemCount < Singleton<AccountInfo>.instance.StatisticsItems.Count; ++iItemCount )
		{
			// Each bar is hidden, given its data, and then shown again.
			if (uiConstellationGraphItem[iItemCount].cachedGameObject.activeSelf)
				uiConstellationGraphItem[iItemCount].cachedGameObject.SetActive(false);

			uiConstellationGraphItem[iItemCount].SetData(Singleton<AccountInfo>.instance.StatisticsItems[iItemCount].Key,
				Singleton<AccountInfo>.instance.StatisticsItems[iItemCount].Value, true, selectedConstellation, eGraphType.Constellations);

			// 값 설정에 대한 부분을 MapHeroGroupStatistics 리스트로 통계치 계산 되도록 룰을 정했으므로
			// 각 Item에 대한 Prepab에 대한 스크립트 2개를 만드는것은 복잡해지도 불필요하다.
			// 따라서 루틴을 간소화 했다.
			float fValue = (float)(Singleton<AccountInfo>.instance.StatisticsItems[iItemCount].Value / dBaseValue);
			// The fill is the value over the largest value, so with a largest of 100 a value of 40
			// fills 0.4 and the top bar fills 1.
			uiConstellationGraphItem[iItemCount].SetFillAmount(fValue);
			uiConstellationGraphItem[iItemCount].cachedGameObject.SetActive(true);

			if (RefreshDele != null)
				RefreshDele();
		}

		// A refresh time later than DateTime.MinValue is shown as a yyyy-MM-dd date inside the
		// localized text; otherwise the label is blanked.
		if (Singleton<AccountInfo>.instance.DTStatisticsRefreshTime > System.DateTime.MinValue)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Statistics_RefreshTime), Singleton<AccountInfo>.instance.DTStatisticsRefreshTime.ToString("yyyy-MM-dd"));
			LbRefreshTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			LbRefreshTime.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Orders by value descending, with ties ordered by key ascending. Example: (7,50), (3,50),
	/// (9,80) sorts to (9,80), (3,50), (7,50).
	/// </summary>
	int CompareStatisticsItem(KeyValuePair<int, double> lhs, KeyValuePair<int, double> rhs)
	{
		if (lhs.Value > rhs.Value)
			return -1;
		else if (lhs.Value < rhs.Value)
			return 1;
		else
		{
			if (lhs.Key > rhs.Key)
				return 1;
			else if (lhs.Key < rhs.Key)
				return -1;
			else
				return 0;
		}
	}
}
