/*
 * Fills one NPC dialogue row from message data. Speakers on the right get a mirrored layout, the
 * name's {nickname} token is replaced by the account nickname, and the portrait sprite name is
 * built from the side-specific image name plus the "_Icon" suffix.
 */
using UnityEngine;

public class UINpcItem : MonoBehaviour
{
    protected GameObject mGo;
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    public static readonly string iconName = "_Icon";

    [SerializeField]
    Transform TrRotate;

    [SerializeField]
    UISprite SpIcon;

    [SerializeField]
    UILabel LbDesc;

    [SerializeField]
    UILabel LbName;

    public void SetData(NpcMessageData data)
    {
        // A right-side speaker flips the rotating part 180 degrees about Y and moves the
        // description and the right-pivoted name to mirrored positions.
        TrRotate.localEulerAngles = data.is_right ? new Vector3(0, 180, 0) : Vector3.zero;
        LbDesc.cachedTransform.localPosition = data.is_right ? new Vector3(-203, 25, 0) : new Vector3(-107, 25, 0);

        LbName.pivot = data.is_right ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
        LbName.cachedTransform.localPosition = data.is_right ? new Vector3(106, 39, 0) : new Vector3(-106, 39, 0);

        var tempString = data.npc_name;

        // The ordinal search avoids culture rules, and names without the token are used unchanged.
        if (tempString.IndexOf("{nickname}", System.StringComparison.Ordinal) >= 0)
        {
            tempString = tempString.Replace("{nickname}", Singleton<AccountInfo>.instance.account.Nickname);
        }

        LbName.text = tempString;
        LbDesc.text = data.message;

        // The shared StringBuilder is cleared before and after use. The sprite name is the image
        // name for the speaker's side followed by iconName.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(data.is_right ? data.npc_image_right : data.npc_image);
        Utility.Game.sharedSB.Append(iconName);
        SpIcon.spriteName = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }
}
