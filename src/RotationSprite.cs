/*
 * Animates one tile-sized quad from a sprite sheet and moves it between cells of a TileGrid. Init
 * builds the quad mesh, sets the frame size to the grid's tile size and resets the animation and
 * movement state. FixedUpdate then drives MyUpdate, which advances the frame sequence through
 * NextFrame and SetFrame and moves the transform toward the current target. Moves come from
 * MoveToXY for one target or from MoveAlongPath for a queue of coordinates; each leg lasts the
 * per-tile time multiplied by the grid distance. A temporary frame sequence plays for one full
 * cycle, and then the stored sequence and speed come back.
 */
using UnityEngine;

public class RotationSprite : MonoBehaviour {
	
	/// <summary>
	/// A cached copy of the mesh UVs; SetFrame rewrites it in place and assigns it back to the
	/// mesh.
	/// </summary>
	private Vector2[] uv;
	
	private float uvWidth;
	private float uvHeight;
	
	/// <summary>
	/// The sprite sheet layout must be set before Init. InitSprite divides by both counts, and
	/// SetFrame takes an integer modulo by frameColsCount, which throws on zero.
	/// </summary>
	public int frameColsCount;
	public int frameRowsCount;
	
	/// <summary>
	/// Start applies this to the shared material, so it affects every renderer that shares that
	/// material.
	/// </summary>
	public int renderQueue = 0; // optional, 0 means not set
	
	private float frameWidth; // equal to tileGrid.tileSize
	private float frameHeight;
	
	protected TileGrid tileGrid;
	
	private Mesh mesh;
	
	private Transform myTransform;
	
	/// <summary>
	/// The logical grid cell; during a move it still holds the start cell until the leg finishes.
	/// </summary>
	private Coord mPosGrid = new Coord ();
	
	/// <summary>
	/// Set by MoveToXY; it selects MyLerpArc instead of MyLerp, and queued legs of MoveAlongPath
	/// reuse it.
	/// </summary>
	private bool flagArc;
	
	protected int mMoveToXGrid;
	protected int mMoveToYGrid;
	protected float mMoveToSpeedPerTile;
	/// <summary>
	/// The total duration in seconds of the current leg, not a speed: the per-tile time multiplied
	/// by the grid distance.
	/// </summary>
	protected float mMoveToSpeed;
	/// <summary>
	/// Copied from signMemorized on each MoveToXY call; it decides which side the arc bulges
	/// toward.
	/// </summary>
	private float sign = 1f;
	protected Vector3 mMoveToWorld = new Vector3 ();
	/// <summary>
	/// The remaining path coordinates; MyUpdate pulls the next one when a leg ends.
	/// </summary>
	protected CoordList mMoveToCoordList = new CoordList ();
	protected bool mFlagMoveActive;
	protected float mTimeElapsedSinceMoveActivation;
	
	protected Vector3 mFromWorld = new Vector3 ();
	
	protected int mFrameNo;
	protected int mFrameNoMax;
	protected int[] mFrameSequence;
	protected int mFrameIndex;
	
	protected bool mFlagRandomFrameStart;
	
	protected float mFrameSpeed;
	protected float mTimeSinceLastFrameChange;
	
	/// <summary>
	/// Set when a temporary sequence starts; MyUpdate clears it once and zeroes the frame timer, so
	/// the first temporary frame gets a full frame interval.
	/// </summary>
	protected bool mFlagTemporaryFrameSequenceInitiated;
	protected bool mFlagTemporaryFrameSequenceActive;
	
	/// <summary>
	/// RemoveFrameSequenceTemporary restores this sequence and speed. SetFrameSequence and
	/// SetFrameSequenceSpeed keep them current, while SetFrameSequenceTemporary leaves them alone.
	/// </summary>
	protected int[] mBackupFrameSequence;
	protected float mBackupFrameSpeed;
	
	protected bool mBackupFlipImageFlag;
	protected bool flagFlippedVertically;
	
	/// <summary>
	/// The last half-step offset, kept so that HalfStepTo can undo it.
	/// </summary>
	private float deltaX;
	private float deltaY;
	
	private bool frameCycleFinished;
	
	/// <summary>
	/// This is static, so the arc direction alternates with every MoveToXY call on any instance,
	/// not per sprite.
	/// </summary>
	private static float signMemorized = 1;
	
