/*
 * Builds a tile map from a [row, col] array of one-based tileset indices. The map is made of child
 * GameObjects, each with one mesh and MeshCollider for a block of up to blockSize by blockSize
 * tiles, with UVs cut from a grid tileset texture. Init must run first: it derives the tile
 * display size, creates and places the blocks, then precomputes the walkable tiles from the
 * per-image flags. Public grid coordinates start at LOGICAL_COORDS_START_INDEX (1), while mTiles
 * is indexed from 0. Raycast hits are mapped back to grid coordinates through each block's
 * "col,row" name and the index of the hit triangle.
 */
using UnityEngine;

public class TileGrid : MonoBehaviour
{
	private const int LOGICAL_COORDS_START_INDEX = 1;

	public Material tilesetMaterial;
	public int tilesetColsCount;
	public int tilesetRowsCount;
	public float tileSize;
	/// <summary>
	/// UV inset on every side of a tile, keeping texture sampling off neighbouring tiles in the
	/// tileset.
	/// </summary>
	public float bleeding;

	protected float tileDisplayWidth;
	protected float tileDisplayHeight;
	
	protected int[,] mTiles;
	protected bool[] mImageIndexWalkable;
	
	private int mGridColsCount;
	private int mGridRowsCount;
	
	private CoordList mWalkableList;
	private int blockSize;
	
	protected static Vector3 BACK_VECTOR_3D = new Vector3( 0, 0, -1 );

	public void Init( int[,] tiles, bool[] walkableTilesOfImage, int blockSize )
	{
		mTiles = tiles;
		this.blockSize = blockSize;
		
		tileDisplayWidth = tileSize;
		
		// Integer division of the texture size gives whole pixels per tileset cell.
		float textureTileWidthPx = tilesetMaterial.mainTexture.width / tilesetColsCount;
		float textureTileHeightPx = tilesetMaterial.mainTexture.height / tilesetRowsCount;
		
		// Keeps the cell's aspect ratio; for example 64x32 px cells with tileSize 1 give a display
		// height of 0.5.
		tileDisplayHeight = tileDisplayWidth * (textureTileHeightPx / textureTileWidthPx);
		
		mGridRowsCount = tiles.GetLength( 0 );
		mGridColsCount = tiles.GetLength( 1 );
		
		// Ceiling division: 10 rows with blockSize 4 give 3 block rows, the last holding 2 rows.
		int blocksRowCount = (mGridRowsCount / blockSize) + (mGridRowsCount % blockSize > 0 ? 1 : 0);
		int blocksColCount = (mGridColsCount / blockSize) + (mGridColsCount % blockSize > 0 ? 1 : 0);
		
		// Block indices start at 1 and become the object names that GetHitPosition parses back.
		for( int tileBlockCol = 1; tileBlockCol <= blocksColCount; ++tileBlockCol )
		{
			for( int tileBlockRow = 1; tileBlockRow <= blocksRowCount; ++tileBlockRow )
			{
				GameObject obj = CreateBlockObject( tileBlockCol, tileBlockRow, blockSize );
				
				obj.transform.parent = transform;
				obj.layer = gameObject.layer;
				
				float xPosInWorldSpace = transform.position.x + tileDisplayWidth * ( tileBlockCol - 1 ) * blockSize;
				// The block's top edge is offset by tileDisplayHeight, matching the quads.
				float yPosInWorldSpace = transform.position.y - tileDisplayHeight * ( 1 + ( tileBlockRow - 1 ) * blockSize );
				obj.transform.Translate( xPosInWorldSpace, yPosInWorldSpace, 0 );
			}
		}

		this.mImageIndexWalkable = walkableTilesOfImage;
		DetermineWalkableGridTiles();
	}

