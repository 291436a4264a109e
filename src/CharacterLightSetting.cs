/*
 * Plain inspector data for a character's shadow light object, its colour and its intensity.
 */
using UnityEngine;

public class CharacterLightSetting : MonoBehaviour {

	public GameObject ShadowLightObject;

	public Color LightColor = Color.white;

	public float LightIntensity = 1.0f;
}
