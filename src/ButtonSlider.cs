/*
 * Drop-down list. Clicking the main button plays a 0.2 s animation that grows or shrinks the BG
 * height and turns the optional SpDirection arrow 180 degrees about x. A list button click sets
 * the main label, records the selection, reports its index through eventDele and starts the
 * animation. The buttons keep their order, and the selected one is marked by its sprite and label
 * color. FoldSlider and ForceClickButton can close the list instantly without animating.
 */
using UnityEngine;

public class ButtonSlider : MonoBehaviour {

	protected GameObject mGo;
	[HideInInspector]
	public IntDelegate eventDele;
	[HideInInspector]
	public BoolDelegate SelectMainDele;

	public UILabel LbMainButton;
	public UIButton[] Buttons;
	public string[] LocalizationKeys;
	public Transform BG;
	public UISprite SpDirection;

	public string SelectSprName;
	public string NotSelectSprName;

	bool bOpen;  
	Vector3 vScale;
	Vector3 vRot;

	float AnimTime=0f;
	float t = 0f;

	/// <summary>
	/// Index of the selected button. It starts at 0 and is read by UpdateButtonColor and
	/// UpdateMainLabel.
	/// </summary>
	int iSelectBtn = 0;

    [SerializeField]
    Color32 DisableColor = new Color32(184, 143, 105, 255);
    [SerializeField]
    Color32 ActiveColor = new Color32(255, 234, 214, 255);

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
		vScale = BG.localScale;
		vScale.y = 0f;
		BG.localScale = vScale;
		if(SpDirection != null)
		{
			vRot = SpDirection.cachedTransform.transform.localRotation.eulerAngles;
			vRot.x = 0;
			SpDirection.cachedTransform.transform.localRotation = Quaternion.Euler(vRot);
		}
		bOpen = false;

		// Only buttons with a matching key get labeled; any extra buttons keep their authored
		// text.
		for(int i=0;i<Buttons.Length;i++){
			if(LocalizationKeys.Length > i)
				Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(LocalizationKeys[i]);
		}
	}

	/// <summary>
	/// 슬라이더 닫기
	/// </summary>
	/// <param name="isNotAnim">에니메이션 동작 취소 (참:즉시화면에 닫힘)</param>
	public void FoldSlider(bool isNotAnim)
	{
		if(bOpen)
		{
			// Snaps shut instead of animating when isNotAnim is true or an animation is already
			// running.
			if(!isNotAnim && AnimTime <= 0f)
				PlayAnim();
			else{
				//바로 보이지 않게 하기
				vScale.y = 0f;
				BG.localScale = vScale;
				if(SpDirection != null)
				{
					vRot.x = 0f;
					SpDirection.cachedTransform.transform.localRotation = Quaternion.Euler(vRot);
				}
				bOpen = false;
				AnimTime = 0f;
				this.enabled = false;
			}
		}
	}

	/// <summary>
	/// Shrinks BG by one button height per removed button; for example, 3 removed buttons of height
	/// 60 take 180 off. Every call subtracts again.
	/// </summary>
	public void ResizeBG(int deleteButtonCount)
	{
		//기본적으로 BG크기는 버튼의 개수만큼 있으므로 설정된 버튼개수만큼 빼서 리사이즈를 한다
		UISprite btn_bg = Buttons[0].GetComponentInChildren<UISprite>();
		UISprite bg = BG.GetComponent<UISprite>();
		if(btn_bg != null && bg != null)
			bg.height -= (btn_bg.height * deleteButtonCount);
	}

	public void OnClickMainButton()
	{
		if(AnimTime>0f)
			return;
		// Receives bOpen before the toggle, so true means the list is about to close.
		if(SelectMainDele != null)
			SelectMainDele(bOpen);
		PlayAnim();
	}

	public void ForceClickButton(int i)
	{
		if(Buttons == null)
			return;

		//이게 실행되면 무조건 닫기
		if(Buttons.Length > i)
		{
			iSelectBtn = i;
			if(LocalizationKeys.Length > i)
			{
				LbMainButton.text = Localization.Get(LocalizationKeys[i]);
				if(eventDele != null)
					eventDele(i);
			}
		}

		if(bOpen)
		{
			vScale.y = 0f;
			BG.localScale = vScale;
			if(SpDirection != null)
			{
				vRot.x = 0f;
				SpDirection.cachedTransform.transform.localRotation = Quaternion.Euler(vRot);
			}
			bOpen = false;
			AnimTime = 0f;
			this.enabled = false;
		}
		
		UpdateButtonColor();
	}

	public void OnClickButton()
	{
		if((UIButton.current == null) || (Buttons == null))
			return;

		// The loop has no break, but only the matching button passes the check.
		for(int i=0;i<Buttons.Length;i++)
		{
			if(Buttons[i] == UIButton.current)
			{
				if(LocalizationKeys.Length > i){
					LbMainButton.text = Localization.Get(LocalizationKeys[i]);
				}
				PlayAnim();
				
				iSelectBtn = i;
				if(eventDele != null)
					eventDele(i);
			}
		}

		UpdateButtonColor();
	}

	void UpdateButtonColor()
	{
		for(int i=0;i<Buttons.Length;i++)
		{
			Buttons[i].normalSprite = (iSelectBtn == i) ? SelectSprName : NotSelectSprName;
			UILabel lb = Buttons[i].GetComponentInChildren<UILabel>();
			if(lb != null)
				lb.color = (iSelectBtn == i) ? ActiveColor : DisableColor;
		}
	}

	public void UpdateMainLabel()
	{
		if(LocalizationKeys.Length > iSelectBtn){
			LbMainButton.text = Localization.Get(LocalizationKeys[iSelectBtn]);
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
			// ratio is checked before t advances, so the last frame uses a t slightly past 0.2,
			// which Mathf.Lerp clamps to the end value.
			float ratio = t/ AnimTime;
			if(ratio >=1)
			{
				AnimTime = 0f;
				bOpen = !bOpen;
				this.enabled = false;
				return;
			}
            t += RealTime.deltaTime;
			if(bOpen)
			{
				vScale.y = Mathf.Lerp(1f,0f,t/ AnimTime);
				vRot.x = Mathf.Lerp(180f,0f,t/ AnimTime);
			}else{
				vScale.y = Mathf.Lerp(0f,1f,t/ AnimTime);
				vRot.x = Mathf.Lerp(0f,180f,t/ AnimTime);
			}
			BG.localScale = vScale;	
			if(SpDirection != null)
				SpDirection.cachedTransform.transform.localRotation = Quaternion.Euler(vRot);
		}
	}
	#endregion
}
