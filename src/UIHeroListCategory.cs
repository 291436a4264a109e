/*
 * A header row shows a category's localized name, its hero count and an arrow that is flipped
 * while the group is open. A click hands the stored data to the callback given in SetData; the row
 * never changes the open state itself, so it shows a new state only after SetData runs again.
 */
using UnityEngine;

/// <summary>
/// Header row of a hero group in the hero list (a grade, race, role or constellation); a click
/// opens or folds the group.
/// </summary>
public class UIHeroListCategory : MonoBehaviour
{
	public delegate void SelectCallback(HeroCategoryData data);

	public UILabel LbName;
	public UILabel LbCount;
	public UISprite SpArrow;

	HeroCategoryData data;
	SelectCallback selectDele;

	GameObject mGo;
	Transform mTr;
	/// <summary>
	/// Looks up gameObject only on first access and reuses the cached reference afterwards.
	/// </summary>
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTr == null) mTr = transform; return mTr; } }

	public static UIHeroListCategory GetComponent(Transform parent)
	{
		GameObject go = NGUITools.AddChild(parent.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng, typeof(UIHeroListCategory).Name));
		return go.GetComponent<UIHeroListCategory>();
	}

	public void SetData(UIHeroListMng_Base.eCategory category, HeroCategoryData InData, SelectCallback InSelectDele)
	{
		data = InData;
		selectDele = InSelectDele;
		string name;
		// Race, Roll and Constellation cast enum_index to the matching enum and localize its name.
		// Any other category shows a star and the raw number, so 5 reads "★5".
		switch (category)
		{
			case UIHeroListMng_Base.eCategory.Race: name = Localization.Get(((ResCreature.eRace)data.enum_index).ToString()); break;
			case UIHeroListMng_Base.eCategory.Roll: name = Localization.Get(((ResCreature.eClass)data.enum_index).ToString()); break;
			case UIHeroListMng_Base.eCategory.Constellation: name = Localization.Get(((ResCreature.eConstellation)data.enum_index).ToString()); break;
			default: name = string.Format("★{0}", data.enum_index); break;
		}
		LbName.text = name;
		// A null hero list counts as 0.
		LbCount.text = data.ListHeroes == null ? "0" : data.ListHeroes.Count.ToString();
		SpArrow.flip = data.isOpen ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
	}

	public void OnClick()
	{
		if (selectDele != null)
			selectDele(data);
	}
}
