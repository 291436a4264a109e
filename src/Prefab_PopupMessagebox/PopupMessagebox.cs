namespace Prefab_PopupMessagebox
{
	/// <summary>
	/// The message box kept in the app's own resources, for errors shown before the asset
	/// bundles are ready.
	/// </summary>
	public class PopupMessagebox : PopupMessageboxBase<PopupMessagebox>
	{
	}
}
