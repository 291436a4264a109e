/*
 * An empty subclass that inherits all behavior of Skill unchanged.
 */
using UnityEngine;

public class Skill_TwoHandsSwordThrow : Skill
{
}
