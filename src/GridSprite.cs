/*
 * Draws one cell of a grid-laid-out texture on a quad mesh placed over a TileGrid, plays frame
 * sequences through it, and slides it between grid cells. One of the Init overloads must run
 * first: it caches the transform, takes the tile size as the frame size, builds or adopts the
 * mesh, and then calls InitSprite to set up UV cell sizes, a one-frame sequence and an idle
 * movement state. FixedUpdate drives MyUpdate, which advances the animation, ends a temporary
 * sequence after one full cycle and interpolates a pending move. SetFrame is the only place that
 * writes UVs, and the fill rates and flip flag feed into it.
 */
using UnityEngine;

public class GridSprite : MonoBehaviour
{
	// uv mapping
	private Vector2[] uv;
	/// <summary>
	/// Size of one cell in UV space, set by InitSprite to 1/frameColsCount and 1/frameRowsCount.
	/// Both counts must be set before Init.
	/// </summary>
	private float uvWidth;
	private float uvHeight;
	/// <summary>
	/// Layout of the texture's cells. Frame numbers count along a row, then continue on the next
	/// row.
	/// </summary>
	public int frameColsCount;
	public int frameRowsCount;
	
	/// <summary>
	/// Init(TileGrid, Material) and Start write a non-zero value to the shared material's render
	/// queue, which changes it for every object using that material.
	/// </summary>
	public int renderQueue;
	
	// Manipulate the size of the image, normally 1
	public float widthManipulation = 1;
	public float heightManipulation = 1;
	
	/// <summary>
	/// Both equal the TileGrid tile size, so the frame is square. widthManipulation and
	/// heightManipulation scale only the mesh that CreateMesh builds.
	/// </summary>
	private float frameWidth;
	private float frameHeight;

	/// <summary>
	/// Fraction of the cell shown in each direction, where 1 shows the whole cell. SetFrame crops
	/// the UVs by these values.
	/// </summary>
	private float fillRateVertically = 1;
	private float fillRateHorizontally = 1;
	
	protected TileGrid tileGrid;
	private Mesh mesh;
	
	// grid based position of this sprite ( tilegrid )
	private Coord mPosGrid = new Coord();
	
	//	move to - scheduled movment ( the sprite)
	protected int mMoveToXGrid;
	protected int mMoveToYGrid;
	/// <summary>
	/// Seconds per tile for moves. mMoveToSpeed is the total duration of the current step: per-tile
	/// time times grid distance.
	/// </summary>
	protected float mMoveToSpeedPerTile;
	protected float mMoveToSpeed;
	protected Vector3 mMoveToWorld = new Vector3();
	/// <summary>
	/// Remaining cells of a MoveAlongPath path, popped one per finished step.
	/// </summary>
	protected CoordList mMoveToCoordList = new CoordList();
	
	protected bool mFlagMoveActive;
	protected float mTimeElapsedSinceMoveActivation;
	
	//	from (sprite)
	protected Vector3 mFromWorld = new Vector3();
	
	// Sprites which are moving
	 protected Vector3 myLerpVector = new Vector3();
	
	// Frame sequences
	protected int mFrameNo;
	/// <summary>
	/// Last valid index into mFrameSequence, which is its length minus one.
	/// </summary>
	protected int mFrameNoMax;
	
	protected int[] mFrameSequence;
	protected int mFrameIndex;
	protected bool mFlagRandomFrameStart;
	protected float mFrameSpeed;
	protected float mTimeSinceLastFrameChange;
	
	/// <summary>
	/// Initiated makes the next MyUpdate reset the frame timer. Active stays set until the
	/// temporary sequence completes one cycle.
	/// </summary>
	protected bool mFlagTemporaryFrameSequenceInitiated = false;
	protected bool mFlagTemporaryFrameSequenceActive = false;
	/// <summary>
	/// Values that RemoveFrameSequenceTemporary restores. SetFrameSequence updates the sequence,
	/// SetFrameSequenceSpeed updates the speed, and every SetFlipVertically call updates the flip
	/// flag.
	/// </summary>
	protected int[] mBackupFrameSequence;
	protected float mBackupFrameSpeed;
	protected bool mBackupFlipImageFlag;
	
	// Flip the sprites
	protected bool flagFlippedVertically;
	
	// Caches
    protected Vector3 worldPos = new Vector3();
	private Transform myTransform;
	
	// mesh
	private Vector3[] vertices = new Vector3[4];
	
	// halfstep
	private float deltaX;
	private float deltaY;

