/*
 * A falling name label for a dodging minigame. SetData chooses the label's text, colour and
 * movement rules. Spawn places the label at a given x with a random tilt and shows it. Update then
 * moves it down every frame until it drops below EndPosY, and Clear hides it and releases it.
 * isLock marks a block as claimed from SetData until Clear. Any trigger contact sends
 * EndGame(false) up the hierarchy.
 */
using UnityEngine;

public struct KvBlockData
{
    /// <summary>
    /// A flags enum, so rules combine with OR and Update tests each bit on its own.
    /// </summary>
    [System.Flags] public enum eRule
    {
        None = 0,
        Whirlwind = 1,
        ChangeUp = 2,
        MoveHorizon = 4,
    };

    public string name;
    public eRule rule;
    public float speed;
    public bool isSpecial;

    public KvBlockData(string mName, eRule mRule, float mSpeed)
    {
        name = mName;
        rule = mRule;
        speed = mSpeed;
        isSpecial = false;
    }
}

public class KvBlock : MonoBehaviour
{
    private const float EndPosY = -1000f;

    private Vector3 vPos;

    private KvBlockData.eRule ActiveRule;
    public UILabel LbName;

    [HideInInspector]
    public float RuleRate = 0.7f;

    [HideInInspector]
    public KvBlockData Data;

    [HideInInspector]
    public float GlobalSpeed;

    [HideInInspector]
    public bool isPause;

    [HideInInspector]
    public bool isLock;

    public void SetData(KvBlockData block_data)
    {
        Data = block_data;

        // Special data always keeps its rules. Other data keeps them only when
        // Utility.Math.IsInRandom(RuleRate, 1.0f) returns true; otherwise the block just falls
        // straight down.
        if(Data.isSpecial || Utility.Math.IsInRandom(RuleRate, 1.0f))
        {
            ActiveRule = block_data.rule;
        }
        else
        {
            ActiveRule = KvBlockData.eRule.None;
        }

        LbName.text = Data.name;
        LbName.color = Data.isSpecial ? Color.yellow : Color.white;

        // The lock stays set until Clear, so KvSpawningPool.GetBlock skips this block during the
        // delay before it spawns.
        isLock = true;
    }

    public void Spawn(float spawnX)
    {
        vPos = new Vector3(spawnX, 0f, 0f);
        // The random z tilt is overwritten each frame when Whirlwind is active.
        vRot = new Vector3(0f, 0f, Random.Range(0f, 360f));

        LbName.cachedTransform.localPosition = vPos;
        LbName.cachedTransform.localEulerAngles = vRot;
        LbName.cachedGameObject.SetActive(true);

        // Resizes the collider to the new label text, so the trigger area matches what is shown.
        NGUITools.UpdateWidgetCollider(LbName.cachedGameObject);
    }

    public void Clear()
    {
        fTime = 0.0f;
        isLock = false;
        isPause = false;
        LbName.cachedTransform.localPosition = Vector3.zero;
        LbName.cachedGameObject.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        SendMessageUpwards("EndGame", false);
    }

    /// <summary>
    /// fTime is the Whirlwind timer and Clear resets it. isLeft is the MoveHorizon direction; Clear
    /// does not reset it, so it carries over into the next spawn.
    /// </summary>
    float fTime;
    Vector3 vRot;
    bool isLeft;

    void Update()
    {
        // A block whose label is hidden (cleared, or locked and waiting for its delayed spawn) does not move.
        if(isPause || !LbName.cachedGameObject.activeSelf)
        {
            return;
        }

        // This uses vPos from the previous frame, so the block clears one frame after it passes y
        // = -1000.
        if(vPos.y < EndPosY)
        {
            Clear();
            return;
        }

        // Reads the position back from the transform, so any change made to it elsewhere is kept.
        vPos = LbName.cachedTransform.localPosition;

        // The block bounces between x = -350 and 350 at half the fall speed. For example, speed
        // 110 with GlobalSpeed 0 moves it 55 units per second sideways.
        if ((ActiveRule & KvBlockData.eRule.MoveHorizon) > 0)
        {
            if (vPos.x < -350)
            {
                isLeft = false;
            }
            else if (vPos.x > 350)
            {
                isLeft = true;
            }

            if (isLeft)
            {
                vPos.x -= (Data.speed + GlobalSpeed) * Time.deltaTime * 0.5f;
            }
            else
            {
                vPos.x += (Data.speed + GlobalSpeed) * Time.deltaTime * 0.5f;
            }
        }

        // NOTE: CharRotate
        if ((ActiveRule & KvBlockData.eRule.Whirlwind) > 0)
        {
            // One full turn every 4 seconds; fTime wraps to 0 so the angle restarts at 0.
            vRot.z = Mathf.Lerp(0f, 360f, fTime / 4.0f);
            LbName.cachedTransform.localRotation = Quaternion.Euler(vRot);
            
            fTime += Time.deltaTime;

            if (fTime > 4.0f)
            {
                fTime = 0f;
            }
        }

        float boostSpeed = 0f;

        // With ChangeUp, the block speeds up by 200 below y = -500. For example, an Art block at
        // speed 100 with GlobalSpeed 50 falls at 150 per second, then 350 per second.
        if ((ActiveRule & KvBlockData.eRule.ChangeUp) > 0 && vPos.y < -500)
        {
            boostSpeed = 200f;
        }
        
        vPos.y -= (Data.speed + GlobalSpeed + boostSpeed) * Time.deltaTime;

        LbName.cachedTransform.localPosition = vPos;
    }
}
