/*
 * Shows a pooled damage, heal or miss number above a unit with a scale pop, a rise and a fade.
 * Play picks the text and colors from the hit type and its critical and skill flags, then
 * activates the object, which restarts the TweenScale in OnEnable. When the pop ends,
 * onFinishedTweenScale sets MoveEndTime, and from then on Update lifts the label by
 * DisappearHeight along animationCurve. CCDamage labels instead play the TweenRotation and stay at
 * a higher fixed offset. Tick, which the caller drives, fades alpha and calls onFinished after
 * LifeTime.
 */
using UnityEngine;
using System;
using System.Text;

[RequireComponent(typeof(TweenScale))]
public class DamageTextController : MonoBehaviour
{
	public const float Default_AddHeight = 20.0f;

	public static readonly string MissText = "m";
	public static readonly string HealTextFormat = "+{0}";
	public static readonly string DamageTextFormat = "-{0}";

	public static readonly Color TopFontSkillColor = new Color(1f, 0.72156864f, 0.12156863f);
	public static readonly Color BottomFontSkillColor = new Color(1f, 0.6f, 0f);

	/// <summary>
	/// Static, so every instance shares one builder; Play empties it after reading the text.
	/// </summary>
	private static StringBuilder	sb = new StringBuilder();

	private TweenScale tweenScale;
	private TweenRotation tweenRotation;
 	private UILabel damageText;

	public float FromScale = 0.6f;
	public float ToScale = 1.2f;
	public float CriticalToScale = 1.8f;
	public float LifeTime = 1.5f;
	public float AddHeight = Default_AddHeight;
	public float AddDamageHeight = Default_AddHeight;

	public float duration = 1.0f;
	public float DisappearHeight = 100f;

