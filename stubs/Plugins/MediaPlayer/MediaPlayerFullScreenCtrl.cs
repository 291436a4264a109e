// Stand-in for the movie player plug-in's MediaPlayerFullScreenCtrl: the full-screen frame of a movie (nothing to draw).
using UnityEngine;

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
}
