/*
 * Holds dash speed curves, one per eCurveType, which callers sample with a progress factor.
 */
using UnityEngine;


public class DashController : MonoBehaviour {

    /// <summary>
    /// Max marks the count of real types; the curves array has one entry for each value before it.
    /// </summary>
    public enum eCurveType
    {
        Basic,
        Custom1,
        Custom2,
        Knockback,
        Custom3,
        Max
    };


    /// <summary>
    /// Custom1 ramps up over the first tenth and down over the last tenth. Custom2 falls to 0 over
    /// the last tenth; its flat tangents give 0.5 at 0.95.
    /// </summary>
    public AnimationCurve[] curves = new AnimationCurve[] {
        new AnimationCurve( new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f)),
        new AnimationCurve( new Keyframe(0.0f, 0.0f), new Keyframe(0.1f, 1.0f), new Keyframe(0.9f, 1.0f), new Keyframe(1.0f, 0.0f)),
        new AnimationCurve( new Keyframe(0.0f, 1.0f), new Keyframe(0.9f, 1.0f), new Keyframe(1.0f, 0.0f)),
        new AnimationCurve( new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f)),
        new AnimationCurve( new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f)),
      };

    /// <summary>
    /// The enum value is used directly as the array index.
    /// </summary>
    public float GetSample(eCurveType type, float factor)
    {
        int t = (int)type;

        return curves[t].Evaluate(factor);
    }
}