	public AnimationCurve animationCurve = new AnimationCurve( new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 0.0f));

	private float MoveEndTime;
	private float StartTime;

	private Transform	cachedTransform;
	private GameObject	cachedGameObject;

	private Unit	Owner;
	private float	fAmount;
	private UnitDamageHUDManager.UDH_Type	Type;
	private bool	bIsCritical, bIsSkill;

	public UnitDamageHUDManager.UnitDamageHUD.onFinishedTextEffect onFinished;

	public Unit owner { set { Owner = value; } }

    /// <summary>
    /// Public so it can serve as the TweenScale finish callback, and also reached through
    /// SkipTweenScale. Starting the rise here keeps the label still during the pop.
    /// </summary>
    public void onFinishedTweenScale()
    {
		MoveEndTime = Time.time + duration;

		if(IsUsableTweenRotation())
		{
			tweenRotation.ResetToBeginning();
			tweenRotation.PlayForward();
		}
	}

	bool IsUsableTweenRotation()
	{
		// Only CCDamage rotates; that type also skips the rise and gets AddDamageHeight instead.
		return Type == UnitDamageHUDManager.UDH_Type.CCDamage;
	}

	void Awake()
	{
		tweenScale = GetComponent< TweenScale >();
		tweenRotation = GetComponent< TweenRotation >();
		// Rotation stays off until the scale pop ends.
		tweenRotation.enabled = false;

		damageText = GetComponent< UILabel >();
		cachedTransform	= transform;
		cachedGameObject	= gameObject;
	}

	void OnEnable()
	{
		if (tweenScale != null)
		{
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}

		if(tweenRotation != null)
		{
			tweenRotation.enabled = false;
		}

		// Zero means the rise has not started, and Update checks this before lifting.
		MoveEndTime = 0;
	}

	void OnDisable()
	{
		Owner = null;
		damageText.color = Color.white;

		if(tweenRotation != null)
		{
			tweenRotation.enabled = false;
		}

		// Restores AddHeight because it is a public field that may have been changed during the
		// previous use.
		AddHeight = Default_AddHeight;
	}

	private void SkipTweenScale()
	{
		if (tweenScale != null)
		{
			tweenScale.enabled = false;
			// Moving StartTime back by the tween duration makes the lifetime and fade run as if
			// the pop had already played.
			StartTime -= tweenScale.duration;
			onFinishedTweenScale();
		}
	}

	public void	Play(Unit ut, float InAmount, UnitDamageHUDManager.UDH_Type InType, bool InCritical, bool InSkill, Unit.ECrowdControl cc, UnitDamageHUDManager.UnitDamageHUD.onFinishedTextEffect dele)
	{
		Owner = ut;
		fAmount = Mathf.Ceil(InAmount);
		Type = InType;
		onFinished = dele;

		StartTime = Time.time;
		cachedTransform.localEulerAngles = Vector3.zero;
		// Activating here runs OnEnable if the object was inactive, which restarts the scale tween
		// and clears MoveEndTime.
		cachedGameObject.SetActive(true);

		Type = InType;
		bIsCritical = InCritical;
		bIsSkill = InSkill;

		tweenScale.from = new Vector3(FromScale, FromScale, FromScale);

		switch(Type)
		{
		case UnitDamageHUDManager.UDH_Type.CCDamage:
			// The amount is already rounded up, so 12.2 shows as "-13".
			sb.AppendFormat(DamageTextFormat, (int)fAmount);
			tweenScale.to = new Vector3(CriticalToScale, CriticalToScale, CriticalToScale);
			damageText.gradientTop = Color.red;
			damageText.gradientBottom = Color.yellow;
			break;
		case UnitDamageHUDManager.UDH_Type.Attack:
			sb.AppendFormat(DamageTextFormat, (int)fAmount);
			if(bIsCritical)
			{
				tweenScale.to = new Vector3(CriticalToScale, CriticalToScale, CriticalToScale);
				damageText.gradientTop = Color.red;
				damageText.gradientBottom = Color.yellow;
			}
			else if(bIsSkill)
			{
				tweenScale.to = new Vector3(CriticalToScale, CriticalToScale, CriticalToScale);
				damageText.gradientTop = TopFontSkillColor;
				damageText.gradientBottom = BottomFontSkillColor;
			}
			else
			{
				tweenScale.to = new Vector3(FromScale, FromScale, FromScale);
				damageText.gradientTop = Color.white;
				damageText.gradientBottom = Color.white;
			}
			break;
		case UnitDamageHUDManager.UDH_Type.Evasion:
			// Evasion and Miss share MissText and the plain white style.
			sb.Append(MissText);
			tweenScale.to = new Vector3(FromScale, FromScale, FromScale);
			damageText.gradientTop = Color.white;
			damageText.gradientBottom = Color.white;
			break;
		case UnitDamageHUDManager.UDH_Type.Miss:
			sb.Append(MissText);
			tweenScale.to = new Vector3(FromScale, FromScale, FromScale);
			damageText.gradientTop = Color.white;
			damageText.gradientBottom = Color.white;
			break;
		case UnitDamageHUDManager.UDH_Type.Damage:
			sb.AppendFormat(DamageTextFormat, (int)fAmount);
			tweenScale.to = new Vector3(ToScale, ToScale, ToScale);
			if(bIsCritical)
			{
				tweenScale.to = new Vector3(CriticalToScale, CriticalToScale, CriticalToScale);
				damageText.gradientTop = Color.red;
				damageText.gradientBottom = Color.yellow;
			}
			else if(bIsSkill)
			{
				tweenScale.to = new Vector3(CriticalToScale, CriticalToScale, CriticalToScale);
				damageText.gradientTop = Color.red;
				damageText.gradientBottom = Color.red;
			}
			else
			{
				tweenScale.to = new Vector3(FromScale, FromScale, FromScale);
				damageText.gradientTop = Color.red;
				damageText.gradientBottom = Color.red;
			}
			break;
		case UnitDamageHUDManager.UDH_Type.Heal:
			// Heal sets no scale target, so its pop reuses whatever tweenScale.to was set last.
			sb.AppendFormat(HealTextFormat, (int)fAmount);
			damageText.gradientTop = Utility.ColorTable.YellowGreen;
			damageText.gradientBottom = Utility.ColorTable.YellowGreen;
			break;
		}

		damageText.text = sb.ToString();
		sb.Length = 0;

		// Right after Play the elapsed time is 0, so this Tick neither fades nor finishes.
		Tick();

        // Positions the label at once so its first frame is not drawn at a stale spot.
        cachedTransform.localPosition = CalcHeight();
	}

	private Vector3 CalcHeight()
	{
		Vector3 wpos = Owner.GetFeetPosition();
		Vector3 hvpos = wpos;
		hvpos.y += Owner.GetHeight() * 1.5f;

		wpos = Utility.Screen.WorldToNGUIPoint(wpos, hvpos);

		// AddHeight applies to every type, and CCDamage stacks AddDamageHeight on top of it,
		// giving 20 + 20 = 40 with the defaults.
		wpos.y += AddHeight;

		if (IsUsableTweenRotation())
		{
			wpos.y += AddDamageHeight;
		}

		return wpos;
	}

	void Update()
	{
		if(Owner == null)	return;

		Vector3 wpos = CalcHeight();

		if(IsUsableTweenRotation() == false && MoveEndTime > 0)
		{
			// t runs from 0 at the start of the rise to 1 at MoveEndTime. With duration 1, a
			// quarter second before the end t is 0.75, and the lift is DisappearHeight times
			// animationCurve at 0.75.
			float t = Mathf.Clamp01( 1.0f - (MoveEndTime - Time.time) / duration );
            float zoomFactor = 1.0f;

            float fHeight = Mathf.Lerp(0f, zoomFactor * DisappearHeight, animationCurve.Evaluate(t));
            wpos.y += fHeight;
		}

		cachedTransform.localPosition = wpos;
	}

	public void Tick()
	{
		if(cachedGameObject.activeSelf == false)	return;

		float delTime = Time.time - StartTime;
		// As in the crowd-control label, onFinished repeats on each Tick past LifeTime until the
		// object is deactivated.
		if(delTime > LifeTime)
		{
			onFinished();
		}
		else if(delTime > 0.3f)
		{
			// With LifeTime 1.5, alpha goes from 1.3 at 0.3 seconds to 0.65 at 0.9 seconds and
			// reaches 0 at 1.5 seconds.
			float alphaValue = Mathf.Lerp(1.3f, 0f, (delTime - 0.3f) / (LifeTime - 0.3f));
			Color c = damageText.color;
			c.a = alphaValue;
			damageText.color = c;
		}
	}
}