	/// <summary>
	/// Result of the latest NextFrame call, read back by GetFrameCycleFinished.
	/// </summary>
	private bool frameCycleFinished;	
	
	// init
	public void Init(TileGrid theTileGrid)
	{
		myTransform = transform;
		
		InitTileGridRelatedSettings(theTileGrid);
		
		// create an own mesh for this sprite
        mesh = CreateMesh(theTileGrid, frameWidth*widthManipulation, frameHeight*heightManipulation);
        uv = mesh.uv;
        
        InitSprite();
	}
	
	/// <summary>
	/// Same as Init(TileGrid), but first assigns a non-null material as the renderer's shared
	/// material.
	/// </summary>
	public void Init(TileGrid theTileGrid, Material material)
	{
		myTransform = transform;
		
		if (material != null)
		{
			MeshRenderer meshrenderer = GetComponent<MeshRenderer>();
			meshrenderer.sharedMaterial = material;
			if (renderQueue != 0)
			{
				meshrenderer.sharedMaterial.renderQueue = renderQueue;
			}
		}
		
		InitTileGridRelatedSettings(theTileGrid);
		
		// create an own mesh for this sprite
        mesh = CreateMesh(theTileGrid, frameWidth*widthManipulation, frameHeight*heightManipulation);
        uv = mesh.uv;
        
        InitSprite();
	}
	
	/// <summary>
	/// Uses the given mesh as it is, without resizing it. SetFrame writes the chosen frame into
	/// every group of four UVs the mesh has.
	/// </summary>
	public void Init(TileGrid theTileGrid, Mesh _mesh)
	{
		myTransform = transform;
		
		InitTileGridRelatedSettings(theTileGrid);
		
		// use the given mesh for this sprite
        mesh = _mesh;
        uv = mesh.uv;
        
        InitSprite();
	}
	
	private void InitTileGridRelatedSettings(TileGrid theTileGrid)
	{
		tileGrid = theTileGrid;
		frameWidth = frameHeight = tileGrid.tileSize;
	}
	
	/***   Mesh preparation    ***/
    private Mesh CreateMesh(TileGrid tileGrid, float _frameWidth, float _frameHeight)
    {
        // Zeichenfläche des Sprites bestimmen
        float w = _frameWidth;
        float h = _frameHeight;
 
        // Builds a w by h quad: vertex 0 at the origin, 1 to its right, 2 above it and 3
        // diagonally opposite.
        Mesh mesh = new Mesh();
 
        // Mesh Vertices setzen
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(w, 0, 0);
        vertices[2] = new Vector3(0, h, 0);
        vertices[3] = new Vector3(w, h, 0);
        mesh.vertices = vertices;
 
        // Primitiven definieren ( Mesh Triangles )
        int[] tri = new int[6];
        // Triangles 0-2-1 and 2-3-1 wind clockwise seen from the -z side, which Unity treats as
        // the front face. The normals below point to that side as well.
        tri[0] = 0;
        tri[1] = 2;
        tri[2] = 1;
 
        tri[3] = 2;
        tri[4] = 3;
        tri[5] = 1;
        mesh.triangles = tri;
 
        // Koordinatensystem - "Normale" der Fläche definieren - alle zum Betrachter
        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;
        mesh.normals = normals;
 
        // Texturkoordinaten definieren - hier gibt es nur einen Frame, der die gesamte Fläche abdecken soll
        Vector2[] uv = new Vector2[4];
        // All UVs start at zero and show nothing useful until SetFrame writes a real frame.
        for (int i = 0; i < uv.Length; i++)
            uv[i] = new Vector2();
        mesh.uv = uv;
 
        return mesh;
    }
    
    /// <summary>
    /// Narrows the quad to frameWidth*fillRate, and through SetFrame with the current frame crops
    /// the UVs to the left part of the cell. The height is rebuilt at full frameHeight, and neither
    /// dimension uses widthManipulation or heightManipulation.
    /// </summary>
    public void SetFillRateHorizontally(float fillRate)
    {
		// Mesh Vertices setzen
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(frameWidth*fillRate, 0, 0);
        vertices[2] = new Vector3(0, frameHeight, 0);
        vertices[3] = new Vector3(frameWidth*fillRate, frameHeight, 0);
        mesh.vertices = vertices;
        
        fillRateHorizontally = fillRate;
        
        SetFrame(GetFrame());
    }
    
