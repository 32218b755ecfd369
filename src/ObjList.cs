/*
 * Keeps placed objects in one list and answers queries by grid position or object type, each by a
 * linear scan in insertion order. A running treasure count is kept alongside: Add raises it, both
 * Remove overloads lower it, and Clear resets it. The count stays right only if objects enter and
 * leave through these methods. Occupancy queries combine object positions with the character list
 * from the shared registry. SwitchFaction rewrites an outpost's or pillar's type for a new
 * faction.
 */
using UnityEngine;
using System.Collections;

public class ObjList
{

	/// <summary>
	/// Shared registry, passed to every new Obj and used to reach the character list and the game.
	/// </summary>
	private SystemRegistry mReg;

	private FlexList objList;
	private int treasureCount;


	public ObjList(SystemRegistry reg)
	{
		mReg = reg;
		objList = new FlexList ();
		treasureCount = 0;
	}

	public void Add(byte type, string info, int gridX, int gridY)
	{
		Obj newObj = new Obj (mReg, type, info, gridX, gridY);
		Add (newObj);
	}

	/// <summary>
	/// Every object is discarded first, while the list still holds it, and only then is the list
	/// emptied.
	/// </summary>
	public void Clear()
	{
		int size = objList.Count;
		for (int i = 0; i < size; i++) {
			Obj curObj = (Obj)objList [i];
			curObj.Discard ();
		}

		objList.Clear ();
		treasureCount = 0;
	}

	public int GetSize()
	{
		return objList.Count;
	}


	/// <summary>
	/// This overload also discards the object. The treasure count is lowered whenever the object's
	/// type is treasure.
	/// </summary>
	public void Remove(Obj obj)
	{
		objList.Remove (obj);

		if ( obj.GetType() == ObjType.TREASURE ) {
			treasureCount--;
		}

		obj.Discard ();
	}


	public int GetTreasureCount()
	{
		return treasureCount;
	}


	/// <summary>
	/// Looks only at the first object found at (x, y), and returns false when nothing is there.
	/// </summary>
	public bool IsType( byte type, int x, int y ) {
		Obj o = Get (x, y);
		if (o != null && o.GetType () == type) {
			return true;
		}
		return false;
	}

