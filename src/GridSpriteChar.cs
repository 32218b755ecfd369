/*
 * Draws a single-tile character sprite from a sprite-sheet atlas and animates it on a TileGrid.
 * Init builds a one-tile mesh and caches its UV array; SetFrame rewrites those UVs to show one
 * atlas cell, and NextFrame steps through an int[] frame sequence on a timer driven from
 * FixedUpdate. Movement runs in the same update: MoveAlongPath queues coordinates, MoveToXY
 * interpolates toward each one, and when the queue empties the sprite snaps to the grid, resumes
 * STAND and fires the callback once. Temporary sequences play one cycle, then restore the saved
 * sequence, speed and flip state.
 */
using UnityEngine;
using Boxit;

public class GridSpriteChar : MonoBehaviour {
	private Coord mPosGrid = new Coord();
	protected Vector3 mMoveToWorld = new Vector3();
	protected CoordList mMoveToCoordList = new CoordList();
	protected Vector3 mFromWorld = new Vector3();
	protected Vector3 myLerpVector = new Vector3();
	
	// UV
	private Vector2[] uv;
	private float uvWidth;
	private float uvHeight;
	public int frameColsCount;
	public int renderQueue;
	public int frameRowsCount;
	private float frameWidth;
	private float frameHeight;
	// grid
	protected TileGrid tileGrid;
	// frame sequences
	public static int[] FROZEN = new int[] { 0 };
	public static int[] DEATH = new int[] { 4 };
	public static int[] STAND = new int[] { 5, 5, 6, 7, 5, 7, 6, 5, 7, 7, 6, 6, 5, 7 };
	public static int[] MOVE_NORTH = new int[] { 11 };	
	public static int[] MOVE_SOUTH = new int[] { 7 };
	public static int[] MOVE_WEST = new int[] { 15 };
	public static int[] MOVE_EAST = new int[] { 15 };
	public static int[] ATTACK_NORTH = new int[] { 11, 8, 9, 10, 10, 10, 10, 10, 10, 10, 10 };
	public static int[] ATTACK_SOUTH = new int[] { 5, 1, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
	public static int[] ATTACK_WEST = new int[] { 15, 12, 13, 14, 14, 14, 14, 14, 14, 14, 14, 14 };
	public static int[] ATTACK_EAST = ATTACK_WEST;
	
	public static int[] ATTACK_NORTH_FLURRY = new int[] { 8, 9, 10, 9, 8, 9, 10, 9, 8, 9, 10, 9, 8, 9, 10, 9 };
	
	public static int[] ATTACK_SOUTH_FLURRY = new int[] { 1, 2, 3, 2, 1, 2, 3, 2, 1, 2, 3, 2, 1, 2, 3, 2 };
	public static int[] ATTACK_WEST_FLURRY = new int[] { 12, 13, 14, 13, 12, 13, 14, 13, 12, 13, 14, 13, 12, 13, 14, 13 };
	public static int[] ATTACK_EAST_FLURRY = ATTACK_WEST_FLURRY;
	
	
	// mesh
	private Mesh mesh;
	// delegate 
	private GUICallbackDelegate callbackDelegateMoved;	// -> move in chars
	
	// move 
	protected int mMoveToXGrid;
	protected int mMoveToYGrid;
	protected float mMoveToSpeedPerTile;
	protected float mMoveToSpeed;
	protected bool mFlagMoveActive;
	protected float mTimeElapsedSinceMoveActivation;
	// frame settings
	protected int mFrameNo;
	/// <summary>
	/// Index of the last entry in the current sequence.
	/// </summary>
	protected int mFrameNoMax;
	protected int[] mFrameSequence;
	protected int mFrameIndex;
	protected bool mFlagRandomFrameStart;
	protected float mFrameSpeed;
	protected float mTimeSinceLastFrameChange;
	protected bool mFlagTemporaryFrameSequenceInitiated;
	protected bool mFlagTemporaryFrameSequenceActive;
	protected int[] mBackupFrameSequence;
	protected float mBackupFrameSpeed;
	protected bool mBackupFlipImageFlag;
	protected bool flagFlippedVertically;

	private float deltaX;
	private float deltaY;
	private bool frameCycleFinished;
	
	// For speed we use our own transform
	private Transform myTransform;
	
	protected Vector3 worldPos = new Vector3(); 

	
	public void Init(TileGrid theTileGrid) {
		myTransform = transform;
		InitTileGridRelatedSettings(theTileGrid);
		// The mesh is built per instance and its UV array cached so SetFrame can rewrite and
		// reassign it.
		mesh = GridMeshMaker.CreateSinglePositionMesh(theTileGrid);
		uv = mesh.uv;
		InitSprite();
	}
	
	public void Init(TileGrid theTileGrid, Material material) {
		myTransform = transform;
		if(material != null) {
			// A given material becomes the shared material before the mesh is built; null keeps
			// the renderer's current one.
			MeshRenderer renderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
			renderer.sharedMaterial = material;
		}
		InitTileGridRelatedSettings(theTileGrid);
		mesh = GridMeshMaker.CreateSinglePositionMesh(theTileGrid);
		uv = mesh.uv;
		InitSprite();
	}
	
	private void InitTileGridRelatedSettings(TileGrid theTileGrid) {
		tileGrid = theTileGrid;
		frameWidth = frameHeight = tileGrid.tileSize;
	}
	
	/// <summary>
	/// frameColsCount and frameRowsCount must be positive before Init, since the UV cell size is
	/// their reciprocal. A frame speed set earlier is kept; otherwise each frame lasts 0.35
	/// seconds.
	/// </summary>
	private void InitSprite() {
		MeshFilter meshFilter = (MeshFilter) GetComponent(typeof(MeshFilter));
		meshFilter.mesh = mesh;
		uvWidth = 1 / (float) frameColsCount;
		uvHeight = 1 / (float) frameRowsCount; 
		SetFrame(0);
		mFrameNoMax = 0;
		mFrameIndex = 0;
		int[] frameSeq = new int[1];
		SetFrameSequence(frameSeq);
		if(mFrameSpeed == 0)
			mFrameSpeed = 0.35f;
		mTimeSinceLastFrameChange = 0;
		mBackupFrameSequence = mFrameSequence;
		mBackupFrameSpeed = mFrameSpeed;
		mBackupFlipImageFlag = false;
		
		mMoveToXGrid = 0;
		mMoveToYGrid = 0;
		mMoveToSpeed = 0;
		mFlagMoveActive = false;
		flagFlippedVertically = false;
	}
	
	private void Start() {
		if(renderQueue != 0) {
			MeshRenderer r = (MeshRenderer) GetComponent(typeof(MeshRenderer));
			// The queue value is written into the shared material, so it applies to every renderer
			// using that material.
			r.renderer.sharedMaterial.renderQueue = renderQueue;
		}
	}
	
	private void FixedUpdate() {
		MyUpdate();
	}
	
	public virtual void MyUpdate() {
		// Right after a temporary sequence starts, the frame timer restarts so its first frame
		// gets a full interval.
		if(mFlagTemporaryFrameSequenceInitiated) {
			mFlagTemporaryFrameSequenceInitiated = false;
			mTimeSinceLastFrameChange = 0;
		}
		// NextFrame returns true only when the sequence wraps, so a temporary sequence plays one
		// full cycle before it is removed.
		if(NextFrame(Time.deltaTime)) {
			if(mFlagTemporaryFrameSequenceActive) {
				RemoveFrameSequenceTemporary();
			}
		}
		if(!mFlagMoveActive)
			return;
		mTimeElapsedSinceMoveActivation += Time.deltaTime;
		// Progress is elapsed time over the segment duration and is not clamped, so the last tick
		// may pass slightly beyond the target until SetXY snaps it or the next segment restarts
		// from the grid cell.
		myTransform.position = MyLerp(mFromWorld, mMoveToWorld, mTimeElapsedSinceMoveActivation / mMoveToSpeed);
		if(mTimeElapsedSinceMoveActivation >= mMoveToSpeed) {
			mPosGrid.Set(mMoveToXGrid, mMoveToYGrid);
			// Only the final waypoint snaps the sprite, resets to STAND and fires the callback,
			// which is then cleared so it runs once.
			if(mMoveToCoordList.IsEmpty()) {
				mFlagMoveActive = false;
				SetXY(mMoveToXGrid, mMoveToYGrid);
				SetFlipVertically(false);
				SetFrameSequence(STAND);
				if(callbackDelegateMoved != null) {
					callbackDelegateMoved(0);
					callbackDelegateMoved = null;
				}
			} else {
				ActivateNextMoveCoordinate();
			}
		}
	}
	
	private Vector3 MyLerp(Vector3 from, Vector3 to, float t) {
		// Only x and y are interpolated while z keeps the start's depth; one reused vector field
		// holds the result.
		myLerpVector.Set(from.x * (1-t) + to.x * (t), 
						 from.y * (1-t) + to.y * (t), 
						 from.z);
		return myLerpVector;
	}
	
	public float GetWidth() {
		return frameWidth;
	}
	
	public float GetHeight() {
		return frameHeight;
	}
	
	public void SetXY(int gridX, int gridY) {
		mPosGrid.Set(gridX, gridY);
		worldPos.Set(tileGrid.GetWorldX(gridX), tileGrid.GetWorldY(gridY), myTransform.position.z);
		myTransform.position = worldPos;
	}
	
	public void SetXY(Coord pos) {
		mPosGrid.Set(pos.GetX(), pos.GetY());
		worldPos.Set(tileGrid.GetWorldX(pos.GetX()), tileGrid.GetWorldY(pos.GetY()), myTransform.position.z);
		myTransform.position = worldPos;
	}
	
	public int GetX() {
		return mPosGrid.GetX();
	}
	
	public int GetY() {
		return mPosGrid.GetY();
	}

	public Coord GetXY() {
		return mPosGrid;
	}
	
	public void MoveToXY(int newX, int newY, float speed) {
		mFromWorld.Set(tileGrid.GetWorldX(mPosGrid.GetX()), tileGrid.GetWorldY(mPosGrid.GetY()), myTransform.position.z);
		mMoveToXGrid = newX;
		mMoveToYGrid = newY;
		mMoveToWorld.Set(tileGrid.GetWorldX(newX), tileGrid.GetWorldY(newY), myTransform.position.z);
		mMoveToSpeedPerTile = speed;
		// Segment duration is per-tile time times the grid distance, so with speed 0.2 and a
		// distance of 2 the segment takes 0.4 seconds.
		mMoveToSpeed = mMoveToSpeedPerTile * mPosGrid.GetDistance(newX, newY);
		mTimeElapsedSinceMoveActivation = 0;
		mFlagMoveActive = true;
		// Vertical movement is tested first: smaller grid y is north, larger is south, so a
		// diagonal step shows the north or south cells.
		if(newY < GetY()) {
			SetFlipVertically(false);
			SetFrameSequence(MOVE_NORTH);
		} else if(newY > GetY()) {
			SetFlipVertically(false);
			SetFrameSequence(MOVE_SOUTH);
		} else if(newX < GetX()) {
			SetFlipVertically(false);
			SetFrameSequence(MOVE_WEST);
		} else if(newX > GetX()) {
			// SetFlipVertically ignores the request while frame 0 shows, so the sequence is set
			// first to show cell 15, then the flag is set and the sequence applied again so
			// SetFrame writes mirrored UVs.
			SetFrameSequence(MOVE_EAST);
			SetFlipVertically(true);
			SetFrameSequence(MOVE_EAST);		// flip vertically
		}			
	}

	public void MoveAlongPath(CoordList list, float speed, GUICallbackDelegate callbackDelegateMoved) {
		this.callbackDelegateMoved = callbackDelegateMoved;
		mMoveToSpeedPerTile = speed;
		mMoveToCoordList = list.Clone();
		// Each segment pops the next point from the stored list; MyUpdate starts the following
		// segment only after checking the list is not empty.
		ActivateNextMoveCoordinate();
	}
	
	private void ActivateNextMoveCoordinate() {
		Coord coord = mMoveToCoordList.PopFirst();
		MoveToXY(coord.GetX(), coord.GetY(), mMoveToSpeedPerTile);
	}
	
	/// <summary>
	/// Jumps to the last queued point, or to the current target when none remain, and stops; the
	/// moved callback is not called here.
	/// </summary>
	public void ExecuteActiveMovementImmediately() {
		if(mFlagMoveActive) {
			if(mMoveToCoordList.IsEmpty()) {
				SetXY(mMoveToXGrid, mMoveToYGrid);
			} else {
				SetXY(mMoveToCoordList.GetLast().GetX(), mMoveToCoordList.GetLast().GetY());
			}
			mMoveToCoordList.Clear();
			mFlagMoveActive = false;
			SetFlipVertically(false);
			SetFrameSequence(STAND);
		}
	}
	
	private void SetFrame(int frameNo) {
		mFrameNo = frameNo;
		frameNo++;
		// Frame numbers become a 1-based column and row, then the row is inverted because UV v
		// grows upward. Example with 4 columns and 4 rows: frame 5 gives column 2, row 2, then row
		// 3 from the bottom, so u spans 0.25 to 0.5 and v spans 0.5 to 0.75.
		int x = (frameNo-1)%frameColsCount+1;
		int y = (frameNo-1)/(frameColsCount)+1;
        y = frameRowsCount - y + 1;      
		// Every four-vertex quad gets the same cell; with the flag set, the left and right u
		// values trade places within each row.
		int quadCount = uv.GetLength(0) / 4;
		for(int i = 0; i < quadCount; i++) {
			if(flagFlippedVertically) {
				uv[i*4+1].Set((x-1)*uvWidth, (y-1)*uvHeight);		// left lower corner, 0, 0
				uv[i*4].Set(x*uvWidth, (y-1)*uvHeight);		// right lower corner, 1, 0
				uv[i*4+3].Set((x-1)*uvWidth, y*uvHeight);		// left upper corner, 0, 1
				uv[i*4+2].Set(x*uvWidth, y*uvHeight);
			} else {
				uv[i*4].Set((x-1)*uvWidth, (y-1)*uvHeight);		// left lower corner, 0, 0
				uv[i*4+1].Set(x*uvWidth, (y-1)*uvHeight);		// right lower corner, 1, 0
				uv[i*4+2].Set((x-1)*uvWidth, y*uvHeight);		// left upper corner, 0, 1
				uv[i*4+3].Set(x*uvWidth, y*uvHeight);
			}
		}
		mesh.uv = uv;
	}
	
	public void SetFrameSequence(int[] sequence) {
		mFrameNoMax = sequence.Length - 1;
		mFrameSequence = sequence;
		mFrameIndex = 0;
		// With random start enabled, every new sequence begins at a random index instead of 0.
		if(mFlagRandomFrameStart) {
			mFrameIndex = Randomizer.getInt(0, mFrameNoMax);
		}
		SetFrame(mFrameSequence[mFrameIndex]);
		mBackupFrameSequence = mFrameSequence;
	}
	
	public void SetFrameSequenceTemporary(int[] tmpFrameSequence, float frameSpeed, bool flipImageVertically) {
		mFlagTemporaryFrameSequenceInitiated = true;
		mFlagTemporaryFrameSequenceActive = true;
		// The flip state is saved, but the sequence to restore stays whatever SetFrameSequence
		// last set.
		mBackupFlipImageFlag = flagFlippedVertically;
		SetFlipVertically(flipImageVertically);
		mFrameNoMax = tmpFrameSequence.Length - 1;
		mFrameSequence = tmpFrameSequence;
		mFrameIndex = 0;
		SetFrame(mFrameSequence[mFrameIndex]);
		mFrameSpeed = frameSpeed;
	}
	
	protected void RemoveFrameSequenceTemporary() {
		SetFlipVertically(mBackupFlipImageFlag);
		mFlagTemporaryFrameSequenceActive = false;
		SetFrameSequence(mBackupFrameSequence);
		mFrameSpeed = mBackupFrameSpeed;
	}
	
	public void SetRandomStartFrame() {
		mFlagRandomFrameStart = true;
	}
	
	public void SetFrameSequenceSpeed(float seconds) {
		mFrameSpeed = seconds;
		mBackupFrameSpeed = mFrameSpeed;
	}
	
	public int GetFrameSequenceLength() {
		return mFrameSequence.Length;
	}
	
	public void SetFrameIndex(int index) {
		mFrameIndex = index;
	}
	
	public int GetFrame() {
		return mFrameNo;
	}

	/// <summary>
	/// The timer accumulates until it reaches mFrameSpeed and the following call advances one
	/// index, so at 0.35 seconds with 0.02-second ticks the frame changes about every 19th call.
	/// </summary>
	public bool NextFrame(float deltaTime) {
		frameCycleFinished = false;
		if(mTimeSinceLastFrameChange < mFrameSpeed) {
			mTimeSinceLastFrameChange += deltaTime;
			return frameCycleFinished;
		}
		mTimeSinceLastFrameChange = 0;
		if(mFrameIndex+1 > mFrameNoMax) {
			mFrameIndex = 0;
			frameCycleFinished = true;
		} else {
			mFrameIndex++;
		}
		SetFrame(mFrameSequence[mFrameIndex]);
		return frameCycleFinished;
	}
	
	public bool GetFrameCycleFinished() {
		return frameCycleFinished;
	}

	public void PrevFrame() {
		if(mFrameIndex == 0) {
			mFrameIndex = mFrameNoMax;
		} else {
			mFrameIndex--;
		}
		SetFrame(mFrameSequence[mFrameIndex]);
	}
	
	public void SetFlipVertically(bool flip) {
		// While frame 0 is shown the flag is forced off, whatever is requested.
		if(GetFrame() == 0) {
			flagFlippedVertically = false;
			return;
		}
		flagFlippedVertically = flip;
	}
	
	public void HalfStepTo(int gridX, int gridY) {
		// Calling with the sprite's own cell undoes the last offset, using the deltas stored by
		// the previous call.
		if(gridX == GetX() && gridY == GetY()) {
			SetToWorldSpaceXY(myTransform.position.x - deltaX, myTransform.position.y + deltaY);
			return;
		}
		// Steps with a horizontal part move a fifth of the frame width, pure vertical steps a
		// seventh; world y is subtracted because a larger grid y lies south.
		float d = frameWidth / 7;
	    deltaX = 0;
	    deltaY = 0;
		if(GetX() < gridX) {
			d = frameWidth / 5;
			deltaX = d;
		}
		if(GetX() > gridX) {
			d = frameWidth / 5;
			deltaX = -d;
		}
		if(GetY() < gridY) {
			deltaY = d;
		}
		if(GetY() > gridY) {
			deltaY = -d;
		}
		SetToWorldSpaceXY(myTransform.position.x + deltaX, myTransform.position.y - deltaY);
	}
	
	public void SetToWorldSpaceXY(float newWorldX, float newWorldY) {
		mMoveToWorld.Set(newWorldX, newWorldY, myTransform.position.z);
		myTransform.position = mMoveToWorld;
	}
	
	public void SetTileGrid(TileGrid newTileGrid) {
		tileGrid = newTileGrid;
	}
	
	public bool IsBusy() {
		return mFlagMoveActive;
	}
	
	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}
	
	public void SetInvisible(bool flag) {
		MeshRenderer renderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		if(flag) {
			renderer.renderer.enabled = false;
		} else {
			renderer.renderer.enabled = true;
		}
	}
	
	public void Destroy() {
		Destroy(gameObject.GetComponent<MeshFilter>().mesh);
		Destroy(gameObject);
	}
}