    /// <summary>
    /// Keeps the bottom edge and crops the UVs to the upper part of the cell. For example, 0.5
    /// shows the top half of the frame on a half-height quad.
    /// </summary>
    public void SetFillRateVertically(float fillRate)
    {
		// Mesh Vertices setzen
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(frameWidth, 0, 0);
        vertices[2] = new Vector3(0, frameHeight*fillRate, 0);
        vertices[3] = new Vector3(frameWidth, frameHeight*fillRate, 0);
        mesh.vertices = vertices;
        
        fillRateVertically = fillRate;
        
        SetFrame(GetFrame());
    }
	
	//  init the Sprite at the given location
	private void InitSprite()
	{
		// The mesh only renders once it is assigned to the MeshFilter. frameColsCount and
		// frameRowsCount must already be set for the UV sizes below.
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = mesh;

		// setup the frame sequence
		uvWidth = 1.0f / frameColsCount;
		uvHeight = 1.0f / frameRowsCount;
		
		// SetFrame(0) makes the UVs valid first. SetFrameSequence then gets a fresh one-entry
		// array, which resets the index and sets the frame again.
		SetFrame(0);
		mFrameNoMax = 0;
		mFrameIndex = 0;
		int[] framesequence0 = new int[1];
		SetFrameSequence(framesequence0);
		// Keeps a speed set before Init, for example by SetFrameSequenceSpeed; otherwise each
		// frame lasts 0.35 seconds.
		if (mFrameSpeed == 0) mFrameSpeed = 0.35f;
		mTimeSinceLastFrameChange = 0;
		
		// store the backup setting
		mBackupFrameSequence = mFrameSequence;
		mBackupFrameSpeed = mFrameSpeed;
		mBackupFlipImageFlag = false;
		
		// move
		mMoveToXGrid = 0;
		mMoveToYGrid = 0;
		mMoveToSpeed = 0;
		mFlagMoveActive = false;
		
		// flip
    	flagFlippedVertically = false;
	}
	
	void Start()
	{
        // Set Rendering Layer to highest priority - fixes some mesh sorting issues on Android
        if (renderQueue != 0)
        {
        	MeshRenderer myMeshRenderer = GetComponent<MeshRenderer>();
        	myMeshRenderer.renderer.sharedMaterial.renderQueue = renderQueue;
        }
	}
	
	void FixedUpdate()
    {
		// Runs on every physics step. Inside FixedUpdate, Unity's Time.deltaTime is the fixed
		// timestep, so animation and movement advance by that amount.
		MyUpdate();
    }
	
	// must be called from outside ( so that this sprite is started )
	public virtual void MyUpdate()
	{
		// The first update after SetFrameSequenceTemporary restarts the frame timer, so the first
		// temporary frame gets a full frame duration.
		if (mFlagTemporaryFrameSequenceInitiated == true)
		{
			mFlagTemporaryFrameSequenceInitiated = false;
			mTimeSinceLastFrameChange = 0;
		}

		// A temporary sequence ends when NextFrame reports a wrap back to index 0, which happens
		// once each of its frames has been shown.
		if (NextFrame(Time.deltaTime))
			if (mFlagTemporaryFrameSequenceActive == true)
			{
				RemoveFrameSequenceTemporary();
			}

		if (mFlagMoveActive == false) return;
		
		mTimeElapsedSinceMoveActivation += Time.deltaTime;
		
		// Linear interpolation with t = elapsed / step duration. On the last update t can pass 1
		// and overshoot slightly; SetXY or the next step's start point corrects this.
		myTransform.position = MyLerp(mFromWorld, mMoveToWorld, mTimeElapsedSinceMoveActivation / mMoveToSpeed);
		
		if (mTimeElapsedSinceMoveActivation >= mMoveToSpeed)
		{
			// The logical cell changes only when the step completes, so GetX and GetY report the
			// previous cell during the slide.
			mPosGrid.Set(mMoveToXGrid, mMoveToYGrid);
			
			if (mMoveToCoordList.IsEmpty())
			{
				mFlagMoveActive = false;
				// When the whole path is done, this snaps exactly onto the target cell and clears
				// the flip flag.
				SetXY(mMoveToXGrid, mMoveToYGrid);
				SetFlipVertically(false);
			}
			else ActivateNextMoveCoordinate();
		}
	}
	
	/// <summary>
	/// Interpolates x and y only; z is kept from the start point.
	/// </summary>
	private Vector3 MyLerp(Vector3 from, Vector3 to, float t)
	{
		myLerpVector.Set(from.x * (1-t) + to.x*t,
						from.y * (1-t) + to.y*t,
						from.z);
		
		return myLerpVector;
	}
	
