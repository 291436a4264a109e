/*
 * Runs the tutorial overlay: a blocker panel, an arrow panel aimed at a target, a description
 * panel and a skip button. SetArrow picks the target and the cameras, and Update then keeps the
 * arrow over the target by mapping its world position through viewport space into the UI camera's
 * local space. Set3DBlocker disables UI camera input and the tutorial collider and hands the
 * tutorial object's map entry to the lobby map controller. Reset undoes that, re-sorts panel
 * depths and hides the arrow and description.
 */
using UnityEngine;

public class UITutorialBlock : MonoBehaviour
{
    public static readonly string prefab_UITutorialBlock = "UITutorialBlock";
    private Transform ArrowTarget = null;
    private Camera TargetCamera = null;
    private Camera SourceCamera = null;
    private bool is3D = false;

    public UIPanel PnBlocker = null;
    public UISprite shadow = null;
    public UIPanel PnArrow = null;
    public GameObject HandDefault = null;
    public GameObject HandBattleSkill = null;
    public BoxCollider2D TutCollider = null;
    public UIPanel PnDesc = null;
    public UILabel description = null;
    public GameObject TutorialSkip = null;

    private Vector3 worldPos = Vector3.zero;
    private UICamera uiCamera = null;
    private bool isSet3dBlock = false;

    void Awake()
    {
        TutorialSkip.SetActive(false);
    }

    public void SetArrow(bool b3D, Camera TargetCam, GameObject TargetObject)
    {
        is3D = b3D;
        TargetCamera = TargetCam;
        // In 3D mode the target is seen by the main camera while the arrow lives under the UI
        // camera.
        SourceCamera = is3D ? Utility.Game.FindMainCamera() : TargetCamera;

        ArrowTarget = TargetObject.transform;
        // An impossible position makes the first 2D Update see a change and place the arrow.
        worldPos = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        HandDefault.SetActive(true);
        HandBattleSkill.SetActive(false);
        PnArrow.gameObject.SetActive(true);
    }

    public void Reset()
    {
        // Panel order: the blocker is at 90 in battle and 120 elsewhere, the arrow is 10 above it,
        // and the description is 1 below the arrow, e.g. 120, 130 and 129.
        PnBlocker.depth = SceneController.IsBattleScene ? 90 : 120;
        PnArrow.depth = PnBlocker.depth + 10;
        PnDesc.depth = PnArrow.depth - 1;

        shadow.alpha = 0f;

        // 3d blocker
        if(MainLobbyController.mc != null && MainLobbyController.mc.MapController2D != null && isSet3dBlock)
        {
            MainLobbyController.mc.MapController2D.EnableAllMaps();
            isSet3dBlock = false;
        }

        // uiCamera is held only while Set3DBlocker has it disabled, and it is dropped after
        // re-enabling, so a second Reset leaves it alone.
        if(uiCamera != null)
        {
            uiCamera.enabled = true;
            uiCamera = null;
        }

        TutCollider.enabled = true;
        PnDesc.gameObject.SetActive(false);
        PnArrow.gameObject.SetActive(false);

    }

    public void Set3DBlocker(TutorialObject tutObj)
    {
        Camera cam = Utility.Game.FindUiCamera();
        if(cam != null)
        {
            // Kept so Reset can turn input back on.
            uiCamera = cam.GetComponent<UICamera>();
            if(uiCamera != null)
            {
                uiCamera.enabled = false;
            }
        }

        TutCollider.enabled = false;
        shadow.alpha = 0f;

        LobbyMapObject lmo = tutObj.GetComponent<LobbyMapObject>();
        if (MainLobbyController.mc != null && MainLobbyController.mc.MapController2D != null)
        {
            MainLobbyController.mc.MapController2D.AllDisableMaps(lmo);
        }

        isSet3dBlock = true;
    }

    public void SetDescription(string str)
    {
        PnDesc.gameObject.SetActive(true);
        description.text = str;
    }

    public void OnClickSkip()
    {
        if(TutorialManager.isTutorial)
        {
            TutorialManager.instance.TutorialSkip();
        }
    }

    void Update()
    {
        if(PnArrow.gameObject.activeSelf)
        {
            if(!is3D)
            {
                // Cameras are looked up again when null, which includes camera objects Unity has
                // destroyed.
                if(TargetCamera == null)
                {
                    TargetCamera = Utility.Game.FindUiCamera();    
                }

                if(SourceCamera == null)
                {
                    SourceCamera = TargetCamera;
                }

                if(TargetCamera != null && SourceCamera != null)
                {
                    // In 2D mode the arrow moves only when the target's world position has changed
                    // since the last frame.
                    if (ArrowTarget.position != worldPos)
                    {
                        worldPos = ArrowTarget.position;
                        // World point to the source camera's viewport, then to a world point for
                        // the UI camera, then into that camera's local space, which is what the
                        // panel's localPosition uses.
                        Vector3 targetPos = SourceCamera.WorldToViewportPoint(worldPos);
                        targetPos = TargetCamera.ViewportToWorldPoint(targetPos);
                        targetPos = TargetCamera.transform.InverseTransformPoint(targetPos);

                        PnArrow.cachedTransform.localPosition = targetPos;
                    }
                }
            }
            else
            {
                if(TargetCamera == null)
                {
                    TargetCamera = Utility.Game.FindUiCamera();    
                }

                if(SourceCamera == null)
                {
                    SourceCamera = Utility.Game.FindMainCamera();
                }

                if(TargetCamera != null && SourceCamera != null)
                {
                    // In 3D mode the mapping is redone every frame; z is flattened to 0 and the
                    // position is written only when it differs.
                    Vector3 targetPos = SourceCamera.WorldToViewportPoint(ArrowTarget.position);
                    targetPos = TargetCamera.ViewportToWorldPoint(targetPos);
                    targetPos = TargetCamera.transform.InverseTransformPoint(targetPos);
                    targetPos.z = 0f;

                    if(targetPos != PnArrow.cachedTransform.localPosition)
                    {
                        PnArrow.cachedTransform.localPosition = targetPos;
                    }
                }
            }
        }
    }

    public static Object GetPrefab_UITutorialBlock()
    {
        // Loads the overlay prefab by name from the UICommon bundle.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, prefab_UITutorialBlock, ResourceManager.StringKeys.ext, false);
    }
}
