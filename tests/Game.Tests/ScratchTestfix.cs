// Scratch (testfix helper, to be deleted): which test, run before a target, breaks it.
using System;
using System.Linq;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;

public class ScratchTestfix
{
	readonly ITestOutputHelper o;
	public ScratchTestfix(ITestOutputHelper o) { this.o = o; }

	static Exception Run(MethodInfo m)
	{
		GameHost.Fresh();
		try { m.Invoke(Activator.CreateInstance(m.DeclaringType), null); return null; }
		catch (TargetInvocationException e) { return e.InnerException; }
	}

	[Fact]
	public void ScratchOrder()
	{
		var all = typeof(GameHost).Assembly.GetTypes().Where(t => t != typeof(ScratchTestfix)).SelectMany(t => t.GetMethods()).Where(m => m.GetCustomAttribute<FactAttribute>() != null).ToArray();
		string[] targets = (Environment.GetEnvironmentVariable("SCRATCH_TARGETS") ?? "").Split(',');
		foreach (var target in all.Where(m => targets.Contains(m.Name)))
			foreach (var before in all.Where(m => (Environment.GetEnvironmentVariable("SCRATCH_BEFORE") ?? "").Split(',').Contains(m.DeclaringType.Name) || Environment.GetEnvironmentVariable("SCRATCH_BEFORE") == null))
			{
				if (before == target) continue;
				Exception b = Run(before);
				Exception e = Run(target);
				if (e != null) Console.WriteLine("SCRATCH " + before.DeclaringType.Name + "." + before.Name + (b != null ? "(failed itself)" : "") + " breaks " + target.Name + ": " + e.Message.Replace("\n", " "));
			}
	}
}
public class ScratchTestfix2
{
	static System.Collections.Generic.List<(FieldInfo f, object v)> snap;
	static void Restore()
	{
		string asms = Environment.GetEnvironmentVariable("SCRATCH_ASM") ?? "Game";
		if (snap == null)
		{
			snap = new System.Collections.Generic.List<(FieldInfo, object)>();
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => asms.Split(',').Contains(a.GetName().Name)))
				foreach (var t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
					foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string)) && (Environment.GetEnvironmentVariable("SCRATCH_PREFIX") is not string px || t.FullName.StartsWith(px)))
							try { snap.Add((f, f.GetValue(null))); } catch { }
			Console.WriteLine("SCRATCH2 snap " + snap.Count);
			return;
		}
		foreach (var (f, v) in snap) if (!Equals(f.GetValue(null), v)) { if (Environment.GetEnvironmentVariable("SCRATCH_SHOW") != null) Console.WriteLine("SCRATCH2 changed " + f.DeclaringType.FullName + "." + f.Name + " = " + f.GetValue(null) + " was " + v); f.SetValue(null, v); }
	}

	[Fact]
	public void ScratchRepeat()
	{
		var m = typeof(StoryBattleTests).GetMethod("StoryStage_EnemiesFall_AndTheEndReplyReachesTheAccount");
		for (int i = 0; i < 6; i++)
		{
			GameHost.Fresh();
			if (Environment.GetEnvironmentVariable("SCRATCH_ASM") != null) Restore();
			if (Environment.GetEnvironmentVariable("SCRATCH_TIME") != null) foreach (var n in new[] { "time", "unscaledTime" }) typeof(UnityEngine.Time).GetProperty(n).SetValue(null, 0f);
			float t0 = UnityEngine.Time.time; int f0 = UnityEngine.Time.frameCount;
			string r = "ok";
			try { m.Invoke(new StoryBattleTests(), null); } catch (TargetInvocationException e) { r = e.InnerException.Message.Split('\n')[0]; }
			Console.WriteLine("SCRATCH2 run " + i + " frames " + (UnityEngine.Time.frameCount - f0) + " gold " + AccountInfo.instance.account.Gold + ": " + r);
		}
	}
}
