/// <summary>
/// Operation position record.
/// </summary>
public class AIActionPosRecord {

	/// <summary>
	/// Starts with null positions and path, a required action range of 1000, and every count and
	/// flag at zero or false.
	/// </summary>
	public AIActionPosRecord() {
		posTarget = null;
		posActor = null;
		requiredWalkingPath = null;
		requiredActionRange = 1000;
		canBeAttackedByNoOfOpponents = 0;
		canBeMoveAttackedByNoOfOpponents = 0;
		noOfAffectedBuddies = 0;
		noOfAffectedOpponents = 0;
		distanceToOpponents = 0;
		pillarPos = false;
		flagActorCovered = false;
	}

	public Coord posActor;
	public Coord posTarget;
	public CoordList requiredWalkingPath;
	public int requiredActionRange;
	public int canBeAttackedByNoOfOpponents;
	public int canBeMoveAttackedByNoOfOpponents;
	public int noOfAffectedBuddies;
	public int noOfAffectedOpponents;
	public bool pillarPos;
	public int distanceToOpponents;
	public bool flagActorCovered;
	
	/// <summary>
	/// True when either attack count is nonzero; for example 0 direct and 2 move attackers still
	/// count as threatened.
	/// </summary>
	public bool IsThreatened() {
		if(canBeAttackedByNoOfOpponents == 0 && canBeMoveAttackedByNoOfOpponents == 0) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Adds both counts, so 1 direct and 2 move attackers give 3.
	/// </summary>
	public int GetThreatenedBy() {
		return canBeAttackedByNoOfOpponents + canBeMoveAttackedByNoOfOpponents;
	}
	

}
