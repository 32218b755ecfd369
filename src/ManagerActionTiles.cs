/*
 * Builds, places and clears the grid highlight sprites for a turn: the selection marker, the
 * movement range, the attack or support range, and area-of-effect tiles. Each Set method first
 * calls the matching Remove method. It then stores coordinates in a list on the shared registry
 * (rangeTilesMov, rangeTilesSPMAttack or affectedAreaTiles), asks the registry's factory for a
 * sprite and positions it. The query methods read those same registry lists, so their answers
 * reflect only the last Set call. In hurry-up mode the lists are still filled, but range sprites
 * are skipped or made invisible.
 */
using UnityEngine;
using System;

public class ManagerActionTiles{

	private SystemRegistry mReg;

	private IEngineCharacter ce;

	/// <summary>
	/// Each field holds the last sprite the factory made. The Remove methods only deactivate these
	/// sprites, and the next Set call replaces the reference with a new sprite.
	/// </summary>
	private GridSprite gsWalkRange;
	private GridSprite gsStartPosition;
	private GridSprite gsAtkSpmRange;
	private GridSprite gsAffectedAtkSpmRange;

	public ManagerActionTiles(SystemRegistry reg)
	{
		mReg = reg;
		ce = mReg.ce;

		gsWalkRange = null;
		gsAtkSpmRange = null;
		gsAffectedAtkSpmRange = null;
	}


	private static GridSprite gsSelected = null; //better keep this static, cuz if we use factory every time, will not overwrite the unused gsSelected this will cause some weirdness in sprite position
	public void SetSelectionTile( Char character)
	{
		// add a tile to highlight 'selected' character
		if (gsSelected == null){
			// The marker is created once and reused for every later selection. Because the field
			// is static, every instance of this class shares it.
			gsSelected = mReg.factory.CreateSelectedTile( mReg);
		}
		gsSelected.SetActive(true);
		gsSelected.SetXY(character.GetXY());
		// Parenting the marker to the character's transform makes it follow the character when the
		// character moves.
		gsSelected.transform.parent = character.GetTransform();
		
		if (character.IsAlly()){
			gsSelected.SetFrameSequence(new int[]{0});
		}
		else{
			gsSelected.SetFrameSequence(new int[]{2});
		}
	}


	public void RemoveSelectionTile()
	{
		// remove/deactivate it at the end of each 'round' or when new character selected
		try  {
		if (gsSelected != null)
			gsSelected.SetActive(false);
		}
		catch(Exception) {

		}
	}

	//UpdateRangeTiles centered on character position. Warping range tiles NOT included.
	public void SetMovementRangeTiles(Char character, bool flagGreyedOut)
	{
		// assumes trait checks and active status already performed. could parameterize and pass in if desired.
		RemoveRangeTilesMov();

		// This replaces the registry's movement list with a fresh one, so anything that kept the
		// old list no longer matches the query methods.
		mReg.rangeTilesMov = ce.GetCanMoveToPositions(character.GetXY(), character.GetMovRange());
		if (!mReg.game.IsHurryUp())
		{
			gsWalkRange = mReg.factory.CreateWalkRangeTiles(mReg, mReg.rangeTilesMov, flagGreyedOut);
			// The sprite sits at the origin, unlike the attack sprites placed at centrePos, so the
			// movement coordinates are drawn as stored.
			gsWalkRange.SetXY(0,0);
		}

		gsStartPosition = mReg.factory.CreateStartPosition(mReg, flagGreyedOut);
		
		gsStartPosition.SetXY(character.GetXY());
	 
		// The start tile is added after the walk sprite is built, so it counts in IsRangeTileMov
		// but is not drawn as a walk tile.
		mReg.rangeTilesMov.Add(new Coord(character.GetX(), character.GetY())); // add in the start position tile to avoid the char's pos not selectable. happens in some complex block situations sometimes
	}	

	public void UpdateMovementRangeTiles(Char character, Coord startPos)
	{
		RemoveRangeTilesMov();
		// Unlike SetMovementRangeTiles, the range is computed from startPos and the start tile is
		// not appended to the list.
		mReg.rangeTilesMov = ce.GetCanMoveToPositionsIgnoreNewCharPos(character, startPos, character.GetMovRange());
		if (!mReg.game.IsHurryUp())
		{
			// Any faction other than Faction.ALLY gets the greyed-out look.
			gsWalkRange = mReg.factory.CreateWalkRangeTiles(mReg, mReg.rangeTilesMov, character.GetFaction() != Faction.ALLY);
			gsWalkRange.SetXY(0,0);
		}

		gsStartPosition = mReg.factory.CreateStartPosition(mReg, character.GetFaction() != Faction.ALLY);
		gsStartPosition.SetXY(startPos);
	}


