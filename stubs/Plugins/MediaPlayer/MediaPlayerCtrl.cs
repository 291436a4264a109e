// Stand-in for the movie player plug-in's MediaPlayerCtrl: keeps the loaded file, volume and position;
// a movie that plays ends on the next frame and reports OnEnd.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();

	public VideoEnd OnEnd;
	public bool m_bAutoPlay = true;
	public string m_strFileName;
	public float volume = 1f;
	public int seekPosition;
	public bool isPlaying { get; private set; }

	public void Load(string strFileName)
	{
		m_strFileName = strFileName;
		seekPosition = 0;
		isPlaying = m_bAutoPlay;
	}

	public void Play() { if (!string.IsNullOrEmpty(m_strFileName)) isPlaying = true; }
	public void Pause() => isPlaying = false;
	public void SeekTo(int iSeek) => seekPosition = iSeek;
	public void SetVolume(float fVolume) => volume = fVolume;

	public void UnLoad()
	{
		isPlaying = false;
		m_strFileName = null;
	}

	void Update()
	{
		if (!isPlaying) return;
		isPlaying = false;
		OnEnd?.Invoke();
	}
}
