/*
 * Animates a UILabel's top and bottom gradient colours through a cycle of hues. Each edge keeps
 * three channel bytes and, per Duration, either raises the next channel from 0 to 255 or lowers
 * the current one to 0, walking red, yellow, green, cyan, blue, magenta and back to red. The
 * bottom edge starts its timer at Duration, so it runs one phase ahead of the top. Without isLoop
 * the component stops after six top phases and switches the gradient off.
 */
using UnityEngine;

public class LabelGradientEffect : MonoBehaviour
{
    [SerializeField]
    public bool isLoop = false;
    // 한 주기 지속 시간
    [SerializeField]
    public float Duration;

    /// <summary>
    /// Current colour bytes for each edge, indexed red, green, blue.
    /// </summary>
    private byte[] RGB_Top = new byte[3];
    private byte[] RGB_Bottom = new byte[3];

    private UILabel label;

    /// <summary>
    /// Completed top phases, counted only when not looping.
    /// </summary>
    private int counting = 0;

    private int dec_color_index_top = 0;

    private int inc_color_index_top = 0;

    //RGB[dec_color_index]가 255에서 0으로 감소때가 색상이 바뀌는 타이밍
    
    private float fTime_Top = 0;
    // delta time 누적.
    private bool decrease_color_top = false;
    // 255에서 0으로 바꿔야 하는가
    
    private int dec_color_index_bottom = 0;

    private int inc_color_index_bottom = 0;

    //RGB[dec_color_index]가 255에서 0으로 감소때가 색상이 바뀌는 타이밍
    
    private float fTime_Bottom = 0;
    // delta time 누적.
    private bool decrease_color_bottom = false;
    // 255에서 0으로 바꿔야 하는가
    
    void Awake()
    {
        label = GetComponent<UILabel>();
        if ( label != null)
        {
            label.applyGradient = true;
        }
    }
    
    /// <summary>
    /// Restarts both edges from pure red; Awake is called again if the label was not found.
    /// </summary>
    void OnEnable()
    {
        if ( label == null )
        {
            Awake();
        }
        else
        {
            label.applyGradient = true;
        }
        
        counting = 0;
        
        fTime_Top = 0;
        
        dec_color_index_top = 0;
        inc_color_index_top = dec_color_index_top + 1;
        
        for (int i = 0; i < RGB_Top.Length; i++)
        {
            RGB_Top[i] = (byte)(dec_color_index_top == i ? 255 : 0);
        }
        
        decrease_color_top = false;
        
        // Starting at Duration makes the bottom's first frame complete a rise at once, putting it
        // one phase ahead of the top.
        fTime_Bottom = Duration;
        dec_color_index_bottom = 0;
        inc_color_index_bottom = dec_color_index_bottom + 1;
        
        for (int i = 0; i < RGB_Bottom.Length; i++)
        {
            RGB_Bottom[i] = (byte)(dec_color_index_bottom == i ? 255 : 0 );
        }
        
        decrease_color_bottom = false;
    }
    
    void Update()
    {
        // Six phases carry the top colour once around the cycle, back to red.
        if ( isLoop == false && counting >= 3*2 )
        {
            enabled = false;
            label.applyGradient = false;
            return;
        }
        
        UpdateTopColor();
        
        UpdateBottomColor();
        
    }
    
    void CompleteAnim_Top()
    {
        // A rise is followed by a fall of the current channel; after a fall both indices step one
        // channel forward, wrapping after blue.
        if ( decrease_color_top == true )
        {
            dec_color_index_top = inc_color_index_top;
            
            inc_color_index_top = (inc_color_index_top + 1) % RGB_Top.Length;
        }
        
        decrease_color_top = !decrease_color_top;
        
        if ( isLoop == false )
        {
            counting++;
        }
    }
    
    void UpdateTopColor()
    {
        if ( decrease_color_top == false )
        {
            // Mathf.Lerp clamps its factor, so the overshoot on the last frame still writes
            // exactly 255 or 0.
            RGB_Top[inc_color_index_top] = (byte)Mathf.Lerp( 0, 255, (fTime_Top / Duration));
        }
        else
        {
            RGB_Top[dec_color_index_top] = (byte)Mathf.Lerp(255, 0, (fTime_Top / Duration));
        }
        
        label.gradientTop = new Color32( RGB_Top[0], RGB_Top[1], RGB_Top[2], 255 );
        
        // The phase ends on the frame after time passes Duration, so that frame writes the clamped
        // end value first.
        if ( fTime_Top > Duration )
        {
            fTime_Top = 0;
            
            CompleteAnim_Top();
        }
        else
        {
            fTime_Top += Time.deltaTime;
        }
    }
    
    void CompleteAnim_Bottom()
    {
        if ( decrease_color_bottom == true )
        {
            dec_color_index_bottom = inc_color_index_bottom;
            
            inc_color_index_bottom = (inc_color_index_bottom + 1) % RGB_Bottom.Length;
        }
        
        decrease_color_bottom = !decrease_color_bottom;
    }
    
    void UpdateBottomColor()
    {
        if ( decrease_color_bottom == false )
        {
            RGB_Bottom[inc_color_index_bottom] = (byte)Mathf.Lerp(0, 255, (fTime_Bottom / Duration));
        }
        else
        {
            RGB_Bottom[dec_color_index_bottom] = (byte)Mathf.Lerp(255, 0, (fTime_Bottom / Duration));
        }
        
        label.gradientBottom = new Color32( RGB_Bottom[0], RGB_Bottom[1], RGB_Bottom[2], 255 );
        
        if ( fTime_Bottom > Duration )
        {
            fTime_Bottom = 0;
            
            CompleteAnim_Bottom();
        }
        else
        {
            fTime_Bottom += Time.deltaTime;
        }
    }
}
