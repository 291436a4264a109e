/// <summary>Message box for spending goods: shows the cost; confirm checks the account can pay.</summary>
public class PopupMessagebox_Consume : PopupMessageboxBase<PopupMessagebox_Consume>
{
	public void OpenPopup(eConsumeType type, int price, ResultDelegate dele, string title, string desc, string confirm = null, string cancel = null)
	{
		ShowCost(type, price, dele, title, desc, confirm, cancel);
	}
}
