/*
 * Shows a colored set sticker on an equipment slot, or hides the sticker for None.
 */
using UnityEngine;

public class UIEquipSlotSetSticker : MonoBehaviour
{
    protected GameObject mGo;
    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }
	

	public UISprite SpSticker;
	public UILabel LbSticker;
	private static readonly string[] ImageNames = {"he_69", "he_70", "he_71", "he_72"};
	public enum eSetSticker{ None, Yellow, Purple, Green, Blue };
	/// <summary>
	/// Order matches the enum without None: yellow, magenta, green, blue.
	/// </summary>
	private static readonly Color32[] Colors = {Color.yellow, new Color32(255,0,255,255), Color.green, Color.blue};


	public void SetStickerKind(eSetSticker eKind)
	{
		if(eKind == eSetSticker.None)
		{
			if(cachedGameObject.activeSelf)
				cachedGameObject.SetActive(false);
			return;
		}

		if(cachedGameObject.activeSelf == false)
		 	cachedGameObject.SetActive(true);

		// Example: Yellow (1) maps to index 0, giving "he_69" and yellow. Blue (4) maps to index
		// 3.
		eKind--; //어레이 인덱스로 변경
		SpSticker.spriteName = ImageNames[(int)eKind];
		LbSticker.color = Colors[(int)eKind];
	}
}
