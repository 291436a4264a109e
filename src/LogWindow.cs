/*
 * Appends text to a label in a prefab UI window, ignoring calls once more than 300 have been
 * accepted, and five seconds after each accepted call sets Time.timeScale to zero.
 */
using UnityEngine;
using System.Collections;


public class LogWindow : Singleton_PrefabUI<LogWindow>
{
	public UILabel Lb;

	public override void Init ()
	{
		base.Init ();
		// Init clears any leftover label text.
		Lb.text = string.Empty;
	}

    int LogAddCount = 0;
    bool bDelayTimeStop = false;
    public void OpenUI(string text)
	{
        if (LogAddCount > 300)
            return;

        base.OpenWindow();
        Lb.text += (text);
        LogAddCount++;
        if (bDelayTimeStop == false)
        {
            StartCoroutine(DelayTimeStop());
        }


    }
    IEnumerator DelayTimeStop()
    {
        yield return new WaitForSeconds(5);

        Time.timeScale = 0f;
    }
    	
}
