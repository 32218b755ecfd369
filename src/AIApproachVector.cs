/*
 * Collects the walkable cells around a source position that lead no farther from a target, and can
 * sort them nearest-to-target first.
 */
using System;

internal class AIApproachVector : FlexList {

	/// <summary>
	/// Scans a square of side 2*range+1 (9 cells for range 1), keeping cells within range of the
	/// source, walkable, and no farther from the target than the source; the source itself
	/// qualifies when walkable.
	/// </summary>
	public AIApproachVector(SystemRegistry reg, Coord sourcePos, int range, Coord targetPos) {
		
        for(int x=-range; x <= range; x++) {
		    for(int y=-range; y <= range; y++) {
                Coord tempPos = new Coord(sourcePos.GetX() + x, sourcePos.GetY() + y);
			
                if(tempPos.GetDistance(targetPos) <= sourcePos.GetDistance(targetPos) && tempPos.GetDistance(sourcePos) <= range && reg.ce.IsWalkable(tempPos.GetX(),tempPos.GetY())) {
                    Position p = new Position(tempPos, tempPos.GetDistance(targetPos));
				    Add(p);
                }
            }
        }
	}
	
	public void SortDistAsc() {
		Sort(new DelegateLeq(LeqDistAsc));
	}

	/// <summary>
	/// Less-or-equal test on the stored distance, which gives ascending order.
	/// </summary>
	protected bool LeqDistAsc(System.Object a, System.Object b) {
		return ((Position)a).distance <= ((Position)b).distance;
	}

	
	public class Position	{
		public Coord pos;
		public int distance;
	
		public Position(Coord pos,int distanceToTarget) {
			this.pos = pos;
			this.distance = distanceToTarget;
		}
	
	}

}
