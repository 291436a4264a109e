/*
 * Shows a floating crowd-control or amount label over a unit and fades it out. One of two Play
 * overloads fills the label and activates the object. The first follows a Unit's feet and height
 * and writes crowd-control text; the second follows a given Transform plus an extra height and
 * writes a plain number. Update moves the label every frame along two animation curves measured
 * from StartTime. Tick, which the caller must drive, fades alpha and calls onFinished once
 * fLifeTime has passed, and OnDisable resets the time scales and owner references for the next
 * reuse.
 */
using UnityEngine;
using System;

public class CCTextController : MonoBehaviour
{
    public static readonly string DamageTextFormat = "\n-{0:0}";

    /// <summary>
    /// Indexed by the integer value of the crowd-control enum, so entry order must match that enum;
    /// slot 0 holds an empty string.
    /// </summary>
    private static readonly string[] lockeys = new string[]
    {
        string.Empty, 
        LocKeys.HudText_Freeze,
        LocKeys.HudText_Paralysis,
        LocKeys.HudText_Petrification,
        LocKeys.HudText_Stun,
        LocKeys.HudText_Distract,
        LocKeys.HudText_Airborne,
        LocKeys.HudText_Oppression,
    };
    /// <summary>
    /// Uses the same indexing as lockeys, but these entries are localized format strings that
    /// receive the rounded amount as argument 0.
    /// </summary>
    private static readonly string[] lockeys_damage = new string[]
    {
        string.Empty, 
        LocKeys.HudText_Freeze_Damage,
        LocKeys.HudText_Paralysis_Damage,
        LocKeys.HudText_Petrification_Damage,
        LocKeys.HudText_Stun_Damage,
        LocKeys.HudText_Distract_Damage,
        LocKeys.HudText_Airborne_Damage,
        LocKeys.HudText_Oppression_Damage,
    };

