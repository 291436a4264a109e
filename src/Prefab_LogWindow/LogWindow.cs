using UnityEngine;

namespace Prefab_LogWindow
{
	/// <summary>
	/// The error log window kept in the app's own resources: shows the error reports, 300 at most.
	/// </summary>
	public class LogWindow : Singleton_PrefabUI<LogWindow>
	{
		public UILabel Lb;
		int LogAddCount = 0;

		public override void Init()
		{
			base.Init();
			Lb.text = string.Empty;
		}

		public void OpenUI(string text)
		{
			if (LogAddCount > 300)
				return;
			base.OpenWindow();
			Lb.text += text;
			LogAddCount++;
		}
	}
}
