/*
 * Drop-down selector where the main button shows the current choice and the list buttons show the
 * rest. Picking a list button swaps its choice into the main slot and reports the choice number
 * through eventDele. A timed scale animation in Update opens or closes the background. ButtonNum
 * maps each slot to a choice index into LocalizationKeys and SpriteNames, with slot 0 as the main
 * button, so both arrays need Buttons.Length+1 entries.
 */
using UnityEngine;

public class ButtonMulty : MonoBehaviour {

	protected GameObject mGo;
	[HideInInspector]
	public IntDelegate eventDele;

	/// <summary>
	/// Slot-to-choice map: slot 0 is the main button and slot i+1 is Buttons[i]. It starts as
	/// identity, for example [0,1,2] with two buttons.
	/// </summary>
	int[] ButtonNum;

	public UIButton MainButton;
	public UIButton[] Buttons;
	public string[] LocalizationKeys;
	public string[] SpriteNames;
	public Transform BG;

	bool bOpen;  
	Vector3 vScale;

	float AnimTime=0f;
	float t = 0f;

	#region Implementation

	[HideInInspector]
	public GameObject cachedGameObject {
		get {
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	void Awake()
	{
		// The background starts collapsed to zero height, while x and z keep their authored scale.
		vScale = BG.localScale;
		vScale.y = 0f;
		BG.localScale = vScale;
		bOpen = false;
		ButtonNum = new int[Buttons.Length+1];
		ButtonNum[0] = 0;

		for(int i=0;i<Buttons.Length;i++){
			Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[i+1]);
			Buttons[i].normalSprite = SpriteNames[i+1];
			ButtonNum[i+1] = i+1;
		}
		MainButton.GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[ButtonNum[0]]);
		MainButton.normalSprite = SpriteNames[ButtonNum[0]];
	}

	public void OnClickMainButton()
	{
		if(AnimTime>0f)
			return;
		PlayAnim();
	}

	public void ForceClickButton(int index)
	{
		// Turns a choice number into the slot holding it; if no slot holds it, index is used as a
		// slot as given.
		for(int i=0;i<ButtonNum.Length;i++){
			if(ButtonNum[i] == index){
				index = i;break;
			}
		}

		int tmp = ButtonNum[0];
		ButtonNum[0] = ButtonNum[index];
		ButtonNum[index] = tmp;		
		MainButton.GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[ButtonNum[0]]);
		MainButton.normalSprite = SpriteNames[ButtonNum[0]];
		for(int i=0;i<Buttons.Length;i++){
			Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[ButtonNum[i+1]]);
			Buttons[i].normalSprite = SpriteNames[ButtonNum[i+1]];
		}
		if(eventDele != null)
			eventDele(ButtonNum[0]);

		// Closes at once with no animation, where OnClickButton plays the close animation instead.
		if(bOpen)
		{
			vScale.y = 0f;
			BG.localScale = vScale;
			bOpen = false;
			AnimTime = 0f;
			this.enabled = false;
		}
	}

	public void OnClickButton()
	{
		if((UIButton.current == null) || (Buttons == null))
			return;

		for(int i=0;i<Buttons.Length;i++)
		{
			if(Buttons[i] == UIButton.current)
			{		
				PlayAnim();
				int tmp = ButtonNum[0];
				ButtonNum[0] = ButtonNum[i+1];
				ButtonNum[i+1] = tmp;
				Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[tmp]);
				Buttons[i].normalSprite = SpriteNames[tmp];
				MainButton.GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[ButtonNum[0]]);
				MainButton.normalSprite = SpriteNames[ButtonNum[0]];
				if(eventDele != null)
					eventDele(ButtonNum[0]);
				break;
			}
		}		
	}

	void PlayAnim(){
		AnimTime = 0.2f;
		t = 0f;
		this.enabled = true;
	}

	void Update()
	{
		if(AnimTime>0f)
		{
			// Once t reaches 0.2 s, the open state flips and the component disables itself, so
			// Update stops running.
			float ratio = t/ AnimTime;
			if(ratio >=1)
			{
				AnimTime = 0f;
				bOpen = !bOpen;
				this.enabled = false;
				return;
			}
			t += Time.deltaTime;
			if(bOpen)
			{
				vScale.y = Mathf.Lerp(1f,0f,t/ AnimTime);
			}else{
				vScale.y = Mathf.Lerp(0f,1f,t/ AnimTime);
			}
			BG.localScale = vScale;	
		}
	}
	#endregion
}
