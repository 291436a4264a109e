/*
 * Replaces the area effect of the arrow-rain base. The fall effect plays at the owner's feet and
 * turns to face the average feet position of the targetable units in the area.
 */
using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_Phynix : Skill_ArrowRain 
{
	protected override void PlayAreaEffect ()
	{
		if ( iEffectFall > 0 ) {
			Effect fx = Singleton<EffectPool>.instance.GetEffect( iEffectFall, null, false);
			if( fx == null )
				return;
			fx.PlayEffect( Owner.GetFeetPosition() );
			
			Vector3	trans = Vector3.zero;
			int		cnt = 0;
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++) {
				var unit = GC.GetCurrentAreaUnit( i );
				if ( !Owner.IsCanTarget( unit, false, false, false, true ) )
					continue;
				trans += unit.GetFeetPosition();
				cnt++;
			}
			if ( cnt > 0 ) {
				trans /= cnt;
				// Flattened to the owner's height so the effect turns only horizontally; with no
				// targets it takes the owner's facing instead.
				trans.y = Owner.GetFeetPosition().y;
				fx.cachedTransform.LookAt( trans );
			}
			else {
				fx.cachedTransform.forward = Owner.tr.forward;
			}
		}
	}
}
