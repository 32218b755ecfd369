/*
 * Ordered collection of Coord objects backed by a FlexList, offering queue-style access,
 * membership tests, nearest-point searches, sorting and path calculation. GetWalkingPath treats
 * the list's own entries as the walkable cells and runs an A* search over them, scoring with
 * Manhattan distance and linking two entries only when they are exactly one step apart. Contains
 * and Remove delegate to FlexList, while ContainsContent compares x and y values itself.
 * SortDistAsc stores its target in a field that the comparison callback reads, so the target is
 * set before sorting starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CoordList{

    /// <summary>
    /// Passed as maxSteps to GetWalkingPath to switch off both the path-length check and the
    /// pruning of far neighbours.
    /// </summary>
    public const int NO_STEP_LIMIT = -1;

    private FlexList list;
    

    /// <summary>
    /// Target read by LeqDistAsc during sorting; only SortDistAsc sets it.
    /// </summary>
    private Coord coordDistToComparison;

    public CoordList(){
        this.list = new FlexList();
    }

	public void Add(Coord coord){
        this.list.Add(coord);
	}
	
	//-- used for path finding, to insert some items at the front
	public void AddFront(Coord coord){
		this.list.Insert(0, coord);  //--should always increase count by 1
	}
	
	//-- Just concatenate the otherList at the end of this list
	public void Append(CoordList otherList){
		int count = otherList.GetSize();
		for(int i=0; i < count; i++){
            this.list.Add(otherList.Get(i));
		}
	}
	
	//-- Removes and return the first element
	public Coord PopFirst(){
        // Index 0 is read directly, so callers check IsEmpty first; removal then goes by the
        // element rather than by index.
        Coord coord = (Coord)this.list[0];
        this.list.Remove(coord);
		return coord;
	}
	
	//-- Removes and return the last element
	public Coord PopLast(){
        Coord coord = (Coord)this.list[this.list.Count-1];
        // Removes by position, so the final slot is the one dropped.
        this.list.RemoveAt(this.list.Count-1);
		return coord;
	}

	public void Remove(Coord coord){
        this.list.Remove(coord);
	}

    public void Clear()
    {
        this.list.Clear();
    }

    public Coord GetFirst()
    {
        try
        {
            // Any exception from the read, such as on an empty list, is swallowed and turned into
            // null.
            return (Coord)this.list[0];
        }
        catch
        {
            return null;
        }
    }

    public Coord GetLast()
    {
        try
        {
            return (Coord)this.list[this.list.Count - 1];
        }
        catch
        {
            return null;
        }
    }

    public Coord Get(int index)
    {
        return (Coord)this.list[index];
    }

	public bool IsEmpty(){
        return this.list.Count == 0;
	}

	public int GetSize(){
        return this.list.Count;
	}
	
	
	public bool Contains(Coord coord){
        return this.list.Contains(coord);
	}
	
	/// <summary>
	/// Matches by value rather than by reference, so a fresh Coord with the same x and y is found;
	/// coord itself must not be null.
	/// </summary>
	public bool ContainsContent(Coord coord){
		int count = this.list.Count;
		for(int i=0; i < count; i++){
            Coord content = (Coord)this.list[i];
			if(content.Equals(coord.GetX(), coord.GetY())){
				return true;
			}
		}
		return false;
	}

	public bool ContainsContent(int x, int y){
		int count = this.list.Count;
		for(int i=0; i < count; i++){
            Coord content = (Coord)this.list[i];
			if(content.Equals(x, y)){
				return true;
			}
		}
		return false;
	}

	public int GetMinDistance(Coord target){
		// An empty list returns 100000, the same large value Coord uses for a null target.
		int min = 100000;
        int count = this.list.Count;
		for(int i=0; i < count; i++){
            Coord coord = (Coord)this.list[i];
			if(coord.GetDistance(target) < min){
				min = coord.GetDistance(target);
			}
		}
		return min;
	}
	
	public Coord GetClosestCoord(Coord target){
		return GetClosestCoord(target.GetX(), target.GetY());
	}
	
	public Coord GetClosestCoord(int x, int y){
		int count = this.list.Count;
		if(count == 0){
			return null;
		}
		// The seed lies at (100000,100000), so any entry nearer than that replaces it; the strict
		// comparison keeps the earlier entry on ties.
		Coord closestCoord = new Coord(100000, 100000);
		
		for(int i=0; i < count; i++){
            Coord coordToCheck = (Coord)this.list[i];
			if(coordToCheck.GetDistance(x, y) < closestCoord.GetDistance(x, y)){
				closestCoord = coordToCheck;
			}
		}
		
		return closestCoord;
	}

	public CoordList Clone(){
        CoordList coordList = new CoordList();
        coordList.list = new FlexList();
		for(int i=0; i < this.list.Count; i++){
            // Null entries are dropped, and the Coord objects themselves are shared with this
            // list, not copied.
            if(this.list[i] != null){
                coordList.list.Add(this.list[i]);
            }
		}
        return coordList;
	}
	
	public IEnumerator GetEnumerator(){
		return this.list.GetEnumerator();
	}
	
	
	/**
	* Calculates a way from startPos to endPos, walking along x first
	* and then along y. The start position is not part of the result.
	*/
	public static CoordList getDirectWayCoords(Coord startPos, Coord endPos){
		
		CoordList wayCoords = new CoordList();
		
		// Works on a copy so startPos is left unchanged, and each step stores a new Coord so later
		// steps do not alter earlier entries.
		Coord nextCoord = new Coord(startPos.GetX(), startPos.GetY()); 
			
		while(!nextCoord.Equals(endPos.GetX(), endPos.GetY())){
			// X is closed first, then y: from (0,0) to (2,1) the result is (1,0), (2,0), (2,1);
			// equal start and end give an empty list.
			if(nextCoord.GetX() < endPos.GetX()){
				nextCoord.AddX(1);
			} else if(nextCoord.GetX() > endPos.GetX()) {
				nextCoord.AddX(-1);
			} else if(nextCoord.GetY() < endPos.GetY()){
				nextCoord.AddY(1);
			} else if(nextCoord.GetY() > endPos.GetY()){
				nextCoord.AddY(-1);
			}
				
			wayCoords.Add(new Coord(nextCoord.GetX(), nextCoord.GetY()));
		}
		
		return wayCoords;
	}

	/**
	 * This method returns the coords the character walks from "from"
	 * to "to", using only the coords of this list.
	 * maxSteps = NO_STEP_LIMIT means no limit is given.
	 */
	//--Standard A* path finding
	public CoordList GetWalkingPath(Coord from, Coord to, int maxSteps) {

        CoordList closedset = new CoordList(); // The set of nodes already evaluated.
        CoordList openset   = new CoordList();
        // Nodes come from this list, while from and to are used as given; the dictionaries key on
        // value equality, so they match list entries with the same coordinates.
        openset.Add(from);    // The set of tentative nodes to be evaluated, initially containing the start node

        Dictionary<Coord, int> g_score = new Dictionary<Coord, int>();
        Dictionary<Coord, int> f_score = new Dictionary<Coord, int>();
		Dictionary<Coord, Coord> came_from = new Dictionary<Coord, Coord>();

		CoordList coords = new CoordList();
		
		g_score.Add(from, 0); 
		// f starts as the Manhattan distance to the goal, which never overestimates the number of
		// unit steps still needed.
		f_score.Add(from, from.GetDistance(to)); 
 
        while (!openset.IsEmpty()) 
        { 
            // A linear scan picks the open node with the lowest f each round; nodes absent from
            // f_score count as 1000000.
            Coord current = GetCoordWithLowestValue(openset, f_score);

            if (current.Equals(to)) 
            { 
                // The path leaves out from and ends with to; when from equals to it is an empty
                // list, and a broken parent chain gives null.
                coords = Reconstruct_path(came_from, from, to, coords); 

                // maxSteps caps the number of steps: a 5-step path with maxSteps 4 becomes null.
                if (coords != null && maxSteps != NO_STEP_LIMIT && coords.GetSize() > maxSteps) { 
                    coords.Clear();
                    coords = null;
                } 

				came_from.Clear();

				f_score.Clear();
				g_score.Clear();
				
				return coords; // the shortest path
            } 

            openset.Remove(current); 
            closedset.Add(current); 

			// Every entry of this list is tested as a possible neighbour, so each expansion costs
			// time in proportion to the list size; only entries at Manhattan distance 1 pass.
			int size = this.GetSize();
            for (int i = 0; i < size; i++) 
            {
                Coord neighbor = Get(i);
                if (current.GetDistance(neighbor) != 1) {
                    continue;
                } 
            	if (closedset.Contains(neighbor)) { 
                    continue;
                } 
            	// After the neighbour filter the step cost added here is always 1.
            	int tentative_g_score = GetValue(g_score, current) + current.GetDistance(neighbor);

                bool tentative_is_better = false;
                if (!openset.Contains(neighbor))
                {
                    if (maxSteps != NO_STEP_LIMIT) {
                        // With a limit, a new neighbour opens only if its distance from start and
                        // its start-plus-goal distance both fit: maxSteps 6, from (0,0), to (4,0)
                        // keeps (2,1) at 3 and 3+3=6, but drops (2,2) at 4+4=8.
                        if (neighbor.GetDistance(from) <= maxSteps && (neighbor.GetDistance(from) + neighbor.GetDistance(to)) <= maxSteps){
                            openset.Add(neighbor);
                            tentative_is_better = true;
                        }
                    }else{
                        openset.Add(neighbor);
                        tentative_is_better = true;
                    } 
                } else if (tentative_g_score < GetValue(g_score, neighbor)) { 
                    tentative_is_better = true;
                }

				// Parent, g and f are written together so the three maps stay consistent for this
				// node.
				if(tentative_is_better){
					if(came_from.ContainsKey(neighbor)){
						came_from[neighbor] = current;
					}else{
						came_from.Add(neighbor, current);
					}

					if(g_score.ContainsKey(neighbor)){ 
						g_score[neighbor] = tentative_g_score;                
					}else{
						g_score.Add(neighbor, tentative_g_score); 
					}

					if(f_score.ContainsKey(neighbor)){ 
                        f_score[neighbor] = (tentative_g_score + neighbor.GetDistance(to)); 
					}else{
						f_score.Add (neighbor, (tentative_g_score + neighbor.GetDistance(to)));
					}
				}
            } 
        }
		// The open set ran out without reaching to, so no path exists through this list within the
		// limit.
		return null; 
    } 
	
 
    private CoordList Reconstruct_path(Dictionary<Coord, Coord> came_from, 
			Coord startingPoint, 
			Coord currentNode,
			CoordList walkingPath
		) 
    {
		
        // Walks parents back from the goal, prepending each node, so recursion depth equals path
        // length.
        if (currentNode.Equals(startingPoint)) {
			return walkingPath;
		}
		Coord p = null;
		came_from.TryGetValue(currentNode, out p);
		if (p != null) {
			// to is added first and ends up last, while from itself is never added.
			walkingPath.AddFront(currentNode); 
            return Reconstruct_path(came_from, startingPoint, p, walkingPath); 
        } 
        return null; 
    } 

	private Coord GetCoordWithLowestValue(CoordList openSet, 
    										Dictionary<Coord, int> dictionary
    										){
		Coord toReturn = null;
		// min only matters once toReturn is set, which the null test in the loop ensures; an empty
		// open set returns null.
		float min = 0;
		
		int size = openSet.GetSize();
		for(int i=0; i < size; i++){
			Coord coord = openSet.Get(i);
			float value = GetValue(dictionary, coord);

			if(toReturn == null || value < min){
				toReturn = coord;
				min = value;
			}
		}
		
		return toReturn;
	}

	private int GetValue(Dictionary<Coord, int> dictionary, Coord coord){
        int result = 0;
        if (dictionary.TryGetValue(coord, out result)){
            return result;
        }else{
	    	// Unknown nodes get 1000000, which acts as infinite cost both in g comparisons and in
	    	// the lowest-f choice.
	    	return 1000000;
        }
	}


    public void SortRowByRow(){
        // The ordering is passed to FlexList.Sort as a bool less-or-equal predicate over objects.
        this.list.Sort(this.LeqRowByRow);
    }

    /// <summary>
    /// Orders by y, then by x: (3,1) comes before (0,2), and (1,2) before (4,2).
    /// </summary>
    protected bool LeqRowByRow(object a, object b){
        if (((Coord)a).GetY() == ((Coord)b).GetY())
        {
            return ((Coord)a).GetX() <= ((Coord)b).GetX();
        }
        else
        {
            return ((Coord)a).GetY() <= ((Coord)b).GetY();
        }
    }




    public void SortDistAsc(Coord targetCoord) {
        // The target is kept in a field because the callback receives only the two items; a later
        // call with another target overwrites it.
        this.coordDistToComparison = targetCoord;
        this.list.Sort(this.LeqDistAsc);
    }

    protected bool LeqDistAsc(object a, object b)
    {
        // Compares Manhattan distance to the stored target, and equal distances count as
        // less-or-equal.
        if(((Coord)a).GetDistance(coordDistToComparison) <= ((Coord)b).GetDistance(coordDistToComparison))
        {
            return true;
        }
        return false;
    }

}
