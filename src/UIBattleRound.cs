/*
 * Shows the round indicator for a stage with two or three areas. SetMaxArea must come before
 * SetCurArea, because it stores the area count that SetCurArea checks; until then the widget stays
 * hidden. SetCurArea swaps the current-round sprite, slides it to its slot and marks the previous
 * round as cleared.
 */
using UnityEngine;

public class UIBattleRound : MonoBehaviour
{
	private Transform mTrans;
	protected GameObject mGo;
	public UISprite SpMainBG;
	public UISprite SpRound2;
	
	public UISprite SpCurRound;
	
	public UISprite[] SpRoundClear;

	private int iMaxArea = 0;
	private readonly float fMoveX = 96f;
	private readonly float fMoveStep = 96f;
	private static readonly string CurRoundImage = "ui_round_{0:D2}";

	[HideInInspector]public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	[HideInInspector]public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	void Awake ()
	{
		this.cachedGameObject.SetActive (false);
		for (int i=0; i<this.SpRoundClear.Length; ++i) {
			this.SpRoundClear [i].cachedGameObject.SetActive (false);
		}
	}

	public void SetMaxArea(int MaxArea)
	{
		// Only 2 or 3 areas are accepted; any other value leaves the indicator hidden and iMaxArea
		// unchanged.
		if ( MaxArea < 2 || MaxArea > 3 ) {
			return ;
		}
		this.iMaxArea = MaxArea;
		if (this.iMaxArea == 2) {
			this.SpRound2.cachedGameObject.SetActive (false);
		}
		this.cachedGameObject.SetActive (true);
	}

	public void SetCurArea(int iCurArea)
	{
		if ( iCurArea < 1 || iCurArea > this.iMaxArea ) {
			return ;
		}

		Utility.Game.sharedSB.Length = 0;
		// Formats the sprite name with a two-digit round number, giving for example "ui_round_02"
		// for round 2.
		Utility.Game.sharedSB.AppendFormat (CurRoundImage, iCurArea);
		this.SpCurRound.spriteName = Utility.Game.sharedSB.ToString ();
		Utility.Game.sharedSB.Length = 0;

		Vector3 nextPos = this.SpCurRound.cachedTransform.localPosition;
		// Target x with 3 areas is −96, 0 or 96 for rounds 1, 2 and 3; with 2 areas it is −96 or
		// 96.
		if (iCurArea == 1) {
			nextPos.x = -this.fMoveStep;
		} else if ( iCurArea == 2) {
			if (this.iMaxArea == 3) {
				nextPos.x = 0.0f;
			} else {
				nextPos.x = this.fMoveStep;
			}
			
		} else {
			nextPos.x = this.fMoveStep;
		}

		TweenPosition tween = TweenPosition.Begin (this.SpCurRound.cachedGameObject, 3f, nextPos);
		// Uses scaled time, so the three-second slide speeds up along with the battle speed.
		tween.ignoreTimeScale = false;

		// Round 2 marks SpRoundClear[0] and round 3 marks [1]; round 1 marks nothing.
		int MinusIndex = iCurArea-2;
		if ( MinusIndex < 0 || MinusIndex >= this.SpRoundClear.Length ) {
			return ;
		}

		this.SpRoundClear [MinusIndex].cachedGameObject.SetActive (true);
	}
}
