/// <summary>Message box with an extra close button: it shuts the box without answering.</summary>
public class PopupMessagebox_Close : PopupMessageboxBase<PopupMessagebox_Close>
{
	public UIButton BtClose;

	public override void Init()
	{
		base.Init();
		EventDelegate.Add(BtClose.onClick, OnClick_CloseOnly);
	}

	public void OnClick_CloseOnly()
	{
		resultDelegate = null;
		CloseWindow(false);
	}
}
