/*
 * Builds the terms and privacy popup from numbered, language-specific text assets and keeps it
 * open until the user agrees. Start loads terms parts into Tables[0] and privacy parts into
 * Tables[1], one label per part. ChangeToggleButtons makes a confirmed close once every toggle is
 * on. CloseWindow refuses unconfirmed closes in the scene with build index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Popup_Agreement : Singleton_AssetUI<Popup_Agreement>
{
	//Text
	public GameObject TextPrefab;
	public UIToggle[] Toggles = new UIToggle[2];

	//Text
	public UITable[] Tables = new UITable[2];


	/// <summary>
	/// In the scene with build index 0, an unconfirmed close is ignored, so there the popup can
	/// only leave through the confirmed close in ChangeToggleButtons.
	/// </summary>
	public override void CloseWindow( bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		if( SceneManager.GetActiveScene().buildIndex == 0 && !bConfirm )
		{
			return;
		}

		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	void Start()
	{
		string strTextFormat = "Text/TermsNconditionsofuse" + Localization.language + "{0}";
		// Parts are numbered from 1, and the first missing index ends the loop, so at most parts 1
		// to 19 load. With parts 1 to 3 present, index 4 stops it.
		for( int i = 1; i < 20; i++ )
		{
			string strText = string.Format(strTextFormat, i);
			TextAsset Text = Resources.Load<TextAsset>(strText);
			if(Text != null)
			{
				GameObject Obj = (GameObject)GameObject.Instantiate(TextPrefab);
				Obj.GetComponent<UILabel>().text = Text.text;
				Obj.transform.parent = Tables[0].transform;
				// The scale is reset after reparenting so each label keeps unit scale under the
				// table.
				Obj.transform.localScale = Vector3.one;
			}
			else
			{
				break;
			}
		}
		Tables[0].repositionNow = true;


		strTextFormat = "Text/Privacypolicy" + Localization.language + "{0}";
		for( int i = 1; i < 20; i++ )
		{
			string strText = string.Format(strTextFormat, i);
			TextAsset Text = Resources.Load<TextAsset>(strText);
			if(Text != null)
			{
				GameObject Obj = (GameObject)GameObject.Instantiate(TextPrefab);
				Obj.GetComponent<UILabel>().text = Text.text;
				Obj.transform.parent = Tables[1].transform;
				Obj.transform.localScale = Vector3.one;
			}
			else
			{
				break;
			}
		}
		Tables[1].repositionNow = true;
	}

	public  override void Init()
	{
		base.Init();


	}

	public void ChangeToggleButtons()
	{
		// Any toggle still off returns at once. With an empty array the window closes at once.
		for(int i=0;i< Toggles.Length; i++)
		{
			if( Toggles[i].value == false)
			{
				return;
			}
		}

		CloseWindow(true);
	}
}
