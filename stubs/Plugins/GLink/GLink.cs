// Stand-in for the GLink community plug-in: keeps the game user id; its community home is not shown.
public class GLink
{
	static GLink shared;
	public string gameUserId { get; private set; }

	public static GLink sharedInstance() => shared ?? (shared = new GLink());
	public void syncGameUserId(string userId) => gameUserId = userId;
	public void executeHome() { }
}
