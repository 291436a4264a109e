/*
 * Fills a raid grade row with three ranks per grade: Grade 2 gives the rank text 4~6 and a score
 * range from rank 4's MinValue to rank 6's MaxValue. When the top rank equals 30, the upper score
 * is left off, giving an open range such as "min~".
 */
using UnityEngine;

public class UIRaidGradeItem : MonoBehaviour
{
	[SerializeField]
	private int Grade;

	[SerializeField]
	private UILabel LbRankRange;
	[SerializeField]
	private UILabel LbScoreRange;

	void Start()
	{
		int curGrade = Grade * 3;
		int pastGrade = curGrade - 2;
		ResRaidRankMark pastRankMark = ResourceManager.instance.GetResRaidRankMark(pastGrade);

		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(pastRankMark.MinValue);
		Utility.Game.sharedSB.Append('~');
		if (curGrade != 30)
		{
			ResRaidRankMark curRankMark = ResourceManager.instance.GetResRaidRankMark(curGrade);
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), curRankMark.MaxValue);
		}
		LbScoreRange.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(pastGrade);
		Utility.Game.sharedSB.Append('~');
		Utility.Game.sharedSB.Append(curGrade);
		LbRankRange.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}
}
