/*
 * Builds flat Unity meshes for tile grids: one quad per listed cell, sized by the grid's tile
 * size, or a single quad at the origin. The two pattern overloads produce the same geometry and
 * differ only in how cells are supplied, as rows of an int array or as a CoordList. Every vertex
 * gets a normal pointing along -z and the UV (0,0), so a material samples a single texel of its
 * texture.
 */
using UnityEngine;

public class GridMeshMaker {

	public GridMeshMaker (){}


	/* Shape like this
	 * X----X
	 * |   /|
	 * |  / |
	 * | /  |
	 * |/   |
	 * X----X
	 */
	
	public static Mesh CreatePatternMesh( TileGrid tileGrid, int[,] gridCoordinates )
	{
		float frameWidth, frameHeight;
		frameWidth = frameHeight = tileGrid.tileSize;
		
		Mesh mesh = new Mesh();
		
		int length = gridCoordinates.GetLength (0);
		
		
		// Each cell uses four vertices and six indices (two triangles), written at offsets i*4 and
		// i*6 so that cells never overlap in the arrays. Zero cells give an empty mesh.
		Vector3[] vertices = new Vector3[1 * 4 * length];
		int[] triangles = new int[6*length];
		Vector3[] normals = new Vector3[4 * length];
		Vector2[] uvs = new Vector2[4 * length];
		
		
		
		for (int i = 0; i < length; i++) {
			
			// Column 0 holds x and column 1 holds y, so the array needs at least two columns.
			int x = gridCoordinates [i, 0];
			int y = gridCoordinates [i, 1];
			
			// Rows grow downward because y is negated: cell (x,y) spans x*size to (x+1)*size
			// across and -y*size to (1-y)*size up. With size 2, cell (3,1) gets corners (6,-2),
			// (8,-2), (6,0) and (8,0).
			vertices [i * 4] = new Vector3 (frameWidth * x, frameHeight * (-y), 0);
			vertices [i * 4 + 1] = new Vector3 (frameWidth * (x + 1), frameHeight * (-y), 0);
			vertices [i * 4 + 2] = new Vector3 (frameWidth * x, frameHeight * (1 - y), 0);
			vertices [i * 4 + 3] = new Vector3 (frameWidth * (x + 1), frameHeight * (1 - y), 0);
			
			// Triangles 0-2-1 and 2-3-1 both wind clockwise when seen from -z, which Unity treats
			// as the front face, matching the back-pointing normals.
			triangles [i * 6 + 0] = i * 4 + 0;
			triangles [i * 6 + 1] = i * 4 + 2;
			triangles [i * 6 + 2] = i * 4 + 1;
			triangles [i * 6 + 3] = i * 4 + 2;
			triangles [i * 6 + 4] = i * 4 + 3;
			triangles [i * 6 + 5] = i * 4 + 1;
			
			normals [i * 4 + 0] = Vector3.back;
			normals [i * 4 + 1] = Vector3.back;
			normals [i * 4 + 2] = Vector3.back;
			normals [i * 4 + 3] = Vector3.back;
			
			uvs [i * 4 + 0] = new Vector2 (0, 0);
			uvs [i * 4 + 1] = new Vector2 (0, 0);
			uvs [i * 4 + 2] = new Vector2 (0, 0);
			uvs [i * 4 + 3] = new Vector2 (0, 0);
			
		}
		
		
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// mesh's current vertex count.
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.normals = normals;
		mesh.uv = uvs;
		
		
		return mesh;
	}
	
	
	
	
	public static Mesh CreatePatternMesh( TileGrid tileGrid, CoordList gridCoordinates )
	{
		float frameWidth, frameHeight;
		frameWidth = frameHeight = tileGrid.tileSize;
		
		Mesh mesh = new Mesh();
		
		
		int length = gridCoordinates.GetSize();
		
		
		Vector3[] vertices = new Vector3[1 * 4 * length];
		int[] triangles = new int[6*length];
		Vector3[] normals = new Vector3[4 * length];
		Vector2[] uvs = new Vector2[4 * length];
		
		
		for (int i = 0; i < length; i++) {
			
			// Same layout as the array overload, reading x and y from each Coord in list order.
			Coord coord = gridCoordinates.Get(i);
			
			int x = coord.GetX();
			int y = coord.GetY();
			
			vertices [i * 4] = new Vector3 ( frameWidth * x, frameHeight*(-y), 0 );
			vertices [i * 4 + 1] = new Vector3 ( frameWidth * (x+1), frameHeight*(-y), 0);
			vertices [i * 4 + 2] = new Vector3 ( frameWidth * x, frameHeight*(1-y), 0 );
			vertices [i * 4 + 3] = new Vector3 ( frameWidth * (x+1), frameHeight*(1-y), 0 );
			
			triangles [i * 6 + 0] = i * 4 + 0;
			triangles [i * 6 + 1] = i * 4 + 2;
			triangles [i * 6 + 2] = i * 4 + 1;
			triangles [i * 6 + 3] = i * 4 + 2;
			triangles [i * 6 + 4] = i * 4 + 3;
			triangles [i * 6 + 5] = i * 4 + 1;
			
			normals [i * 4 + 0] = Vector3.back;
			normals [i * 4 + 1] = Vector3.back;
			normals [i * 4 + 2] = Vector3.back;
			normals [i * 4 + 3] = Vector3.back;
			
			uvs [i * 4 + 0] = new Vector2 (0, 0);
			uvs [i * 4 + 1] = new Vector2 (0, 0);
			uvs [i * 4 + 2] = new Vector2 (0, 0);
			uvs [i * 4 + 3] = new Vector2 (0, 0);
			
		}
		
		
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.normals = normals;
		mesh.uv = uvs;
		
		
		return mesh;
	}
	
	/// <summary>
	/// Uses the tile size for both sides, giving one cell-sized quad.
	/// </summary>
	public static Mesh CreateSinglePositionMesh( TileGrid tileGrid )
	{
		return CreateSinglePositionMesh ( tileGrid, tileGrid.tileSize, tileGrid.tileSize );
	}
	
	public static Mesh CreateSinglePositionMesh( TileGrid tileGrid, float _frameWidth, float _frameHeight )
	{
		float frameWidth = _frameWidth;
		float frameHeight = _frameHeight;;
		Mesh mesh = new Mesh();
		
		Vector3[] vertices = new Vector3[4];
		// The quad spans (0,0) to (width,height), the same footprint, winding and normals as cell
		// (0,0) in the pattern meshes.
		vertices [0] = new Vector3 (0, 0, 0);
		vertices [1] = new Vector3 (frameWidth, 0, 0);
		vertices [2] = new Vector3 (0, frameHeight, 0);
		vertices [3] = new Vector3 (frameWidth, frameHeight, 0);
		
		mesh.vertices = vertices;
		
		int[] indices = new int[6];
		
		indices [0] = 0;
		indices [1] = 2;
		indices [2] = 1;
		indices [3] = 2;
		indices [4] = 3;
		indices [5] = 1;
		
		mesh.triangles = indices;
		
		Vector3[] normals = new Vector3[4];
		
		normals [0] = Vector3.back;
		normals [1] = Vector3.back;
		normals [2] = Vector3.back;
		normals [3] = Vector3.back;
		
		mesh.normals = normals;
		
		Vector2[] uvs = new Vector2[4];
		for (int i = 0; i < uvs.Length; i++) {
			uvs [i] = new Vector2 (0, 0);
		}
		mesh.uv = uvs;
		
		
		return mesh;
	}
}
