/*
 * A label that, while the arena cup apply period is running, cycles through its localization keys
 * every fIdleDuration seconds. Each new text fades in over fSwitchDuration while an effect object
 * is shown. Once the period is no longer running, the label returns to the first key and the
 * effect is hidden. Every enable restarts the cycle from the first key.
 */
using UnityEngine;
using System.Collections;

public class TweenSwitchText : MonoBehaviour
{
	public enum ESwitchCondition
	{
		ArenaCup_Apply,
	}

	private delegate bool DeleCheckCondition();

	[SerializeField]
	private ESwitchCondition eCondition;
	[SerializeField]
	private string[] LocKeys = new string[2];

	private int iDisplayOrder;
	[SerializeField]
	private float fIdleDuration;
	[SerializeField]
	private float fSwitchDuration;

	[SerializeField]
	private UILabel Label;
	[SerializeField]
	private GameObject GmFX;

	private DeleCheckCondition OnEventCheckCondition;

	void Awake()
	{
		if (GmFX != null)
		{
			GmFX.SetActive(false);
		}

		switch (eCondition)
		{
			case ESwitchCondition.ArenaCup_Apply:
			{
				// Only ArenaCup_Apply sets a check; any other condition would leave the delegate
				// null.
				OnEventCheckCondition = new DeleCheckCondition(CheckArenaCupApply);
			}
			break;
		}

		iDisplayOrder = 0;
	}

	void OnEnable()
	{
		iDisplayOrder = 0;
		Label.text = Localization.Get(LocKeys[iDisplayOrder]);

		if (CheckArenaCupApply() == false)
			return;

		if (GmFX != null)
		{
			GmFX.SetActive(true);
		}

		StartCoroutine(CorSwitchFunc());
	}

	private IEnumerator CorSwitchFunc()
	{
		while (true)
		{
			yield return new WaitForSeconds(fIdleDuration);

			// With two keys, the index goes 0, 1, 0, 1 and so on.
			iDisplayOrder = ++iDisplayOrder % LocKeys.Length;
			Label.text = Localization.Get(LocKeys[iDisplayOrder]);

			// The check comes after the text switch, so PostSwitchFuncCompleted overwrites that
			// last switch with key 0.
			if (CheckArenaCupApply() == false)
			{
				PostSwitchFuncCompleted();
				break;
			}

			// Alpha is set to zero first so the tween fades the new text in from invisible to
			// opaque.
			Label.alpha = 0;
			TweenAlpha.Begin(Label.cachedGameObject, fSwitchDuration, 1);
		}
	}

	private bool CheckArenaCupApply()
	{
		return Singleton<AccountInfo>.instance.ArenaCup.CheckDoingRound(ArenaCupInfo.EPeriod.Apply);
	}

	private void PostSwitchFuncCompleted()
	{
		switch (eCondition)
		{
			case ESwitchCondition.ArenaCup_Apply:
			{
				Label.text = Localization.Get(LocKeys[0]);
			}
			break;
		}

		if (GmFX != null)
		{
			GmFX.SetActive(false);
		}
	}
}
