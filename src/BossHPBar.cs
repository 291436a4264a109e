/*
 * Draws a boss health bar as stacked fill layers, with a trailing delay fill and a shake on each
 * hit. SetStep must run before SetFillAmount, because it sets the per-layer share fStepAmount and
 * clones the first layer up to the step count. SetFillAmount spreads a 0..1 health value across
 * the layers and arms both effects through bStartDelay and EndTime_Shake. Update then advances
 * both effects each frame until each one resets itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossHPBar : MonoBehaviour
{
    public string bossName
    {
        set
        {
            Label_BossName.text = value;
        }
    }

    public AnimationCurve AnimationDurationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
    public float AnimationDuration = 0.3f;
    public float AnimationSpeed = 0.1f;

    public Color[] ColorStep;
    public UILabel Label_BossName;
    public UISprite BackGround;
    public UISprite Foreground;
    public UISprite ForegroundDelay;

    public AnimationCurve AnimationShakeCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
    public Vector3 vShakeRange = new Vector3(5.0f, 5.0f, 0.0f);
    public float ShakeDuration = 0.5f;

    Transform tr;
    bool bStartDelay = false;
    float EndTime_Shake;
    Vector3 vDefaultLocalPosition;
    bool bShake = false;

    /// <summary>
    /// Fill layers in stacking order. Index 0 is Foreground, and each clone added by SetStep sits
    /// one depth above the previous layer.
    /// </summary>
    List<UISprite> ListForgeground = new List<UISprite>();
    float fStepAmount;

    void UpdateSlideEffect()
    {
        if (false == bStartDelay)
        {
            return;
        }

        // The gap between the delay fill and the real fill, divided by AnimationDuration, clamped
        // and inverted, is the input to the speed curve. For example, a gap of 0.15 with a
        // duration of 0.3 gives 0.5, and 1 - 0.5 = 0.5 is evaluated.
        float fRateByDuration = (ForegroundDelay.fillAmount - Foreground.fillAmount) / AnimationDuration;
        fRateByDuration = 1.0f - Mathf.Clamp(fRateByDuration, 0.0f, 1.0f);
        ForegroundDelay.fillAmount -= Time.deltaTime * AnimationSpeed * AnimationDurationCurve.Evaluate(fRateByDuration);

        if (Foreground.fillAmount > ForegroundDelay.fillAmount)
        {
            ForegroundDelay.fillAmount = Foreground.fillAmount;
            bStartDelay = false;
        }
    }

    void UpdateShakeEffect()
    {
        if(false == bShake)
        {
            return;
        }

        if (EndTime_Shake < Time.time)
        {
            tr.localPosition = vDefaultLocalPosition;
            bShake = false;
            return;
        }

        // Progress runs from 0 at the hit to 1 at EndTime_Shake. The offset is vShakeRange scaled
        // by the shake curve at that progress.
        float fRateByDuration = 1.0f - (EndTime_Shake - Time.time) / ShakeDuration;
        tr.localPosition = vDefaultLocalPosition + vShakeRange * AnimationShakeCurve.Evaluate(fRateByDuration);
    }

    void Awake()
    {
        tr = transform;

        vDefaultLocalPosition = tr.localPosition;
        Foreground.fillAmount = 1.0f;
        // ColorStep needs at least one entry here.
        Foreground.color = ColorStep[0];
        ForegroundDelay.fillAmount = 1.0f;

        ListForgeground.Add(Foreground);
    }

    public void SetFillAmount(float f, bool bActiveEffect = true)
    {
        // Example with 3 steps (fStepAmount 1/3) and f = 0.5: fStepCount is 1.5, temp is 1 and
        // fRemain is 0.5. Layer 0 is full, layer 1 is half filled and layer 2 is hidden.
        float fStepCount = f / fStepAmount;
        int temp = (int)fStepCount;
        float fRemain = (f % fStepAmount) / fStepAmount;

        for (int i = 0; i < ListForgeground.Count; ++i)
        {
            bool bShow = (i <= temp);
            if(ListForgeground[i].cachedGameObject.activeSelf != bShow)
            {
                ListForgeground[i].cachedGameObject.SetActive(bShow);
            }

            if(false == bShow)
            {
                continue;
            }

            ListForgeground[i].fillAmount = (i < temp) ? 1.0f : fRemain;
        }

        if(bActiveEffect)
        {
            bShake = true;
            EndTime_Shake = Time.time + ShakeDuration;
            // Each hit flips the sign of each shake axis at random, since Random.Range(0, 2)
            // returns 0 or 1.
            vShakeRange.x = vShakeRange.x * (Random.Range(0, 2) > 0 ? -1.0f : 1.0f);
            vShakeRange.y = vShakeRange.y * (Random.Range(0, 2) > 0 ? -1.0f : 1.0f);

            // The delay fill tracks Foreground (layer 0), which is only partly filled when temp is
            // 0. While a higher layer is partial, the slide stays off.
            bStartDelay = (temp == 0);

            if (ForegroundDelay.fillAmount < Foreground.fillAmount)
            {
                ForegroundDelay.fillAmount = Foreground.fillAmount;
            }
        }
        else
        {
            bStartDelay = false;
            ForegroundDelay.fillAmount = Foreground.fillAmount;
        }
    }

    void Update()
    {
        UpdateSlideEffect();
        UpdateShakeEffect();
    }

    public void SetStep(int iStep)
    {
        fStepAmount = 1.0f / iStep;

        // A single step keeps only layer 0, with its Awake color, and leaves all depths unchanged.
        if (iStep == 1)
        {
            return;
        }

        // This is negative when the list already holds more layers than iStep, so no clones are
        // made and the extra layers stay in the list.
        int CopyCount = iStep - ListForgeground.Count;

        for (int i = 0; i < CopyCount; ++i)
        {
            UISprite sprite = ((GameObject)GameObject.Instantiate(ListForgeground[0].cachedGameObject)).GetComponent<UISprite>();
            // Passing false keeps the clone's local transform, so it sits at the same local place
            // as layer 0 under the same parent.
            sprite.cachedTransform.SetParent(ListForgeground[0].cachedTransform.parent, false);
            sprite.depth = ListForgeground[ListForgeground.Count - 1].depth + 1;

            ListForgeground.Add(sprite);
        }

        // Layers past the end of ColorStep keep the color they were cloned with.
        for (int i = 0; i < ListForgeground.Count; ++i)
        {
            if (i < ColorStep.Length)
            {
                ListForgeground[i].color = ColorStep[i];
            }
        }

        Label_BossName.depth = ListForgeground[ListForgeground.Count - 1].depth + 1;
        BackGround.depth     = Label_BossName.depth;
    }
}