	//used in attack preview mode
	public void SetAttackRangeTiles(Coord centrePos, int rangeType)
	{
		SetAtkSPMRangeTiles(centrePos, rangeType, true);
	}


	//used in action mode
	public void SetAttackRangeTilesGreyedOut(Coord centrePos, int moveRange, int attackRange)
	{
		// This draws the outer ring of everything reachable by moving and then attacking. It needs
		// rangeTilesMov filled first. It scans the square of side 2*(move+attack)+1 around the
		// centre and skips tiles farther than move+attack. A tile is kept when its closest
		// movement tile is exactly attackRange away, and it is stored relative to the centre.
		// Example: centre (5,5), move 3, attack 1; if (8,5) is the closest movement tile to (9,5),
		// then (9,5) is stored as (4,0).
		RemoveRangeTilesSPMAttack();
		int centreX = centrePos.GetX();
		int centreY = centrePos.GetY();
		int fromX = (centreX - (moveRange+attackRange));
		int fromY = (centreY - (moveRange+attackRange));
		int toX = (centreX + (moveRange+attackRange));
		int toY = (centreY + (moveRange+attackRange));
		int totalRange = moveRange + attackRange;
		for (int x=fromX; x<=toX; x++)
		{
			for (int y=fromY; y<=toY; y++)
			{
				if (centrePos.GetDistance(x,y) > totalRange)
				{
					continue;
				}

				Coord firstColl = mReg.rangeTilesMov.GetClosestCoord(x, y);

				if (firstColl != null && firstColl.GetDistance(x, y) == attackRange)
				{
					Coord tempCoord = new Coord(x - centreX, y - centreY);
					mReg.rangeTilesSPMAttack.Add(tempCoord);
				}
			}
		}

		// For short reach, a ring tile is dropped when other ring tiles lie on its own column
		// above and below and on its own row left and right. For example, (0,0) is dropped if
		// (0,-2), (0,2), (-2,0) and (2,0) are all present.
		if (attackRange <= 1)
		{
			CoordList toExcludeList = new CoordList();
			int size = mReg.rangeTilesSPMAttack.GetSize();

			//remove tiles in the middle that are all covered by the neighbour tiles
			for (int i=0;i<size;i++)
			{
				Coord coord = mReg.rangeTilesSPMAttack.Get(i);

				int coordX = coord.GetX();
				int coordY = coord.GetY();

				bool left=false,right=false, bottom=false,top=false;

				// The scan stops early once all four directions are found.
				for(int j=0; j<size; j++) {

					if ((left == true) && (right == true) && (top == true) && (bottom == true)) {
						break;
					}

					Coord tempCo = mReg.rangeTilesSPMAttack.Get(j);
					if (tempCo.GetX() == coordX && tempCo.GetY() < coordY) { 
						top = true;
						continue;
					}
					if (tempCo.GetX() == coordX && tempCo.GetY() > coordY) { 
						bottom = true;
						continue;
					}
					if (tempCo.GetY() == coordY && tempCo.GetX() > coordX) { 
						right = true;
						continue;
					}
					if (tempCo.GetY() == coordY && tempCo.GetX() < coordX) { 
						left = true;
						continue;
					}
				}
				
				if ((left == true) && (right == true) && (top == true) && (bottom == true)) {
					toExcludeList.Add(coord);
				}
			}
			
			// Matches are collected first and removed afterwards, so removals do not shift indices
			// during the scan.
			size = toExcludeList.GetSize();
			for (int i=0;i<size;i++)
			{
				mReg.rangeTilesSPMAttack.Remove(toExcludeList.Get(i)); //coords of the tile to be removed
			}			
		}
		
		// The ring coordinates are relative, so the sprite is placed at centrePos. In hurry-up
		// mode it is still built, but made invisible.
		gsAtkSpmRange = mReg.factory.CreateAttackOuterRing( mReg, mReg.rangeTilesSPMAttack);
		gsAtkSpmRange.SetXY(centrePos);
		if (mReg.game.IsHurryUp()) {
			gsAtkSpmRange.SetInvisible(true);
		} else {
			gsAtkSpmRange.SetInvisible(false);
		}
	}