	public CoordList GetCoords( int type )
	{
		CoordList coordList = new CoordList ();
		int size = objList.Count;

		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == type) {
				coordList.Add (obj.GetXY ());
			}
		}

		return coordList;
	}


	public CoordList GetCoordsAllyOrNeutralOutposts()
	{
		CoordList coordList = new CoordList ();
		int size = objList.Count;

		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == ObjType.OUTPOST_ALLY || obj.GetType () == ObjType.OUTPOST_NEUTRAL) {
				coordList.Add (obj.GetXY ());
			}
		}

		return coordList;
	}


	public bool ExistsAllyOutpost()
	{
		int size = objList.Count;
		
		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == ObjType.OUTPOST_ALLY) {
				return true;
			}
		}

		return false;
	}


	public bool ContainsType(byte type)
	{
		int size = objList.Count;
		
		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == type) {
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// A cell counts as unoccupied when the registry's character list returns null for its
	/// position; the outpost and pillar variants below use the same test.
	/// </summary>
	public CoordList GetCoordsUnoccupied( int type )
	{
		CoordList coordList = new CoordList ();
		int size = objList.Count;
		
		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == type) {
				Char c = mReg.charList.Get (obj.GetXY ());
				if (c == null) {
					coordList.Add (obj.GetXY ());
				}
			}
		}
		
		return coordList;

	}


	public CoordList GetCoordsUnoccupiedAllyOrNeutralOutposts()
	{
		CoordList coordList = new CoordList ();
		int size = objList.Count;

		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == ObjType.OUTPOST_ALLY || obj.GetType () == ObjType.OUTPOST_NEUTRAL) {

				Char c = mReg.charList.Get (obj.GetXY ());
				if (c == null) {
					coordList.Add (obj.GetXY ());
				}
			}
		}
		
		return coordList;
	}


	/// <summary>
	/// Enemy pillars are left out here; GetCoordsUnoccupiedPillars below includes them.
	/// </summary>
	public CoordList GetCoordsUnoccupiedAllyOrNeutralPillars()
	{
		CoordList coordList = new CoordList ();
		int size = objList.Count;
		
		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == ObjType.PILLAR_ALLY || obj.GetType () == ObjType.PILLAR_NEUTRAL) {
				
				Char c = mReg.charList.Get (obj.GetXY ());
				if (c == null) {
					coordList.Add (obj.GetXY ());
				}
			}
		}
		
		return coordList;
	}

	public CoordList GetCoordsUnoccupiedPillars()
	{
		CoordList coordList = new CoordList ();
		int size = objList.Count;
		
		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetType () == ObjType.PILLAR_ALLY || obj.GetType () == ObjType.PILLAR_ENEMY || obj.GetType () == ObjType.PILLAR_NEUTRAL) {
				
				Char c = mReg.charList.Get (obj.GetXY ());
				if (c == null) {
					coordList.Add (obj.GetXY ());
				}
			}
		}
		
		return coordList;
	}


	/// <summary>
	/// Any faction other than ALLY or ENEMY maps to the neutral variant. Only outpost changes ask
	/// the game to reset its next-ally list; pillar changes do not. Nothing happens when no object
	/// is at (x, y).
	/// </summary>
	public void SwitchFaction( int x, int y, int faction )
	{
		Obj obj = Get (x, y);
		if ( obj != null ) {

			switch ( obj.GetType() ) {
			case ObjType.OUTPOST_ALLY:
			case ObjType.OUTPOST_ENEMY:
			case ObjType.OUTPOST_NEUTRAL:
				
				if (faction == Faction.ALLY) {
					obj.SetType (ObjType.OUTPOST_ALLY);
				} else if (faction == Faction.ENEMY) {
					obj.SetType (ObjType.OUTPOST_ENEMY);
				} else {
					obj.SetType (ObjType.OUTPOST_NEUTRAL);
				}
				
				mReg.game.SetNextAllyListResetRequired ();
				
				break;
				
				
			case ObjType.PILLAR_ALLY:
			case ObjType.PILLAR_ENEMY:
			case ObjType.PILLAR_NEUTRAL:
				
				if (faction == Faction.ALLY) {
					obj.SetType (ObjType.PILLAR_ALLY);
				} else if (faction == Faction.ENEMY) {
					obj.SetType (ObjType.PILLAR_ENEMY);
				} else {
					obj.SetType (ObjType.PILLAR_NEUTRAL);
				}
				
				break;
				
			}
			
			// Runs after the type has been switched, so the object already holds its new type when
			// it reconfigures.
			obj.ConfigureOutpostOrPillarForNewFaction( faction );
		}
	}



	public bool IsTreasure(int x, int y)
	{
		return IsType (ObjType.TREASURE, x, y);
	}


	public bool IsOutpost( int x, int y ) {
		return IsType (ObjType.OUTPOST_ALLY, x, y) || IsType (ObjType.OUTPOST_ENEMY, x, y) || IsType (ObjType.OUTPOST_NEUTRAL, x, y);
	}

	public bool IsOutpostAlly( int x, int y ) {
		return IsType (ObjType.OUTPOST_ALLY, x, y);
	}

	public bool IsOutpostEnemy( int x, int y ) {
		return IsType (ObjType.OUTPOST_ENEMY, x, y);
	}

	public bool IsOutpostNeutral( int x, int y ) {
		return IsType (ObjType.OUTPOST_NEUTRAL, x, y);
	}


	public bool IsPillar( int x, int y ) {
		return IsType (ObjType.PILLAR_ALLY, x, y) || IsType (ObjType.PILLAR_ENEMY, x, y) || IsType (ObjType.PILLAR_NEUTRAL, x, y);
	}

	public bool IsPillarAlly( int x, int y ) {
		return IsType (ObjType.PILLAR_ALLY, x, y);
	}	

	public bool IsPillarEnemy( int x, int y ) {
		return IsType (ObjType.PILLAR_ENEMY, x, y);
	}	

	public bool IsPillarNeutral( int x, int y ) {
		return IsType (ObjType.PILLAR_NEUTRAL, x, y);
	}	

	public bool IsPillarEnemyOrNeutral( int x, int y ) {
		return IsPillarEnemy (x, y) || IsPillarNeutral (x, y);
	}	


	/// <summary>
	/// Both Add overloads end here, so every treasure added through them raises the count.
	/// </summary>
	public void Add(Obj obj)
	{
		objList.Add (obj);

		if (obj.GetType () == ObjType.TREASURE) {
			treasureCount++;
				}
	}

	/// <summary>
	/// Returns the first object in insertion order whose position equals (x, y), or null. The scan
	/// is linear in the list size.
	/// </summary>
	public Obj Get(int x, int y)
	{
		int size = objList.Count;

		for (int i = 0; i < size; i++) {
			Obj obj = (Obj)objList [i];
			if (obj.GetXY().Equals(x, y)) {
				return obj;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns right after removing so the enumerator is never advanced over the changed list. This
	/// overload adjusts the treasure count but does not discard the object.
	/// </summary>
	public void Remove(int x, int y)
	{
		IEnumerator e = objList.GetEnumerator ();

		while (e.MoveNext()) {
			Obj obj = (Obj)e.Current;
			if (obj.GetXY().Equals(x, y)) {
				objList.Remove (obj);
				if ( obj.GetType() == ObjType.TREASURE ) {
					treasureCount--;
				}
				return;
			}
		}
	}



	/// <summary>
	/// Lets callers iterate over the objects directly, in list order.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		return objList.GetEnumerator ();
	}


}