	protected GameObject CreateBlockObject( int blockColumn, int blockRow, int blockSize )
	{
		GameObject obj = new GameObject( blockColumn + "," + blockRow );
		obj.AddComponent< MeshFilter >();
		obj.AddComponent< MeshRenderer >();
		MeshCollider mc = obj.AddComponent< MeshCollider >();

		Renderer rend = obj.GetComponent< Renderer >();
		rend.sharedMaterial = tilesetMaterial;
		rend.castShadows = false;
		rend.receiveShadows = false;

		MeshFilter mf = obj.GetComponent< MeshFilter >();
		Mesh mesh = new Mesh();
		mf.mesh = mesh;

		int blockWidth = blockSize;
		// The integer quotient is 0 only for a block reaching past the grid edge; with 10 columns
		// and blockSize 4, block 3 gives 10 / 12 = 0 and a width of 10 % 4 = 2.
		if( mGridColsCount / ( blockColumn * blockSize ) == 0 )
		{
			blockWidth = mGridColsCount % blockSize;
		}

		int blockHeight = blockSize;
		if( mGridRowsCount / ( blockRow * blockSize ) == 0 )
		{
			blockHeight = mGridRowsCount % blockSize;
		}

		Vector3[] vertices = new Vector3[4 * blockWidth * blockHeight];
		int[] triangles = new int[6 * blockWidth * blockHeight];
		Vector3[] normals = new Vector3[4 * blockWidth * blockHeight];
		Vector2[] uv = new Vector2[4 * blockWidth * blockHeight];

		int counter = 0;
		for( int j = 0; j < blockHeight; ++j )
		{
			for( int i = 0; i < blockWidth; ++i )
			{
				// Tile row j spans y from -j to 1-j tile heights, so the first row lies above the
				// block origin; Init shifts each block down one tile height to match.
				vertices[counter * 4] = new Vector3( tileDisplayWidth * i, -tileDisplayHeight * j, 0 );
				vertices[counter * 4 + 1] = new Vector3( tileDisplayWidth * ( i + 1 ), -tileDisplayHeight * j, 0 );
				vertices[counter * 4 + 2] = new Vector3( tileDisplayWidth * i, tileDisplayHeight * ( 1 - j ), 0 );
				vertices[counter * 4 + 3] = new Vector3( tileDisplayWidth * ( i + 1 ), tileDisplayHeight * ( 1 - j ), 0 );

				// Tiles are added row by row with two triangles each, so in the collider, triangle
				// index / 2 is the tile index within the block.
				triangles[counter * 6] = counter * 4;
				triangles[counter * 6 + 1] = counter * 4 + 2;
				triangles[counter * 6 + 2] = counter * 4 + 1;

				triangles[counter * 6 + 3] = counter * 4 + 2;
				triangles[counter * 6 + 4] = counter * 4 + 3;
				triangles[counter * 6 + 5] = counter * 4 + 1;

				normals[counter * 4] = Vector3.back;
				normals[counter * 4 + 1] = Vector3.back;
				normals[counter * 4 + 2] = Vector3.back;
				normals[counter * 4 + 3] = Vector3.back;

				int xIndex = ( blockColumn - 1 ) * blockSize + i;
				int yIndex = ( blockRow - 1 ) * blockSize + j;

				// Tile values are one-based and number tileset cells left to right, then top to
				// bottom; with 8 columns, value 10 gives column 2, row 2.
				int pic = mTiles[yIndex, xIndex] - 1;
				int picCol = pic % tilesetColsCount + 1;
				int picRow = pic / tilesetColsCount + 1;

				float picWidth = 1f / tilesetColsCount;
				float picHeight = 1f / tilesetRowsCount;

				// The row is flipped because UV v starts at the bottom of the texture.
				picRow = tilesetRowsCount - picRow + 1;

				uv[counter * 4] = new Vector2( (picCol - 1) * picWidth + bleeding, (picRow - 1) * picHeight + bleeding );
				uv[counter * 4 + 1] = new Vector2( picCol * picWidth - bleeding, (picRow - 1) * picHeight + bleeding );
				uv[counter * 4 + 2] = new Vector2( (picCol - 1) * picWidth + bleeding, picRow * picHeight - bleeding );
				uv[counter * 4 + 3] = new Vector2( picCol * picWidth - bleeding, picRow * picHeight - bleeding );

				++counter;
			}
		}

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.normals = normals;
		mesh.uv = uv;

		// The collider shares the render mesh, so raycast triangle indices follow the same tile
		// order.
		mc.sharedMesh = mesh;

		return obj;
	}
	
	public float GetWorldX( int gridX )
	{
		// Left edge of the column relative to the grid origin; column 1 gives 0.
		return ( gridX - LOGICAL_COORDS_START_INDEX ) * tileDisplayWidth;
	}
	
	public float GetWorldY( int gridY )
	{
		// Relative to the grid origin; row 1 gives -tileDisplayHeight, the bottom edge of the
		// first row.
		return -gridY * tileDisplayHeight;
	}

	public int GetGridX( float worldX )
	{
		// The cast truncates toward zero, so a point up to one tile left of the grid still maps to
		// column 1.
		return (int)( ( worldX - transform.position.x ) / tileDisplayWidth ) + LOGICAL_COORDS_START_INDEX;
	}
	
