/*
 * Mutable integer grid position with setters, equality, hashing and distance helpers. Equality
 * compares only x and y, and GetHashCode combines them, so distinct Coord objects with the same
 * values act as the same dictionary key, which CoordList's path search relies on.
 */
using System;

public class Coord {

	private int x;
	private int y;
	
	public Coord(){
		this.SetX(0);
		this.SetY(0);
	}
	
	public Coord(Coord coord){
		this.SetX(coord.GetX());
		this.SetY(coord.GetY());
	}

	public Coord(int x, int y){
		this.SetX(x);
		this.SetY(y);
	}

    public void Set(int x, int y) {
        this.SetX(x);
        this.SetY(y);
    }

    public void Set(Coord coord){
        if (coord == null) {
            return;
        }
        this.SetX(coord.GetX());
        this.SetY(coord.GetY());
    }

	public void SetX(int x){
		this.x = x;
	}
	public int GetX(){
        return this.x;
	}
	
	public void SetY(int y){
		this.y = y;
	}
	public int GetY(){
        return this.y;
	}


	public bool Equals(int x, int y){
		if(this.x == x && this.y == y){
			return true;
		}
		return false;
	}
	
    public override bool Equals(System.Object o)
    {
        // The argument is cast directly, so it must be a non-null Coord.
        if ( ((Coord)o).x == x && ((Coord)o).y == y )
        {
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Equal coordinates give equal hashes, e.g. (2,5) gives 2005; different coordinates may
        // share a hash, which dictionaries tolerate.
        return 1000 * this.x + this.y;
    }

	//-- Euclidean (sqrt (dx^2 + dy^2)) to x0, y0
	public float GetDistanceEuclidean(int x0, int y0){
		float dx = UnityEngine.Mathf.Pow((this.x - x0), 2);
		float dy = UnityEngine.Mathf.Pow((this.y - y0), 2);
		return UnityEngine.Mathf.Sqrt(dx + dy);
	}
	//-- Manhatten (|dx| + |dy|)
	public int GetDistance(int x0, int y0){
		int dx = UnityEngine.Mathf.Abs(this.x - x0);
		int dy = UnityEngine.Mathf.Abs(this.y - y0);
		return dx + dy;
	}
	public int GetDistance(Coord coord){
		if(coord == null){
			// A null target yields 100000, so it compares as very far away in CoordList's
			// nearest-point searches.
			return 100000;
		}
		return this.GetDistance(coord.GetX(), coord.GetY());
	}

	public void AddX(int toAdd){
		this.x += toAdd;
	}

	public void AddY(int toAdd){
		this.y += toAdd;
	}
	
	public bool IsOnTheWayBetween(Coord a, Coord b){
		int dist = a.GetDistance(b);
		// Both distances must be strictly smaller: with a=(0,0) and b=(4,0), point (2,0) has 2 and
		// 2, below 4, so it counts, while a itself has 0 and 4 and does not.
		if(this.GetDistance(a) < dist && this.GetDistance(b) < dist){
			return true;
		}
		return false;
	}
	
}
