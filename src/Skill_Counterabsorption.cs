using UnityEngine;

/// <summary>
/// 맞은 대미지 X% 만큼 흡혈피를 얻고 상대에게 되돌려줌
/// </summary>
public class Skill_Counterabsorption : Skill_AbsorbFightBack
{
    /// <summary>
    /// All behaviour comes from Skill_AbsorbFightBack; this type adds nothing of its own.
    /// </summary>
    public Skill_Counterabsorption()
        : base()
    {
    }
}