	/// <summary>
	/// The order matters: the tile grid must be stored before the mesh is built, and the UV array
	/// cached before InitSprite calls SetFrame.
	/// </summary>
	public void Init (TileGrid theTileGrid)
	{
		myTransform = transform;
		
		InitTileGridRelatedSettings (theTileGrid);
		
		mesh = CreateSinglePositionMesh (theTileGrid);
		
		uv = mesh.uv;
		
		InitSprite ();
	}
	
	public void Init (TileGrid theTileGrid, Texture texture)
	{
		myTransform = transform;
		
		// A null texture leaves the renderer's material as it is.
		if (texture != null) {
			// set texture
			MeshRenderer ren = (MeshRenderer)GetComponent (typeof(MeshRenderer));
			ren.material.mainTexture = texture;
		}
		
		InitTileGridRelatedSettings (theTileGrid);
		
		mesh = CreateSinglePositionMesh (theTileGrid);
		
		uv = mesh.uv;
		
		InitSprite ();
	}
	
	/// <summary>
	/// Vertices 0 to 3 are the bottom-left, bottom-right, top-left and top-right corners of a
	/// tileSize square centred on the origin; SetFrame relies on this order. The UVs start at zero
	/// and the first SetFrame fills them.
	/// </summary>
	public static Mesh CreateSinglePositionMesh (TileGrid tileGrid)
	{
		float w, h;
		w = h = tileGrid.tileSize;
		
		Mesh mesh = new Mesh ();
		
		// quad
		mesh.vertices = new Vector3[] { 
			new Vector3 (-w / 2, -h / 2, 0), 
			new Vector3 (w / 2, -h / 2, 0), 
			new Vector3 (-w / 2, h / 2, 0), 
			new Vector3 (w / 2, h / 2, 0) 
		};
		
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		
		mesh.normals = new Vector3[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
		
		Vector2[] uv = new Vector2[4];
		for (int i = 0; i < uv.Length; i++) {
			uv [i] = new Vector2 ();
		}
		mesh.uv = uv;
		
		return mesh;
	}
	
	private void InitTileGridRelatedSettings (TileGrid theTileGrid)
	{
		this.tileGrid = theTileGrid;
		this.frameWidth = this.frameHeight = this.tileGrid.tileSize;
	}
	
	private void InitSprite ()
	{
		
		MeshFilter filter = (MeshFilter)GetComponent (typeof(MeshFilter));
		filter.mesh = mesh;
		
		// With 4 columns and 2 rows, each frame spans 0.25 by 0.5 in UV space.
		this.uvWidth = 1.0f / this.frameColsCount;
		this.uvHeight = 1.0f / this.frameRowsCount;
		
		SetFrame (0);
		
		// anim init
		mFrameNoMax = 0;
		mFrameIndex = 0;
		int[] seq = {0};
		SetFrameSequence (seq);
		// set default speed
		if (mFrameSpeed == 0) {
			mFrameSpeed = 0.35f;
			// arbitrary
		}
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
	
	void Start ()
	{
		if (renderQueue != 0) {
			MeshRenderer ren = (MeshRenderer)GetComponent (typeof(MeshRenderer));
			ren.renderer.sharedMaterial.renderQueue = renderQueue;
		}
	}
	
	void FixedUpdate ()
	{
		// Inside FixedUpdate, Time.deltaTime reports the fixed timestep, so animation and movement
		// advance at that rate.
		MyUpdate ();
	}
	
	public virtual void MyUpdate ()
	{
		
		if (mFlagTemporaryFrameSequenceInitiated) {
			// remain inactive until at least one cycle is finished
			mFlagTemporaryFrameSequenceInitiated = false;
			mTimeSinceLastFrameChange = 0;
		}
		
		
		// NextFrame returns true only when the index wraps back to 0, so a temporary sequence is
		// removed after its last frame has shown for one interval.
		if (NextFrame (Time.deltaTime)) {
			if (mFlagTemporaryFrameSequenceActive) {
				RemoveFrameSequenceTemporary ();
			}
		}
		
		
		if (!mFlagMoveActive)
			return;
		
		// t = elapsed / duration rises from 0 toward 1; on the last tick it can pass 1 slightly
		// before the snap below.
		mTimeElapsedSinceMoveActivation += Time.deltaTime;
		if (flagArc) {
			myTransform.position = MyLerpArc (
				mFromWorld, 
				mMoveToWorld, 
				mTimeElapsedSinceMoveActivation / mMoveToSpeed);
		} else {
			myTransform.position = MyLerp (
				mFromWorld, 
				mMoveToWorld, 
				mTimeElapsedSinceMoveActivation / mMoveToSpeed);
		}
		
		
		// When a leg is done, the grid position is committed first, because
		// ActivateNextMoveCoordinate and MoveToXY start the next leg from mPosGrid.
		if (mTimeElapsedSinceMoveActivation >= mMoveToSpeed) {
			
			mPosGrid.Set (mMoveToXGrid, mMoveToYGrid);
			
			// check if there are coordinates waiting
			if (mMoveToCoordList.IsEmpty ()) {
				mFlagMoveActive = false;
				// Snapping through SetXY removes any overshoot from t beyond 1 and any leftover
				// arc offset.
				SetXY (mMoveToXGrid, mMoveToYGrid);
				SetFlipVertically (false);
			} else {
				// get next coordinate
				ActivateNextMoveCoordinate ();
			}
		}
	}
	
	/// <summary>
	/// These are reused to avoid allocations; Vector3 is a struct, so callers receive copies.
	/// </summary>
	protected Vector3 myLerpVector = new Vector3 ();
	protected Vector3 worldPos = new Vector3 ();
	
	private Vector3 MyLerp (
		Vector3 from, 
		Vector3 to, 
		float t) 
	{
		// Blends x and y linearly; z is kept from the start position.
		myLerpVector.Set (
			from.x * (1.0f - t) + to.x * t,
			from.y * (1.0f - t) + to.y * t,
			from.z);
		return myLerpVector;
	}
	
	private Vector3 MyLerpArc (
		Vector3 from, 
		Vector3 to, 
		float t) 
	{
		// Adds sin(pi*t)*0.35*sign to both x and y. The offset is zero at both ends and largest at
		// t=0.5, where each axis moves by 0.35 world units when sign is 1.
		myLerpVector.Set (
			from.x * (1.0f - t) + to.x * t + 
				Mathf.Sin (t * 3.1415927f) * 0.35f * sign,
			from.y * (1.0f - t) + to.y * t + 
				Mathf.Sin (t * 3.1415927f) * 0.35f * sign,
			from.z);
		return myLerpVector;
	}
	
	public float GetWidth ()
	{
		return frameWidth;
	}
	
	public float GetHeight ()
	{
		return frameHeight;
	}
	
	public void SetXY (int gridX, int gridY)
	{
		mPosGrid.Set (gridX, gridY);
		
		// The quad is centred on its origin, so half the frame size is added to the tile corner
		// that the grid returns.
		worldPos.Set (tileGrid.GetWorldX (gridX) + GetWidth () / 2, tileGrid.GetWorldY (gridY) + GetHeight () / 2, myTransform.position.z);
			
		myTransform.position = worldPos;
	}
	
	public void SetXY (Coord pos)
	{
		mPosGrid.Set (pos.GetX (), pos.GetY ());
		
		worldPos.Set (tileGrid.GetWorldX (pos.GetX ()) + GetWidth () / 2, tileGrid.GetWorldY (pos.GetY ()) + GetHeight () / 2, myTransform.position.z);
			
		myTransform.position = worldPos;
	}
	
	public int GetX ()
	{
		return mPosGrid.GetX ();
	}
	
	public int GetY ()
	{
		return mPosGrid.GetY ();
	}
	
	public Coord GetXY ()
	{
		return mPosGrid;
	}
	
	public void MoveToXY (int newX, int newY, float speed, bool flagArc)
	{
		// The flagArc and sign changes take effect even if the early return below triggers.
		this.flagArc = flagArc;
		
		signMemorized *= -1;
		
		sign = signMemorized;
		
		if (newX == mPosGrid.GetX () && newY == mPosGrid.GetY ())
			return;
		
		// set target
		float spaceHifter = GetHeight () / 2;
		// The start point is normally the centre of the current tile. When the move stays in the
		// same column toward a smaller y, the start is raised by a full tile height instead of
		// half.
		if (mPosGrid.GetX () == newX && newY < mPosGrid.GetY ()) {
			// same column, moving up
			spaceHifter = GetHeight ();
		}
		mFromWorld.Set (
			tileGrid.GetWorldX (mPosGrid.GetX ()) + GetWidth () / 2, 
			tileGrid.GetWorldY (mPosGrid.GetY ()) + spaceHifter, 
			myTransform.position.z);
		
		mMoveToXGrid = newX;
		mMoveToYGrid = newY;
		mMoveToWorld.Set (tileGrid.GetWorldX (newX) + GetWidth () / 2, tileGrid.GetWorldY (newY) + GetHeight () / 2, myTransform.position.z);
		
		mMoveToSpeedPerTile = speed;
		// Example: 0.2 seconds per tile over a distance of 3 gives a leg of 0.6 seconds.
		mMoveToSpeed = mMoveToSpeedPerTile * 
				mPosGrid.GetDistance (newX, newY);
		mTimeElapsedSinceMoveActivation = 0;
		mFlagMoveActive = true;
		
	}
	
	/// <summary>
	/// Vector3.Angle gives the unsigned angle, 0 to 180, between up and the direction to the
	/// target. Targets with a larger grid x use 360 minus that angle, so 90 becomes 270 and the two
	/// sides of the vertical get distinct z rotations.
	/// </summary>
	public void SetRotationTowardsXY (int posX, int posY)
	{
		Vector3 fromWorld = new Vector3 (
			tileGrid.GetWorldX (mPosGrid.GetX ()), 
			tileGrid.GetWorldY (mPosGrid.GetY ()) , 
			myTransform.position.z);
		
		Vector3 toWorld = new Vector3 (
			tileGrid.GetWorldX (posX), 
			tileGrid.GetWorldY (posY), 
			myTransform.position.z);
		
		Vector3 vecFa = new Vector3 (
			toWorld.x - fromWorld.x, 
			toWorld.y - fromWorld.y, 0);
		
		float rotation = Vector3.Angle (new Vector3 (0, 1, 0), vecFa);
		
		if (posX > mPosGrid.GetX ()) {
			// mirror case
			rotation = 360 - rotation;
		}
		
		myTransform.localEulerAngles = new Vector3 (0, 0, rotation);
	}
	
	/// <summary>
	/// The speed is stored first because ActivateNextMoveCoordinate passes mMoveToSpeedPerTile on;
	/// popping works on the clone.
	/// </summary>
	public void MoveAlongPath (CoordList list, float speed)
	{
		this.mMoveToSpeedPerTile = speed;
		this.mMoveToCoordList = list.Clone ();
		ActivateNextMoveCoordinate ();
	}
	
	private void ActivateNextMoveCoordinate ()
	{
		// Skips coordinates equal to the current cell but keeps the final one when the list runs
		// out, so a matching entry only reaches MoveToXY when it is the last.
		Coord c = mMoveToCoordList.PopFirst ();
		while (c.GetX () == mPosGrid.GetX () && c.GetY () == mPosGrid.GetY () && !mMoveToCoordList.IsEmpty ()) {
			c = mMoveToCoordList.PopFirst ();
		}
		MoveToXY (c.GetX (), c.GetY (), mMoveToSpeedPerTile, this.flagArc);
	}
	
	/// <summary>
	/// Jumps to where the active move would end, either the current leg's target or the path's last
	/// coordinate, and drops the rest of the queue.
	/// </summary>
	public void ExecuteActiveMovementImmediately ()
	{
		if (mFlagMoveActive) {
			
			if (mMoveToCoordList.IsEmpty ()) {
				// move to final position
				SetXY (mMoveToXGrid, mMoveToYGrid);
			} else {
				// move to last coordinate
				SetXY (mMoveToCoordList.GetLast ().GetX (), mMoveToCoordList.GetLast ().GetY ());
				mMoveToCoordList.Clear ();
			}
			
			mFlagMoveActive = false;
			SetFlipVertically (false);
		}
	}
	
	/// <summary>
	/// Frames count left to right with the top row first, while UV v grows upward, hence the row
	/// inversion. Example with 4 columns and 2 rows: frame 5 gives col 2 and row 2, inverted to row
	/// 1, so u runs 0.25 to 0.5 and v runs 0 to 0.5. Frame 0 gives v from 0.5 to 1.
	/// </summary>
	private void SetFrame (int frameNo)
	{
		this.mFrameNo = frameNo;
		
		frameNo += 1;
		int col = (frameNo - 1) % frameColsCount + 1;
		int row = (frameNo - 1) / frameColsCount + 1;
		// now the idea is to count backwards: bottom first up
		row = this.frameRowsCount - row + 1;
		
		int cnt = this.uv.GetLength (0) / 4;
		for (int i = 0; i < cnt; i++) {
		
			// Flipping swaps the u values between the left and right vertices, which mirrors the
			// image across its vertical centre line.
			if (flagFlippedVertically) {
				uv [i * 4 + 1].Set ((col - 1) * this.uvWidth, 
							(row - 1) * this.uvHeight);
				uv [i * 4].Set ((col) * this.uvWidth, 
							(row - 1) * this.uvHeight);
				uv [i * 4 + 3].Set ((col - 1) * this.uvWidth, 
							(row) * this.uvHeight);
				uv [i * 4 + 2].Set ((col) * this.uvWidth, 
							(row) * this.uvHeight);
				
			} else {
				uv [i * 4].Set ((col - 1) * this.uvWidth, 
							(row - 1) * this.uvHeight);
				uv [i * 4 + 1].Set ((col) * this.uvWidth, 
							(row - 1) * this.uvHeight);
				uv [i * 4 + 2].Set ((col - 1) * this.uvWidth, 
							(row) * this.uvHeight);
				uv [i * 4 + 3].Set ((col) * this.uvWidth, 
							(row) * this.uvHeight);
			}
			
		}
			
		mesh.uv = uv;
	}
	
	/// <summary>
	/// The array is stored, not copied, and it also becomes the backup that is restored after a
	/// temporary sequence.
	/// </summary>
	public void SetFrameSequence (int[] sequence)
	{
		mFrameNoMax = sequence.Length - 1;
		mFrameSequence = sequence;
		mFrameIndex = 0;
		if (mFlagRandomFrameStart) {
			mFrameIndex = Randomizer.getInt (0, mFrameNoMax);
		}
		SetFrame (mFrameSequence [mFrameIndex]);
		
		mBackupFrameSequence = mFrameSequence;
	}
	
	/// <summary>
	/// Does not update the backup sequence or speed, so RemoveFrameSequenceTemporary can return to
	/// the ones in use before this call.
	/// </summary>
	public void SetFrameSequenceTemporary (int[] tmpFrameSequence, float frameSpeed, bool flipImageVertically)
	{
		mFlagTemporaryFrameSequenceInitiated = true;
		mFlagTemporaryFrameSequenceActive = true;
		
		SetFlipVertically (flipImageVertically);
		
		mFrameNoMax = tmpFrameSequence.Length - 1;
		mFrameSequence = tmpFrameSequence;
		mFrameIndex = 0;
		SetFrame (mFrameSequence [mFrameIndex]);
		
		mFrameSpeed = frameSpeed;
		
	}
	
	protected void RemoveFrameSequenceTemporary ()
	{
		mFlagTemporaryFrameSequenceActive = false;
		SetFrameSequence (mBackupFrameSequence);
		mFrameSpeed = mBackupFrameSpeed;
		SetFlipVertically (mBackupFlipImageFlag);
	}
	
	public void SetRandomStartFrame ()
	{
		mFlagRandomFrameStart = true;
	}
	
	public void SetFrameSequenceSpeed (float seconds)
	{
		mFrameSpeed = seconds;
		mBackupFrameSpeed = mFrameSpeed;
	}
	
	public int GetFrameSequenceLength ()
	{
		return this.mFrameSequence.Length;
	}
	
	/// <summary>
	/// Only stores the index; the shown frame changes at the next NextFrame or PrevFrame, which
	/// step from it.
	/// </summary>
	public void SetFrameIndex (int index)
	{
		mFrameIndex = index;
	}
	
	public int GetFrame ()
	{
		return this.mFrameNo;
	}
	
	/// <summary>
	/// The timer must reach mFrameSpeed before the frame changes. With 0.35 s and 0.02 s steps it
	/// climbs to about 0.36 over 18 calls, and the 19th call advances the frame and resets the
	/// timer.
	/// </summary>
	public bool NextFrame (float deltaTime)
	{
		frameCycleFinished = false;
		
		// speed control
		if (mTimeSinceLastFrameChange < mFrameSpeed) {
			// wait for next change
			mTimeSinceLastFrameChange += deltaTime;
			return frameCycleFinished;
		}
		
		// change and re-init timer
		mTimeSinceLastFrameChange = 0;
		
		if (mFrameIndex + 1 > mFrameNoMax) {
			mFrameIndex = 0;
			frameCycleFinished = true;
		} else {
			mFrameIndex += 1;
		}
		
		SetFrame (mFrameSequence [mFrameIndex]);
		
		return frameCycleFinished;
	}
	
	public bool GetFrameCycleFinished ()
	{
		return frameCycleFinished;
	}
	
	/// <summary>
	/// Steps back one entry, wrapping from 0 to the last entry, and ignores the frame timer.
	/// </summary>
	public void PrevFrame ()
	{
		if (mFrameIndex == 0) {
			mFrameIndex = mFrameNoMax;
		} else {
			mFrameIndex -= 1;
		}
		
		SetFrame (mFrameSequence [mFrameIndex]);
	}
	
	/// <summary>
	/// Only stores the flag; the UVs follow at the next SetFrame.
	/// </summary>
	public void SetFlipVertically (bool flip)
	{
		this.flagFlippedVertically = flip;
		this.mBackupFlipImageFlag = flip;
	}
	
	/// <summary>
	/// Nudges the sprite one seventh of a frame toward a neighbouring cell without changing
	/// mPosGrid. Grid y is applied to world y with the opposite sign. Calling it with the current
	/// cell undoes the last nudge using the stored deltas.
	/// </summary>
	public void HalfStepTo (int gridX, int gridY)
	{
		if (gridX == GetX () && gridY == GetY ()) {
			// back on track
			SetToWorldSpaceXY (myTransform.position.x - deltaX, myTransform.position.y + deltaY);
		} else {
			float tileSizeInAnimSpace = this.frameWidth / 7;
			
			deltaX = 0;
			deltaY = 0;
			if (GetX () < gridX) {
				deltaX = tileSizeInAnimSpace;
			}
			
			if (GetX () > gridX) {
				deltaX = -tileSizeInAnimSpace;
			}
			
			if (GetY () < gridY) {
				deltaY = tileSizeInAnimSpace;
			}
			
			if (GetY () > gridY) {
				deltaY = -tileSizeInAnimSpace;
			}
			
			SetToWorldSpaceXY (myTransform.position.x + deltaX, myTransform.position.y - deltaY);
		}

		
	}
	
	/// <summary>
	/// Sets the world position directly and keeps z; mPosGrid is not changed.
	/// </summary>
	public void SetToWorldSpaceXY (float newWorldX, float newWorldY)
	{
		mMoveToWorld.Set (newWorldX, newWorldY, myTransform.position.z);
		myTransform.position = mMoveToWorld;
	}
	
	/// <summary>
	/// Does not rebuild the mesh or the frame size; those keep the previous grid's tile size.
	/// </summary>
	public void SetTileGrid (TileGrid newTileGrid)
	{
		this.tileGrid = newTileGrid;
	}
	
	public bool IsBusy ()
	{
		return mFlagMoveActive;
	}
	
	public void SetActive (bool flag)
	{
		gameObject.SetActive (flag);
	}
	
	/// <summary>
	/// Only rendering is disabled; the object stays active, so FixedUpdate keeps animating and
	/// moving it.
	/// </summary>
	public void SetInvisible (bool flag)
	{
		MeshRenderer ren = (MeshRenderer)GetComponent (typeof(MeshRenderer));
		if (flag) {
			ren.renderer.enabled = false;
		} else {
			ren.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Destroys the mesh instance first and then the game object; any exception is swallowed.
	/// </summary>
	public void Destroy ()
	{
		try {
			Destroy (((MeshFilter)gameObject.GetComponent (typeof(MeshFilter))).mesh);
			Destroy (gameObject);
		} catch {
			// ignore failures during destruction
		}
	}
}