    public AnimationCurve animationCurve_Height = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 1.0f, 1.0f));
    public AnimationCurve animationCurve_Side = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 1.0f, 1.0f));

    public float fHeightScale = 200;
    public float fHeightTimeScale = 1f;

    public float fSideScale = 200;
    public float fSideTimeScale = 1f;

    public float fLifeTime = 1.5f;

    protected GameObject mGo;

    /// <summary>
    /// Caches gameObject on first access so later calls skip the engine property lookup.
    /// </summary>
    [HideInInspector] public GameObject cachedGameObject { get { if ((mGo == null) == true) { mGo = gameObject; } return mGo; } }

    protected Transform mTrans;

    [HideInInspector] public Transform cachedTransform { get { if ((mTrans == null) == true) { mTrans = transform; } return mTrans; } }

    private float StartTime;

    private UILabel damageText;

    private Unit Owner;
    private Transform cachedOwnerTrans = null;

    private float fAddHeight;
    private float fAmount;
    private UnitDamageHUDManager.UDH_Type Type;

    public UnitDamageHUDManager.UnitDamageHUD.onFinishedTextEffect onFinished;

    public Unit owner { set { Owner = value; } }

    void Awake()
    {
        damageText = GetComponent<UILabel>();
    }

    public void Play(Unit ut, float InAmount, UnitDamageHUDManager.UDH_Type InType, bool InCritical, bool InSkill, Unit.ECrowdControl cc, UnitDamageHUDManager.UnitDamageHUD.onFinishedTextEffect dele)
    {
        Owner = ut;
        cachedOwnerTrans = null;
        fAddHeight = 0f;
        // Rounded up, so 12.2 becomes 13 and any positive fraction shows as at least 1.
        fAmount = Mathf.Ceil(InAmount);
        Type = InType;
        onFinished = dele;

        StartTime = Time.time;

        damageText.gradientTop = Color.white;
        damageText.gradientBottom = Color.white;
        damageText.color = Color.white;

        // Resist shows only its localized word and ignores cc and the amount.
        if(InType == UnitDamageHUDManager.UDH_Type.Resist)
        {
            damageText.text = Localization.Get(LocKeys.HudText_Resist);
        }
        else
        {
            // When cc is NONE and the type is not Resist, the label keeps whatever text it had
            // before.
            if (cc != Unit.ECrowdControl.NONE)
            {
                // The builder is shared through Utility.Game, so it is cleared before use and
                // again after reading, leaving it empty for other users.
                Utility.Game.sharedSB.Length = 0;

                if (Type == UnitDamageHUDManager.UDH_Type.CCAddDamage)
                {
                    Utility.Game.sharedSB.AppendFormat(Localization.Get(lockeys_damage[(int)cc]), fAmount);
                }
                else
                {
                    Utility.Game.sharedSB.Append(Localization.Get(lockeys[(int)cc]));
                    
                    if (Type == UnitDamageHUDManager.UDH_Type.CCDamage)
                    {
                        Utility.Game.sharedSB.Append(Localization.Get(LocKeys.HudText_Deeping));
                    }

                    // Adds the amount on its own line, so 13 appends a line break and "-13"; an
                    // amount of zero shows the status text only.
                    if (fAmount > 0)
                    {
                        Utility.Game.sharedSB.AppendFormat(DamageTextFormat, fAmount);
                    }
                }

                damageText.text = Utility.Game.sharedSB.ToString();

                Utility.Game.sharedSB.Length = 0;
            }
        }

        cachedGameObject.SetActive(true);
    }

    public void Play(Unit ut, Transform trOwner, float InAmount, float InAddHeight, UnitDamageHUDManager.UnitDamageHUD.onFinishedTextEffect dele)
    {
        Owner = ut;
        cachedOwnerTrans = trOwner;
        fAddHeight = InAddHeight;
        Type = UnitDamageHUDManager.UDH_Type.Etc;
        fAmount = Mathf.Ceil(InAmount);
        onFinished = dele;

        StartTime = Time.time;

        // Zeroing the side time scale pins the side curve at time 0, so this label only rises;
        // OnDisable restores the scale to 1.
        fSideTimeScale = 0;
        
        Color topOrg = new Color(1f, 0.9137255f, 0.8235294f);
        damageText.gradientTop = topOrg;
        Color settedbottom = new Color(1f, 0.24313726f, 0.6666667f);
        damageText.gradientBottom = settedbottom;
        damageText.color = Color.white;

        Utility.Game.sharedSB.Length = 0;
        // Shows the rounded amount as a plain integer with no sign.
        Utility.Game.sharedSB.AppendFormat("{0}", (int)fAmount);
        damageText.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        cachedGameObject.SetActive(true);
    }

    void OnDisable()
    {
        fHeightTimeScale = 1.0f;
        fSideTimeScale = 1.0f;

        Owner = null;
        cachedOwnerTrans = null;
        damageText.color = Color.white;
    }

    private Vector3 CalcHeight()
    {
        Vector3 wpos;

        // Unit labels anchor between the feet and a point 1.5 times the unit height above them.
        // Etc labels anchor between cachedOwnerTrans and a point fAddHeight above it, so the
        // second Play must supply a non-null Transform.
        if (Type != UnitDamageHUDManager.UDH_Type.Etc)
        {
            wpos = Owner.GetFeetPosition();
            Vector3 hvpos = wpos;
            hvpos.y += Owner.GetHeight() * 1.5f;

            wpos = Utility.Screen.WorldToNGUIPoint(wpos, hvpos);
        }
        else
        {
            wpos = cachedOwnerTrans.position;
            Vector3 hvpos = wpos;
            hvpos.y += fAddHeight;

            wpos = Utility.Screen.WorldToNGUIPoint(wpos, hvpos);
        }

        return wpos;
    }
    
    void Update()
    {
        // Without an owner, before Play or after OnDisable, the label stays where it is.
        if (Owner == null) return;
        
        float delTime = Time.time - StartTime;
        float fHeightDelTime = delTime * fHeightTimeScale;
        float fSideDelTime = delTime * fSideTimeScale;

        // With the default linear curves and scales of 200, half a second in gives a 100 unit rise
        // and a 100 unit sideways shift.
        float fHeight = animationCurve_Height.Evaluate(fHeightDelTime) * fHeightScale;
        float fSide = animationCurve_Side.Evaluate(fSideDelTime) * fSideScale;

        Vector3 wpos = CalcHeight();
        wpos.y += fHeight;
        wpos.x += fSide;

        cachedTransform.localPosition = wpos;
    }

    public void Tick()
    {
        // Inactive labels are skipped, so the caller can tick pooled objects unconditionally.
        if (cachedGameObject.activeSelf == false) return;

        float delTime = Time.time - StartTime;
        // onFinished is called on every Tick after fLifeTime until the object is deactivated.
        if (delTime > fLifeTime)
        {
            onFinished();
        }
        else if (delTime > 0.3f)
        {
            // Fades from 1.3 toward 0 after the first 0.3 seconds. With fLifeTime 1.5, at 0.9
            // seconds t is 0.5 and alpha is 0.65; before 0.3 seconds alpha stays as Play set it.
            float alphaValue = Mathf.Lerp(1.3f, 0.0f, (delTime - 0.3f) / (fLifeTime - 0.3f));
            Color c = damageText.color;
            c.a = alphaValue;
            damageText.color = c;
        }
    }
}
