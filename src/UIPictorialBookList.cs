using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 도감 리스트 (9개 생성 스크롤)
/// </summary>
public class UIPictorialBookList : MonoBehaviour
{
	/// <summary>
	/// Nine pooled rows are recycled by the wrap content; every array and loop below assumes this
	/// count.
	/// </summary>
	private const int WrapItemMax = 9;	// 중간 점프를 해야하므로 9개로 생성

	protected GameObject mGo;
	/// <summary>Game object cached for faster access. It's actually a lot faster to use 'cachedGameObject' instead of 'gameObject'.</summary>
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	[SerializeField] private UIPictorialBook PictorialMain;
	[SerializeField] private UIScrollView PictorialScroll;
	[SerializeField] private UIWrapContent WrapContent;
	[SerializeField] GameObject GoNew;
	[SerializeField] UISprite SpBG;
	/// <summary>
	/// 화면높이에 따른 배경 높이조정
	/// </summary>
	private float OldScrollHeight;

	/// <summary>
	/// 종족별 영웅인덱스 리스트
	/// </summary>
	private List<int> HeroList = new List<int>();
	[SerializeField] private UIPictorialBookItem[] bookItems = new UIPictorialBookItem[WrapItemMax];

	private enum eRaceSort
	{
		Alliance,		// 연합
		Nature,			// 자연
		Emperor,		// 제국
		Angel,			// 천족
		Devil,			// 마족
		END
	}

	private EPictorialBookHeroFilter eRefHeroFilter = EPictorialBookHeroFilter.None;	// 보유 인벤 리스트에서 들어 온 필터(또는 도감UI 종족선택)
	private Dictionary<int, List<int>> DicHeroGroupInfos = new Dictionary<int, List<int>>();	// <영웅의 그룹ID, 해당 그룹ID의 진화별 항목 list>
	private List<int> ListHeroGroups = new List<int>();	// WrapContent의 그룹ID 또는 종족이 들어간다
	/// <summary>
	/// 현재 표시되고 있는 보상중에 획득가능한 상자들
	/// </summary>
	private List<int> CanRewardDataIndexs = new List<int>();

	void Awake()
	{
		WrapContent.onInitializeItem = OnInitializePictorial;

		for (int i = 0; i < bookItems.Length; ++i)
		{
			// 각 영웅마다 이벤트리스너 달아주기
			for (int j = 0; j < bookItems[i].heroInfos.Length; j++)
			{
				bookItems[i].heroInfos[j].OnSelectedHeroIndex = OnSelectHeroIndex;
			}
			bookItems[i].Init();
		}

		OldScrollHeight = SpBG.height;
	}

	void OnEnable()
	{
		// A scale of 1 leaves the height unchanged; e.g. scale 0.8 gives offset 0.2, 300*0.2=60,
		// plus 60*0.2=12, so height 372.
		float fResolutionOffset = 1f - Utility.Screen.uiResolutionScale;
		float fResult = (OldScrollHeight * fResolutionOffset);
		fResult += fResult * fResolutionOffset;	// 가중치 올려주기
		SpBG.height = (int)(OldScrollHeight + fResult);
	}

	/// <summary>
	/// New버튼 클릭시 해당 영웅그룹으로 이동
	/// </summary>
	public void OnClickGoNew()
	{
		if(CanRewardDataIndexs.Count <= 0)
			return;

		//60개 까지는 맨밑까지가 안됨 보완 : 현재 인덱스가 나보다 아래에 잇으면 맨밑으로 중단점 설정
		float fIndex = CanRewardDataIndexs[0] * WrapContent.itemSize - 56f;
		float fResult;
		// With five or fewer rows this bound is zero or negative, so the target is capped at that
		// value.
		if(fIndex > WrapContent.itemSize * (ListHeroGroups.Count - 5))
		{
			fResult = WrapContent.itemSize * (ListHeroGroups.Count - 5);
			fIndex = fResult;
		}
		else
		{
			fResult = fIndex;
		}
		fIndex = fResult;

		SpringPanel.Begin(PictorialScroll.cachedGameObject, new Vector3(0, fIndex), 8f);
	}



