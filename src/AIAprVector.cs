/// <summary>
/// AIActionPosRecord vector.
/// 
/// provides support for sorting Action Position Records.
/// </summary>
using System;

internal class AIAprVector : FlexList {
	
	public AIAprVector() {
		// do nothing
	}
	
	/// <summary>
	/// Writes the actor's current coordinates into every record's posActor; records start with
	/// posActor null, so this must run before a buddy sort that meets a tie.
	/// </summary>
	public void SetActorPosition(Char actor) {
		
		// parallel lists
		int cnt = Count;
		for(int i1=0;i1<cnt;i1++) {
			AIActionPosRecord apr = (AIActionPosRecord)this[i1];
			apr.posActor = actor.GetXY();
		}
	}

	public void SortBuddyNoDesc() {
		Sort(new DelegateLeq(LeqBuddyDesc));
	}
	
	public void SortOpponentNoDesc() {
		Sort(new DelegateLeq(LeqOpponentDesc));
	}
		
	/// <summary>
	/// Orders more affected buddies first; on a tie the record whose actor is closer to its target
	/// comes first, e.g. distances 2 and 5 put the 2 ahead.
	/// </summary>
	protected bool LeqBuddyDesc(System.Object a, System.Object b) {

		if(((AIActionPosRecord)a).noOfAffectedBuddies == ((AIActionPosRecord)b).noOfAffectedBuddies) {
			// prefer smaller paths
			
			AIActionPosRecord a1 = (AIActionPosRecord)a;
			AIActionPosRecord b1 = (AIActionPosRecord)b;
			return a1.posActor.GetDistance(a1.posTarget) <= b1.posActor.GetDistance(b1.posTarget);
		}
		return ((AIActionPosRecord)a).noOfAffectedBuddies >= ((AIActionPosRecord)b).noOfAffectedBuddies;
	}
	
	/// <summary>
	/// Orders more affected opponents first, with no tie-break.
	/// </summary>
	protected bool LeqOpponentDesc(System.Object a, System.Object b) {
		return ((AIActionPosRecord)a).noOfAffectedOpponents >= ((AIActionPosRecord)b).noOfAffectedOpponents;
	}
}