	public int GetGridY( float worldY )
	{
		return (int)( ( worldY - transform.position.y ) / -tileDisplayHeight ) + LOGICAL_COORDS_START_INDEX;
	}
	
	public float GetHeightInWorldSpace()
	{
		return tileDisplayHeight * mGridRowsCount;
	}
	
	public float GetWidthInWorldSpace()
	{
		return tileDisplayWidth * mGridColsCount;
	}
	
	public float GetTileHeightInWorldSpace()
	{
		return tileDisplayHeight;
	}
	
	public float GetTileWidthInWorldSpace()
	{
		return tileDisplayWidth;
	}
	
	public Coord GetHitPosition( RaycastHit hit )
	{
		Coord coord = new Coord();
		
		try
		{
			string name = hit.transform.gameObject.name;
			string[] res = name.Split(',');
			int sub_x = System.Convert.ToInt32( res[0] );
			int sub_y = System.Convert.ToInt32( res[1] );
			// Starts from the block's first tile, e.g. block "2,1" with blockSize 4 gives (5, 1).
			coord.Set( 1 + ( sub_x - 1 ) * blockSize , 1 + ( sub_y - 1 ) * blockSize );
			
			int blockWidth = blockSize;
			// A block reaching past the last column is narrower, which changes how the tile index
			// splits into column and row.
			if( sub_x * blockWidth > GetColsCount() )
			{
				blockWidth = GetColsCount() % blockSize;
			}
			// Two triangles per tile: triangle 9 in a block 4 wide is tile 4, i.e. column offset 0
			// and row offset 1.
			coord.AddX( ( hit.triangleIndex / 2 ) % blockWidth );
			coord.AddY( ( hit.triangleIndex / 2 ) / blockWidth );
		}
		catch
		{
			//sometimes no transform/object is hit
		}
		
		return coord;
	}
	
	private void DetermineWalkableGridTiles()
	{
		mWalkableList = new CoordList();
		
		for( int y = 0; y < mGridRowsCount; ++y )
		{
			for( int x = 0; x < mGridColsCount; ++x )
			{
				try
				{
					if( IsTileWalkable( x, y ) )
					{
						// Stored in one-based grid coordinates, the same ones IsWalkable accepts.
						mWalkableList.Add( new Coord( x + LOGICAL_COORDS_START_INDEX, y + LOGICAL_COORDS_START_INDEX ) );
					}
				}
				catch
				{
				}
			}
		}
	}
	
	public CoordList GetWalkableCoords()
	{
		return mWalkableList;
	}
	
	public int GetRowsCount()
	{
		return mGridRowsCount;
	}
	
	public int GetColsCount()
	{
		return mGridColsCount;
	}
	
	public bool IsWalkable( int gridX, int gridY )
	{
		// Bounds are checked in one-based coordinates before they are converted to array indices.
		if( gridX > mGridColsCount || gridY > mGridRowsCount )
		{
			return false;
		}

		if( gridX - LOGICAL_COORDS_START_INDEX < 0 || gridY - LOGICAL_COORDS_START_INDEX < 0 )
		{
			return false;
		}
		
		return IsTileWalkable( gridX - LOGICAL_COORDS_START_INDEX, gridY - LOGICAL_COORDS_START_INDEX );
	}
	
	public bool IsTileWalkable( int x, int y )
	{
		int index;
		bool result = false;
		
		try
		{
			// A tile value minus 1 selects the image's walkable flag; an index out of range leaves
			// the result false.
			index = mTiles[y, x] - LOGICAL_COORDS_START_INDEX;
			result = mImageIndexWalkable[index];
		}
		catch
		{
			//sometimes clicks near the grid are detected --> skip these moves
		}
		
		return result;
	}
	
	public void Destroy()
	{
		int childrenCount = gameObject.transform.childCount;
		// Children are visited from the last index down, and each block's mesh is destroyed before
		// its object.
		for( int i = childrenCount - 1; i >= 0; --i )
		{
			try
			{
				Object.Destroy( gameObject.transform.GetChild( i ).gameObject.GetComponent<MeshFilter>().mesh );
			}
			catch
			{
				//don't mind
			}
			try
			{
				Object.Destroy( gameObject.transform.GetChild( i ).gameObject );
			}
			catch
			{
				//don't mind
			}	
		}
		
		try
		{
			Object.Destroy( gameObject );
		}
		catch
		{
			//don't mind
		}
	}
}
