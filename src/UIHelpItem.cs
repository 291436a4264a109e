/*
 * Entry in a help list. It shows the category name of the ResHelpData found by index. UpdateColor
 * switches its background sprite and name gradient between the selected and unselected looks, and
 * a click opens the help popup at the entry's index.
 */
using UnityEngine;

public class UIHelpItem : MonoBehaviour
{
	#region Cached

	private UnityEngine.Transform		mTrans;
	protected UnityEngine.GameObject	mGo;
	
	[UnityEngine.HideInInspector]
	public UnityEngine.Transform cachedTransform
	{
		get { if(mTrans == null) mTrans = transform; return mTrans; }
	}
	
	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject cachedGameObject
	{
		get { if(mGo == null) mGo = gameObject; return mGo; }
	}
	#endregion

	public UISprite SpBG;
	public UILabel LbName;

	ResHelpData ResHelp;

	static readonly string SelectBG = "he_73";
	static readonly string UnSelectBG = "he_74";

	static readonly Color32 SelectColorTop = new Color32(255,247,153,255);
	static readonly Color32 SelectColorBottom = new Color32(247,148,29,255);
	static readonly Color32 UnSelectColorTop = new Color32(255,226,194,255);
	static readonly Color32 UnSelectColorBottom = new Color32(192,152,107,255);


	public void SetHelpItem(int iIndex)
	{
		ResHelp = Singleton<ResourceManager>.instance.GetHelpData(iIndex);
		LbName.text = ResHelp.strCategoryName;
	}

	public void UpdateColor(bool bSelect)
	{
		SpBG.spriteName = bSelect ? SelectBG : UnSelectBG;
		LbName.gradientTop = bSelect ? SelectColorTop : UnSelectColorTop;
		LbName.gradientBottom = bSelect ? SelectColorBottom : UnSelectColorBottom;
	}

	/// <summary>
	/// Reads ResHelp, so SetHelpItem must have run before the first click.
	/// </summary>
	void OnClick()
	{
		Singleton_AssetUI<Popup_Help>.instance.OpenHelp(ResHelp.iIndex);
	}
}