	/// <summary>
	/// 우측 도감 전체 데이터 갱신
	/// </summary>
	public void UpdatePictorial(EPictorialBookHeroFilter InHeroFilter, Dictionary<ResCreature.eRace, Dictionary<int, List<int>>> pictorial)
	{
		eRefHeroFilter = InHeroFilter;
		DicHeroGroupInfos.Clear();
		ListHeroGroups.Clear();

		// 종족별 기본 영웅정보 아래에 진화체 정보가 있었다
		for (int i = 0; i < (int)eRaceSort.END; i++)
		{
			eRaceSort eSort = (eRaceSort)i;
			ResCreature.eRace eType = Utility.Game.ParseToEnum<ResCreature.eRace>(eSort.ToString(), true);

			if (!pictorial.ContainsKey(eType))
				continue;

			// The race value itself is stored as a row key ahead of its groups; keys above
			// 100000000 mark hero groups, all others race headers.
			ListHeroGroups.Add((int)eType);
			List<int> listHeros = new List<int>();
			foreach(KeyValuePair<int, List<int>> itr in pictorial[eType])
			{
				listHeros.Add(itr.Key);
				// When a group key repeats across races, the first race's evolution list is kept.
				if(!DicHeroGroupInfos.ContainsKey(itr.Key))
				{
					DicHeroGroupInfos[itr.Key] = itr.Value;
				}
			}
			// Group keys are sorted ascending within each race.
			listHeros.Sort(CompareGradeFunc);
			ListHeroGroups.AddRange(listHeros);
		}

		// 보상이 있는 데이터들을 다 찾아낸다
		CheckExistReward();


		// 영웅별로 리스트를 갱신한 전제로 리스트들 UI 초기화
		WrapContent.minIndex = -1 * (ListHeroGroups.Count - 1); // 중간에 렌더러 점프가 있어보임 - 더 밑으로 들어가는 문제 방지
		for (int i = 0; i < bookItems.Length; i++)
		{
			// Pooled rows beyond the row count stay hidden when the list is shorter than nine.
			bookItems[i].cachedGameObject.SetActive(i < ListHeroGroups.Count);
		}

		// wrapContent 켜지지 않았으면 켜주기 이유는 첫 오픈시 활성화 되기전 세팅하는 문제 해결하기 위한 우회도로
		if (!WrapContent.cachedGameObject.activeSelf)
			WrapContent.cachedGameObject.SetActive(true);
		
		WrapContent.ResetChildPositions();
		PictorialScroll.ResetPosition();
		PictorialScroll.DisableSpring();


		// 종족 그룹이 아닌 첫 영웅 그룹의 영웅을 선택한다
		for (int i = 0; i < ListHeroGroups.Count; i++)
		{
			int iKey = ListHeroGroups[i];
			if (iKey <= 100000000)
				continue;

			if(DicHeroGroupInfos.ContainsKey(iKey) && DicHeroGroupInfos[iKey].Count > 0)
			{
				OnSelectHeroIndex(DicHeroGroupInfos[iKey][0]);
				break;
			}
		}
	}

	/// <summary>
	/// onInitialize삽입됨, 스크롤 될때마다 호출 -> 이 함수에서 보여지는 WrapIndex에 해당되는 도감 데이터 설정해준다
	/// </summary>
	private void OnInitializePictorial(GameObject go, int wrapIndex, int realIndex)
	{
		// realIndex arrives as zero or negative because minIndex is negative.
		realIndex = Mathf.Abs(realIndex);
		if(ListHeroGroups.Count > realIndex)
		{
			if (!bookItems[wrapIndex].cachedGameObject.activeSelf)
				bookItems[wrapIndex].cachedGameObject.SetActive(true);

			int iGroupKey = ListHeroGroups[realIndex];
			if (iGroupKey > 100000000)
			{
				// 영웅그룹별 데이터가 있으면
				if (DicHeroGroupInfos.ContainsKey(iGroupKey))
				{
					bookItems[wrapIndex].SetDataHero(eRefHeroFilter, realIndex, iGroupKey, DicHeroGroupInfos[iGroupKey]);
					// 실제 도감데이터리스트와 보여지는 웹컨텐츠의 인덱스가 같다.
					UpdateExistRewardMark(wrapIndex);
				}
				else
				{
					if (bookItems[wrapIndex].cachedGameObject.activeSelf)
						bookItems[wrapIndex].cachedGameObject.SetActive(false);
				}
			}
			else // 종족 그룹
			{
				ResCreature.eRace eType = (ResCreature.eRace)iGroupKey;
				bookItems[wrapIndex].SetDataRace(eRefHeroFilter, realIndex, eType);
			}
		}
		else
		{
			if (bookItems[wrapIndex].cachedGameObject.activeSelf)
				bookItems[wrapIndex].cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 보상받아가라는 마크가 있는 영웅정보를 리스트에 다 담아놓는다 -> 체크하기 위한 리스트
	/// </summary>
	private void CheckExistReward()
	{
		CanRewardDataIndexs.Clear();
		for (int i = 0; i < ListHeroGroups.Count; ++i)
		{
			// The DeathKnight filter switches the reward check to its death knight variant.
			if (Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(ListHeroGroups[i], eRefHeroFilter == EPictorialBookHeroFilter.DeathKnight))
			{
				CanRewardDataIndexs.Add(i);
			}
		}
	}

	/// <summary>
	/// 보상를 받아가는 마크가 있다면 활성화
	/// </summary>
	private void UpdateExistRewardMark(int wrapIndex)
	{
		GoNew.SetActive(CanRewardDataIndexs.Count > 0);
	}

	/// <summary>
	/// 이벤트리스너.영웅이 선택되면 호출된다
	/// </summary>
	public void OnSelectHeroIndex(int heroIndex)
	{
		PictorialMain.OnSelectHero(heroIndex);
	}

	public void UpdateListData()
	{
		CheckExistReward();
		WrapContent.UpdateDatas();
	}

	/// <summary>
	/// Plain ascending integer order.
	/// </summary>
	public static int CompareGradeFunc(int left, int right)
	{
		if (left < right)
			return -1;

		if (left > right)
			return 1;

		return 0;
	}

}
