/// <summary>Message box for a purchase: shows the price; confirm checks the account can pay.</summary>
public class PopupMessagebox_Buy : PopupMessageboxBase<PopupMessagebox_Buy>
{
	public void OpenPopup(eConsumeType type, int price, ResultDelegate dele, string title, string desc)
	{
		ShowCost(type, price, dele, title, desc, null, null);
	}
}