	public float GetWidth()
	{
		return frameWidth;
	}
	
	public float GetHeight()
	{
		return frameHeight;
	}
	
	public void SetXY(int gridX, int gridY)
	{
		mPosGrid.Set(gridX, gridY);
		
		// z is taken from the current transform, so grid placement never changes it.
		worldPos.Set(tileGrid.GetWorldX(gridX), 
					     tileGrid.GetWorldY(gridY),
					     myTransform.position.z);
		
		myTransform.position = worldPos;
	}
	
	public void SetXY(Coord pos)
	{
		this.mPosGrid.Set(pos.GetX(), pos.GetY());
		
		worldPos.Set(tileGrid.GetWorldX(pos.GetX()), 
					     tileGrid.GetWorldY(pos.GetY()),
					     myTransform.position.z);
		
		myTransform.position = worldPos;
	}
	
	public int GetX()
	{
		return mPosGrid.GetX();
	}
	
	public int GetY()
	{
		return mPosGrid.GetY();
	}
	
	public Coord GetXY()
	{
		return mPosGrid;
	}
	
	/// <summary>
	/// Starts one straight step from the logical cell, not from the current transform, so any
	/// HalfStepTo offset is dropped. The duration is speed times Coord.GetDistance: 0.2 seconds per
	/// tile over a distance of 3 takes 0.6 seconds.
	/// </summary>
	public void MoveToXY(int newX, int newY, float speed)
	{
		mFromWorld.Set(tileGrid.GetWorldX(mPosGrid.GetX()), tileGrid.GetWorldY(mPosGrid.GetY()), myTransform.position.z);
		
		mMoveToXGrid = newX;
		mMoveToYGrid = newY;
		mMoveToWorld.Set(tileGrid.GetWorldX(newX), tileGrid.GetWorldY(newY), myTransform.position.z);
		mMoveToSpeedPerTile = speed;
		
        mMoveToSpeed = mMoveToSpeedPerTile*mPosGrid.GetDistance(newX, newY);
		
		mTimeElapsedSinceMoveActivation = 0;
		mFlagMoveActive = true;
	}
	
	public void MoveAlongPath(CoordList list, float speed)
	{
		mMoveToSpeedPerTile = speed;
		
		// Works on a clone so the caller's list is not consumed. MyUpdate pops the next coordinate
		// after each finished step.
		this.mMoveToCoordList = list.Clone();
		
		ActivateNextMoveCoordinate();
	}
	
	private void ActivateNextMoveCoordinate()
	{
		Coord nextCoord = mMoveToCoordList.PopFirst();
		
		MoveToXY(nextCoord.GetX(), nextCoord.GetY(), mMoveToSpeedPerTile);
	}
	
	/// <summary>
	/// Ends the current move at its final destination: the last queued coordinate if a path
	/// remains, otherwise the current step's target. Intermediate cells are skipped, and the flip
	/// flag is cleared just as at a normal end.
	/// </summary>
	public void ExecuteActiveMovementImmediately()
	{
		if (mFlagMoveActive)
		{
			if (mMoveToCoordList.IsEmpty())
				SetXY(mMoveToXGrid, mMoveToYGrid);
			else
			{
				SetXY(mMoveToCoordList.GetLast().GetX(), mMoveToCoordList.GetLast().GetY());
				mMoveToCoordList.Clear();
			}
			mFlagMoveActive = false;
			SetFlipVertically(false);
		}
	}
	
	// Frame sequence
	
