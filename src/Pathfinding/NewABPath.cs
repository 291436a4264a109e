using System;
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;

namespace Pathfinding
{
	/// <summary>
	/// A* path that refuses nodes crowded by other living units and gives up after a node budget,
	/// returning the best partial path when allowed.
	/// </summary>
	public class NewABPath : ABPath {
		public int	MaxSearchedNodes = 200;
		public Unit	Owner;
		public Unit Target;
		public GameController GC;

		[System.Obsolete ("Use PathPool<T>.GetPath instead")]
		public NewABPath( Vector3 start, Vector3 end, Unit inOwner, GameController inGC, Unit inTarget, OnPathDelegate callbackDelegate ) {
			Reset();

			Owner = inOwner;
			GC = inGC;
			Target = inTarget;

			callback = callbackDelegate;
			UpdateStartEnd( start, end );
		}

		public NewABPath() {}

		public override bool CanTraverse (Node node) {
			// Tag check: bit number node.tags of enabledTags must be set, e.g. tags 3 needs bit 3
			// (value 8).
			bool bTraverse = node.walkable && (((int)enabledTags >> (int)node.tags) & 1) != 0;
			if ( bTraverse == false ) {
				return false;
			}

			//	아군 유닛으로 못 들어간다.
			if ( Owner != null && GC != null ) {
				// Units moving to the next area ignore crowding so they can always leave.
				if ( Owner.GetAIState () == AIController.State.MoveNextArea ) {
					return true;
				}

				Vector3	vFrom = new Vector3 (), vTo = new Vector3 ();
				Vector3	vMyPos = Owner.GetFeetPosition ();

				int iNum = GC.GetCurrentAreaUnitNum ();
				for ( int i = 0; i < iNum; i++ ) {
					Unit	enemy = GC.GetCurrentAreaUnit (i);
					if ( enemy == Owner || enemy.isDied == true || enemy.characterCtrl.enabled == false ) {
						continue;
					}
					if ( enemy.GetAIState () == AIController.State.MoveNextArea ) {
						continue;
					}
					vFrom = enemy.GetFeetPosition ();
					// Heights are flattened so only horizontal distance counts.
					vMyPos.y = vFrom.y;
					
					float fRadius = Owner.GetRadius () + enemy.GetRadius () + Unit.Radius_Epsilon;
					// Min caps the radius at Unit.Radius_Min, so the blocking circle is never
					// larger than that value.
					fRadius = Mathf.Min (Unit.Radius_Min, fRadius);
					// A unit already overlapping the owner is ignored, otherwise the owner could
					// be boxed in and find no path out.
					if ( Vector3.Distance (vFrom, vMyPos) < fRadius ) {
						continue;
					}

					vTo = node.position;
					vFrom.y = vTo.y;
					// Nodes inside another unit's radius are not walkable for this search.
					if ( Vector3.Distance (vFrom, vTo) < fRadius ) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Pooled constructor; calculatePartial is forced on so a capped search still yields a
		/// path.
		/// </summary>
		public static NewABPath Construct (Vector3 start, Vector3 end, Unit Owner, Unit Target, GameController GC, OnPathDelegate callback = null) {
			var p = PathPool<NewABPath>.GetPath();

			p.calculatePartial = true;
			p.Owner = Owner;
			p.GC = GC;
			p.Target = Target;
			p.callback = callback;

			p.UpdateStartEnd(start, end);
			return p;
		}

		protected override void Recycle () {
			PathPool<NewABPath>.Recycle(this);
		}

		/// <summary>
		/// Clears unit references so a recycled path does not keep old units alive.
		/// </summary>
		public override void Reset () {
			base.Reset();
			Owner = null;
			GC = null;
			Target = null;
		}

		/// <summary>
		/// Budget is recomputed on every step call: 3000 nodes when moving to the next area,
		/// otherwise 200.
		/// </summary>
		public override void CalculateStep (long targetTick) {
			int counter = 0;
			if (Owner != null) {
				if (Owner.GetAIState () == AIController.State.MoveNextArea) {
					MaxSearchedNodes = 3000;
				} else {
					MaxSearchedNodes = 200;
				}
			} else {
				MaxSearchedNodes = 200;
			}

			
			// Continue to search as long as we haven't encountered an error and we haven't found the target
			while (CompleteState == PathCompleteState.NotCalculated) {
				// Checked before counting, so up to MaxSearchedNodes + 1 nodes are opened.
				if (MaxSearchedNodes < searchedNodes) {
					// If the search limit is reached, use the best partial target if allowed
					if (calculatePartial && partialBestTarget != null) {
						CompleteState = PathCompleteState.Partial;
						Trace (partialBestTarget);
						LogError ("No open points, partialBestTarget");
					} else {
						CompleteState = PathCompleteState.Complete;
						LogError ("No open points, MaxSearchedNodes < searchedNodes");
					}
					return;
				}

				searchedNodes++;

				// Close the current node, if the current node is the target node 
				// then the path is finished
				if (currentR.node == endNode) {
					CompleteState = PathCompleteState.Complete;
					break;
				}
				
				// Keeps the node closest to the end by heuristic as the fallback target.
				if (partialBestTarget.h > currentR.h) {
					partialBestTarget = currentR;
				}

				// Open the current node and store it in the searchedNodes array
				currentR.node.Open (runData, currentR, hTarget, this);

				// Any nodes left to search?
				// check for 1, because index 0 is unused since the head for the binary heap
				if (runData.open.numberOfItems <= 1) {
					Error ();
					LogError ("No open points, whole area searched");
					return;
				}
				
				// Select the node with the lowest F score and remove it from the open list
				currentR = runData.open.Remove ();
				
				// Check for time every 500 nodes, roughly every 0.5 ms usually
				if (counter > 500) {
					
					// Have we exceded the maxFrameTime, if so we should wait one frame before continuing the search since we don't want the game to lag
					if (System.DateTime.UtcNow.Ticks >= targetTick) {
						// Return instead of yield'ing, a separate 
						// function handles the yield (CalculatePaths)
						return;
					}
					
					counter = 0;
				}
				
				counter++;
			}
			
			// Term.Complete means the path has been successfully calculated
			// To avoid duplicate code for handling ending the calculation
			// I only handle it once and then just return
			if (CompleteState == PathCompleteState.Complete) {
				// Only reached by break or an outer state change; a time-slice return leaves the
				// state NotCalculated for the next call.
				Trace (currentR);
			} else if (calculatePartial && partialBestTarget != null) {
				CompleteState = PathCompleteState.Partial;
				Trace (partialBestTarget);
			}
		}
	}
}
