/// <summary>Tooltip settings: the width given for each kind of tooltip message.</summary>
public class DefaultTooltipModule
{
	public static class TooltipMessageType
	{
		public const int Default = 0;
		public const int SystemMessage = 600;
	}
}