	// frameNo is zero based
	// First frame 	= 0 --> lowerleft corner
	// E.g. 0 --> first (=left lowest) Frame, 5 --> sixth frame ( = right)
	private void SetFrame(int frameNo)
	{
		mFrameNo = frameNo;
		frameNo++;
		
		// The column counts from the left, and the row index is mirrored, so frame 0 uses the cell
		// whose v range ends at 1. With 4 columns, 2 rows and frame 5: col 2 and row 1, giving u
		// from 0.25 to 0.5 and v from 0 to 0.5.
		int col = ((frameNo-1) % frameColsCount) + 1;
		int row = ((frameNo-1) / frameColsCount) + 1;
		row = (frameRowsCount-row+1);
        
        // Each group of four UVs is one quad. A mesh handed to Init may hold several quads, and
        // each of them shows the same frame.
        int quadCount = uv.GetLength(0) / 4;
        
        for (int i=0; i<quadCount; i++)
        {
        	// Flipping swaps the u values of vertices 0 and 1 and of vertices 2 and 3, which
        	// mirrors the image left to right.
        	if (flagFlippedVertically)
        	{
	        	// Both fill rates crop the texture region to match the shrunken vertices. The
	        	// horizontal rate places the right edge relative to the column start.
	        	uv[i*4+1].Set(((col-1) * uvWidth), (row-fillRateVertically) * uvHeight);
	        	uv[i*4].Set(((col-1) + fillRateHorizontally) * uvWidth, (row-fillRateVertically) * uvHeight);
	        	
	        	uv[i*4+3].Set(((col-1) * uvWidth), (row * uvHeight));
	        	uv[i*4+2].Set(((col-1) + fillRateHorizontally) * uvWidth, (row * uvHeight));
        	}
			else
			{
	        	uv[i*4].Set(((col-1) * uvWidth), (row-fillRateVertically) * uvHeight);
	        	uv[i*4+1].Set(((col-1) + fillRateHorizontally) * uvWidth, (row-fillRateVertically) * uvHeight);
	        	
	        	uv[i*4+2].Set(((col-1) * uvWidth), (row * uvHeight));
	        	uv[i*4+3].Set(((col-1) + fillRateHorizontally) * uvWidth, (row * uvHeight));        		
        	}
        }
        
        // mesh.uv must be assigned again for the changed values to reach the mesh.
        mesh.uv = uv;
	}
	
	public void SetFrameSequence(int[] sequence)
	{
		// Passing the array already in use returns early, so the animation does not restart. Any
		// other array starts at index 0, or at a random index after SetRandomStartFrame, and also
		// becomes the sequence restored after a temporary one.
		if (mFrameSequence == sequence)
			return;
		
		// The sequence needs at least one entry, because SetFrame reads element mFrameIndex right
		// after.
		mFrameNoMax = sequence.Length-1;
		mFrameSequence = sequence;
		mFrameIndex = 0;
		if (mFlagRandomFrameStart)
		{
			mFrameIndex = Randomizer.getInt(0, mFrameNoMax);
		}
		
		SetFrame(mFrameSequence[mFrameIndex]);
		
		// store the backup setting
		mBackupFrameSequence = mFrameSequence;
	}
	
	/// <summary>
	/// Plays tmpFrameSequence once at frameSpeed, after which MyUpdate restores the backup. The
	/// backup sequence and speed are not touched here, but SetFlipVertically also stores
	/// flipImageVertically as the flag restored afterwards.
	/// </summary>
	public void SetFrameSequenceTemporary(int[] tmpFrameSequence, float frameSpeed, bool flipImageVertically)
	{
		mFlagTemporaryFrameSequenceInitiated = true;
		mFlagTemporaryFrameSequenceActive = true;
		
		SetFlipVertically(flipImageVertically);
		
		mFrameNoMax = tmpFrameSequence.Length-1;
		
		// set the temp sequence
		mFrameSequence = tmpFrameSequence;
		mFrameIndex = 0;
		SetFrame(mFrameSequence[mFrameIndex]);
		
		// set the temp speed
		mFrameSpeed = frameSpeed;
	}
	
	// restore the frame sequence and flip (happens automaticaly after one FrameSequence Cycle
	protected void RemoveFrameSequenceTemporary()
	{
		// restore the backup setting
		mFlagTemporaryFrameSequenceActive = false;
		
		// Goes through SetFrameSequence, so the restored sequence starts again from index 0 or a
		// random index.
		SetFrameSequence(mBackupFrameSequence);
		mFrameSpeed = mBackupFrameSpeed;
		
		SetFlipVertically(mBackupFlipImageFlag);
	}
	
	public void SetRandomStartFrame()
	{
		mFlagRandomFrameStart = true;
	}
	
	/// <summary>
	/// Also becomes the speed restored after a temporary sequence.
	/// </summary>
	public void SetFrameSequenceSpeed(float seconds)
	{
		mFrameSpeed = seconds;
		mBackupFrameSpeed = mFrameSpeed;
	}
	
	public int GetFrameSequenceLength()
	{
		return mFrameSequence.Length;
	}
	
	/// <summary>
	/// Only stores the index, with no range check. The shown frame changes at the next NextFrame or
	/// PrevFrame, which step from this index.
	/// </summary>
	public void SetFrameIndex(int index)
	{
		mFrameIndex = index;
	}
	
