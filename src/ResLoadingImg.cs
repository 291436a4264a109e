/*
 * Plain row naming a loading image together with its Prob and GroupID values.
 */
using UnityEngine;

[System.Serializable]
public class ResLoadingImg
{
    public string LoadingImage;
    public int Prob;
    public int GroupID;
}