	//used in support-target-magic mode
	public void SetSupportRangeTiles(Coord centrePos, int rangeType)
	{
		SetAtkSPMRangeTiles(centrePos, rangeType, false);
	}


	private void SetAtkSPMRangeTiles(Coord centrePos, int rangeType, bool flagAttack)
	{
		//clear any old Tiles
		RemoveRangeTilesSPMAttack();

		// Find the tiles on the Attack/SPM Range Map that should be active
		CoordList atkSPMCs = GetCoordsAtkSPMRange(centrePos, rangeType); 
		int size = atkSPMCs.GetSize();
		for (int i=0;i<size;i++)
		{	
			Coord coord = atkSPMCs.Get(i);
			// Don't add this sprite if it's going to interfere with the desired cursor sprite.
			if (flagAttack == false && ce.GetActionChar().GetSPMUsed().GetTargetType() == SPM.TARGET_TYPE_UNOCCUPIED_FIELD){
				if (!ce.IsWalkable(coord.GetX(), coord.GetY()) && !coord.Equals(centrePos)){
					continue;
				}
			}
			mReg.rangeTilesSPMAttack.Add(coord);
		}

		gsAtkSpmRange = mReg.factory.CreateAttackOrSPMRangeTiles(mReg, rangeType, flagAttack, false);
		gsAtkSpmRange.SetXY(centrePos);
		if (mReg.game.IsHurryUp()) {
			gsAtkSpmRange.SetInvisible(true);
		} else {
			gsAtkSpmRange.SetInvisible(false);
		}
	}

	public void SetAffectedAreaTiles(int type, Coord centrePos, int aoeType) {
		try {
			// Any exception here is swallowed. The list may then be left empty with no sprite
			// shown.
			mReg.affectedAreaTiles.Clear();	//clear any old AffectedAreaTiles
			mReg.affectedAreaTiles = AoE.GetAreaEffectCoords(centrePos, aoeType);

			bool flagCharacter = false;
			// Only foe targeting sets the flag; friend, unoccupied-field and any unlisted type
			// leave it false.
			switch (type)
			{
			case SPM.TARGET_TYPE_FOE:		
				flagCharacter = true;
				break;
			case SPM.TARGET_TYPE_FRIEND:
			case SPM.TARGET_TYPE_UNOCCUPIED_FIELD:
				flagCharacter = false;
				break;
			}

			// Outside the user's turn the area is always drawn. On the user's turn it is drawn
			// only when the cursor is on an attack or support range tile. Parenting the sprite to
			// the cursor makes the area move with it.
			if (mReg.game.IsUserTurn() == false || IsRangeTileSPMAttack(mReg.cursor.GetXY())) {
				gsAffectedAtkSpmRange = mReg.factory.CreateAffectedAttackOrSPMRangeTiles(mReg, aoeType, flagCharacter);
				gsAffectedAtkSpmRange.transform.parent = mReg.cursor.transform;
				gsAffectedAtkSpmRange.SetXY(centrePos);
			}
		}
		catch (Exception) {
		}
	}

