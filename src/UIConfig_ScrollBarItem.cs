/*
 * Config row backed by an NGUI scroll bar. For graphic quality, resolution and frame rate, the
 * stored value is a step index that is converted to and from the bar's 0-to-1 position; other
 * types store the raw position. Volume types save on every change, and graphic quality is held
 * below the top step when MRT is unsupported. The plus and minus buttons move the bar by one step,
 * or by 0.1 when the bar has no steps.
 */
using UnityEngine;

public class UIConfig_ScrollBarItem : UIConfig_Item
{
    public UIScrollBar scrollBar;
	public int Steps = 0;

	void Start()
	{
		if(scrollBar != null)
			scrollBar.onChange.Add(new EventDelegate(OnChange));
	}

	void OnChange()
	{
		switch(configType)
		{
		case ConfigType.CT_BGMVolume:
		case ConfigType.CT_EffectSoundVolume:
			// Volumes are saved at once instead of waiting for OnDisable.
			ApplyValue();
			break;
		}

		// With 3 steps the positions are 0, 0.5 and 1. The 0.6 threshold therefore catches only
		// the top step, which is pushed back to 0.5 with a tooltip.
		if(configType == ConfigType.CT_GraphicQuality &&
           MRT.isSupportedMRT == false &&
           scrollBar.value > 0.6f)
		{
            Singleton_AssetUI<Popup_TooltipCenter>.instance
                .ShowTooltip(Localization.Get(LocKeys.Config_NotSupportMRT), 0, 1.3f, false);
			scrollBar.value = 0.5f;
		}
	}

    public override string value
    {
        get
        {
            if (scrollBar == null)
                return string_zero;

            switch (configType)
            {
                case ConfigType.CT_GraphicQuality:
                case ConfigType.CT_Resolution:
                case ConfigType.CT_FrameRate:
                    {
						// Example: 3 steps at position 0.5 give Mathf.RoundToInt(0.5*2) = 1, so
						// "1" is saved.
						float steps = (float)(scrollBar.numberOfSteps-1);
						int value = Mathf.RoundToInt(scrollBar.value*steps);
						return value.ToString();
                    }
                default:
                    return scrollBar.value.ToString();
            }
        }
    }

	public void OnClickIncrease()
	{
		if(scrollBar != null){
			if(scrollBar.numberOfSteps > 0){
				// Example: 5 steps give a step of 1/4 = 0.25.
				float steps = 1f/(float)(scrollBar.numberOfSteps-1);
				scrollBar.value += steps;
			}else{
				scrollBar.value += 0.1f;
			}
		}
	}

	public void OnClickDecrease()
	{
		if(scrollBar != null){
			if(scrollBar.numberOfSteps > 0){
				float steps = 1f/(float)(scrollBar.numberOfSteps-1);
				scrollBar.value -= steps;
			}else{
				scrollBar.value -= 0.1f;
			}
		}
	}

    protected override void OnEnable()
    {
        base.OnEnable();

        if (scrollBar != null)
        {
            // Steps is applied before the stored value is read, so the index conversion below uses
            // it.
            scrollBar.numberOfSteps = Steps;

            string cfgValue = ConfigManager.instance.GetWantedValue(configType);

            // float.Parse throws if the stored value is not a number.
            float value = float.Parse(cfgValue);

            // 현재 string 으로 인코딩 되어 있음
            switch (configType)
            {
                case ConfigType.CT_GraphicQuality:
                case ConfigType.CT_Resolution:
                case ConfigType.CT_FrameRate:
                    {
                        // Stepped types fall back to 3 steps when Steps is 0.
                        if (scrollBar.numberOfSteps == 0) scrollBar.numberOfSteps = 3;
                    }
                    break;
            }

			if(scrollBar.numberOfSteps > 0 &&
			   (configType == ConfigType.CT_GraphicQuality ||
			    configType == ConfigType.CT_Resolution ||
			    configType == ConfigType.CT_FrameRate)){
            	// Example: a stored index of 2 with 3 steps gives 2 * 0.5 = 1.0, the top position.
            	float valueFrc = 1.0f/(float)(scrollBar.numberOfSteps-1);
            	scrollBar.value = value * valueFrc;
			}
			else{
				scrollBar.value = value;
			}

        }
    }
}
