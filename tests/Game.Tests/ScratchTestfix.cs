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