	public int GetFrame()
	{
		return mFrameNo;
	}
	
	// in the case of an successful frame cycle the method returns true, otherwise false
	public bool NextFrame(float deltaTime)
	{
		frameCycleFinished = false;
		
		// Frame time accumulates until it reaches mFrameSpeed, and the call that finds it reached
		// switches the frame and drops its own deltaTime. At 0.35 seconds per frame and 0.02 per
		// call, 18 calls reach 0.36 and the 19th switches.
		if (mTimeSinceLastFrameChange < mFrameSpeed)
		{
			mTimeSinceLastFrameChange += deltaTime;
			return frameCycleFinished;
		}
		
		mTimeSinceLastFrameChange = 0;

		// Wrapping from the last index to 0 counts as a finished cycle. A one-frame sequence
		// therefore finishes a cycle on every switch.
		if (mFrameIndex+1 > mFrameNoMax)
		{
			mFrameIndex = 0;
			frameCycleFinished = true;
		}
		else
			mFrameIndex++;
		
		SetFrame(mFrameSequence[mFrameIndex]);
		
		// return true if the frame cycle just finished
		return frameCycleFinished;
	}
	
	// returns whether the frame cycle finished in the last nextFrame call
	// so the return value changes only once.
	public bool GetFrameCycleFinished()
	{
		return frameCycleFinished;
	}
	
	public void PrevFrame()
	{
		// Steps back immediately, without the timer, and wraps from index 0 to the last entry. The
		// cycle flag is left unchanged.
		if (mFrameIndex == 0)
			mFrameIndex = mFrameNoMax;
		else
			mFrameIndex--;
		
		SetFrame(mFrameSequence[mFrameIndex]);
	}
	
	/// <summary>
	/// Writes the backup flag too, so the value given last, even one from a temporary sequence, is
	/// the one RemoveFrameSequenceTemporary applies. The flip only shows after the next SetFrame.
	/// </summary>
	public void SetFlipVertically(bool flip)
	{
		flagFlippedVertically = flip;
		mBackupFlipImageFlag = flip;
	}
	
	public void HalfStepTo(int gridX, int gridY)
	{
		// Called with the sprite's own cell, this undoes the offset stored by the last call toward
		// another cell.
		if (gridX == GetX() && gridY == GetY())
		{
			SetToWorldSpaceXY(myTransform.position.x-deltaX, myTransform.position.y+deltaY);
			return;
		}
			
		// Nudges the sprite a seventh of the frame width toward the target on each axis that
		// differs, for example 0.2 for a width of 1.4. The y offset is applied with the opposite
		// sign.
		float absX = frameWidth / 7;
		
		deltaX = 0;
		deltaY = 0;
		
		if (GetX() < gridX) deltaX = absX;
		if (GetX() > gridX) deltaX = -absX;
			
		if (GetY() < gridY) deltaY = absX;
		if (GetY() > gridY) deltaY = -absX;
		
		SetToWorldSpaceXY(myTransform.position.x+deltaX, myTransform.position.y-deltaY);
	}
	
	/// <summary>
	/// Uses mMoveToWorld as scratch storage, so during an active move it also replaces that move's
	/// end point.
	/// </summary>
	public void SetToWorldSpaceXY(float newWorldX, float newWorldY)
	{
		mMoveToWorld.Set(newWorldX, newWorldY, myTransform.position.z);
		myTransform.position = mMoveToWorld;
	}
	
	/// <summary>
	/// Only swaps the reference. The position and frame size stay as computed from the previous
	/// grid.
	/// </summary>
	public void SetTileGrid(TileGrid newTileGrid)
	{
		tileGrid = newTileGrid;
	}
	
	public bool IsBusy() // IsMoving
	{
		return mFlagMoveActive;
	}
	
	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}
	
	// will set the mesh to invisible
	public void SetInvisible(bool flag)
	{
		// Only toggles the renderer; the sprite keeps animating and moving.
		MeshRenderer myMeshRenderer = GetComponent<MeshRenderer>();
		
		if (flag)
			myMeshRenderer.renderer.enabled = false;
		else
			myMeshRenderer.renderer.enabled = true;
	}
	
	public void Destroy()
	{
		try
		{
			// Destroys the mesh explicitly as well as the GameObject, and any exception along the
			// way is ignored.
			Destroy(gameObject.GetComponent<MeshFilter>().mesh);
			Destroy(gameObject);
		}catch{}
	}
}
