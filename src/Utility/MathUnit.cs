using UnityEngine;

namespace Utility
{
	public static partial class Math
	{
		/// <summary>True when the unit's body reaches within fRadius of vCenter on the ground plane.</summary>
		public static bool IsInRadius(Unit ut, Vector3 vCenter, float fRadius)
		{
			Vector3 d = ut.GetFeetPosition() - vCenter;
			float r = fRadius + ut.GetRadius();
			return d.x * d.x + d.z * d.z <= r * r;
		}
	}
}