	public bool IsRangeTileSPMAttack(Coord pos)
	{
		// This is a linear scan using Coord.Equals, so the cost grows with the range size.
		int size = mReg.rangeTilesSPMAttack.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.rangeTilesSPMAttack.Get(i);
			if (coord.Equals(pos))
				return true;
		}
		return false;
	}

	public bool IsRangeTileMov(Coord pos)
	{		
		int size = mReg.rangeTilesMov.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.rangeTilesMov.Get(i);
			if (coord.Equals(pos))
				return true;
		}
		return false;
	}

	public void RemoveRangeTilesSPMAttack()
	{
		// Clearing the attack range also clears the affected area, so every Set attack or support
		// call wipes any area-of-effect preview.
		mReg.rangeTilesSPMAttack.Clear();
		if (gsAtkSpmRange != null)
			gsAtkSpmRange.gameObject.SetActive(false);
		
		mReg.affectedAreaTiles.Clear();
		if (gsAffectedAtkSpmRange != null)
			gsAffectedAtkSpmRange.gameObject.SetActive(false);
	}

	public void RemoveRangeTilesMov()
	{
		mReg.rangeTilesMov.Clear();
		if (gsWalkRange != null)
			gsWalkRange.gameObject.SetActive(false);
		if (gsStartPosition != null)
			gsStartPosition.gameObject.SetActive(false);		
	}

	public void RemoveAffectedAreaTiles()
	{
		mReg.affectedAreaTiles.Clear();
		if (gsAffectedAtkSpmRange != null)
			gsAffectedAtkSpmRange.gameObject.SetActive(false);
	}

	
	public bool IsCharInAffectedZone()
	{
		// Characters that are protected or hidden are ignored, and the first other character found
		// returns true. The three methods below follow the same rule with an extra faction test.
		int size = mReg.affectedAreaTiles.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.affectedAreaTiles.Get(i);
			Char chr = mReg.charList.Get(coord);
			if (chr != null)
			{
				if (chr.IsProtected()) continue;

				if (!chr.IsHidden())
					return true;
			}
		}
		return false;
	}

	public bool IsOpponentInAffectedZone(int faction)
	{
		int size = mReg.affectedAreaTiles.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.affectedAreaTiles.Get(i);
			Char chr = mReg.charList.Get(coord);
			if (chr != null)
			{
				if (chr.IsProtected()) continue;

				if (Faction.IsWarBetween(faction, chr.GetFaction()) && !chr.IsHidden())
					return true;
			}
		}
		return false;
	}

	public bool IsBuddyInAffectedZone(int faction)
	{
		int size = mReg.affectedAreaTiles.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.affectedAreaTiles.Get(i);
			Char chr = mReg.charList.Get(coord);
			if (chr != null)
			{
				if (chr.IsProtected()) continue;
				// Any faction not at war counts as a buddy, including the given faction itself.
				if (!Faction.IsWarBetween(faction, chr.GetFaction()) && !chr.IsHidden())
					return true;
			}
		}
		return false;
	}

	public bool IsAllyInAffectedZone()
	{
		int size = mReg.affectedAreaTiles.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.affectedAreaTiles.Get(i);
			Char chr = mReg.charList.Get(coord);
			if (chr != null)
			{
				if (chr.IsProtected()) continue;

				// This checks IsAlly on the character and takes no faction argument.
				if (chr.IsAlly() && !chr.IsHidden())
					return true;
			}
		}
		return false;
	}

	public bool IsPositionAttackable(Char chrAttacker, Coord coord)
	{

		// The position must be in the current attack or support list, and a visible, unprotected
		// character must stand there; an empty tile gives false.
		if (IsRangeTileSPMAttack(coord) == false) return false;

		//check if target is attackable
		Char chrTarget = mReg.charList.Get(coord);
		if (chrTarget != null) {

			if (chrTarget.IsProtected()) return false;

			if (chrTarget.IsHidden())
				return false;
			else
				return true;
		}

		return false;
	}

	public bool IsAtkSPMRangeTilesEmpty()
	{
		return (mReg.rangeTilesSPMAttack.GetSize() == 0);
	}

	public CoordList GetCoordsAtkSPMRange(Coord centrePos, int rangeType)
	{
		CoordList coordList = new CoordList();
		// Each row of the pattern is a (dx, dy) offset from the centre. For example, centre (4,6)
		// with row (1,0) gives (5,6). The results are absolute, unlike the relative ring
		// coordinates.
		int[,] rangeToUse = ActRng.GetRangePattern(rangeType);
		
		int length = rangeToUse.GetLength(0);
		for (int i=0;i<length;i++)
		{

			int xPos = centrePos.GetX() + rangeToUse[i,0];
			int yPos = centrePos.GetY() + rangeToUse[i,1];

			coordList.Add( new Coord(xPos, yPos) );
		}
		
		return coordList;
	}


	public CoordList GetCoordsMovRange()
	{
		// A new list is returned, so callers can add or remove entries without changing the
		// registry list. The Coord objects themselves are the same references.
		CoordList list = new CoordList();
		int size = mReg.rangeTilesMov.GetSize();
		for (int i=0;i<size;i++)
		{
			Coord coord = mReg.rangeTilesMov.Get(i);
			list.Add(coord);
		}
		
		return list;
	}
}
