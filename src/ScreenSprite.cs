/*
 * Draws a sprite-sheet frame as a quad placed in screen fractions, sized from the texture's pixel
 * size relative to the screen. Init measures the camera's visible world area, computes the frame
 * size from the material texture and the registry scale, then builds a mesh of one or more tiled
 * quads and shows frame 0. SetPosition turns screen fractions into world coordinates for the
 * quad's top-left corner, and the hit tests use that corner to check touches. FixedUpdate advances
 * sequences with more than one entry, and the fill-rate setters shrink the first quad and crop its
 * UVs to match.
 */
using UnityEngine;

public class ScreenSprite : MonoBehaviour {
	/// <summary>
	/// An extra size multiplier; it must be set before Init, where frameWidth and frameHeight are
	/// computed.
	/// </summary>
	public float scale = 1; // custom scale
	
	/// <summary>
	/// The fraction of the frame, 0 to 1, that stays visible on each axis; SetFrame uses these to
	/// crop the UVs.
	/// </summary>
	private float fillRateVertically = 1.0f;
	private float fillRateHorizontally = 1.0f;
	
	private Vector2[] uv;
	
	private float uvWidth;
	private float uvHeight;
	
	private int frameColsCount;
	private int frameRowsCount;
	
	private float frameWidth;
	private float frameHeight;
	
	private Mesh mesh;
	private Vector3[] vertices;
	
	protected int mFrameNo;
	protected int mFrameNoMax;
	protected int[] mFrameSequence;
	protected int mFrameIndex;
	
	protected bool mFlagRandomFrameStart;
	
	protected float mFrameSpeed;
	protected float mTimeSinceLastFrameChange;
	
	protected bool flagFlippedVertically;
	
	protected bool frameCycleFinished;
	
	protected Camera usedCamera;
	protected Transform usedCameraTransform;
	/// <summary>
	/// The visible height and width of the camera view in world units, filled by Init.
	/// </summary>
	protected float screenHeightWorld;
	protected float screenWidthWorld;
	
	/// <summary>
	/// The last position passed to SetPosition, in screen fractions.
	/// </summary>
	protected float screenX;
	protected float screenY;
	
	protected Transform myTransform;

	/// <summary>
	/// Extra copies of the quad to the right and below; SetTiling must run before Init, since
	/// CreateMesh reads these.
	/// </summary>
	private int repeatX;
	private int repeatY;
	
	protected SystemRegistry mReg;

	public void SetTiling (int _repeatX, int _repeatY)
	{
		repeatX = _repeatX;
		repeatY = _repeatY;
	}
	
	public void Init (SystemRegistry reg, Camera theCamera, int frameCols, int frameRows)
	{
		mReg = reg;
		
		myTransform = transform;
		
		this.usedCamera = theCamera;
		this.usedCameraTransform = usedCamera.transform;
		
		// An orthographic view is twice orthographicSize high, and the width follows from the
		// screen's aspect ratio: a height of 10 on a 1024x768 screen gives about 13.33.
		if(this.usedCamera.isOrthoGraphic) {
			screenHeightWorld = this.usedCamera.orthographicSize * 2;
		} else {
			screenHeightWorld = XScreen.GetViewHeightWorldPoint(this.usedCamera);
		}
		
		screenWidthWorld = (float)Screen.width / 
							(float)Screen.height * screenHeightWorld;
		
		// get width and height from material texture
		MeshRenderer ren = (MeshRenderer)GetComponent (typeof(MeshRenderer));
		// Texture width and frame count are integers, so the division truncates before conversion.
		// Example: a 512-pixel texture with 4 columns gives 128 pixels, which is 0.125 of a
		// 1024-pixel screen, or about 1.67 world units at a width of 13.33, before the registry
		// and custom scales apply.
		float width = ren.sharedMaterial.mainTexture.width / frameCols;
		float height = ren.sharedMaterial.mainTexture.height / frameRows;
		
		float frameWidthPercent = width / Screen.width;
		float frameHeightPercent = height / Screen.height;
		
		frameWidth = frameWidthPercent * screenWidthWorld * reg.scaleX * this.scale;
		frameHeight = frameHeightPercent * screenHeightWorld * reg.scaleY * this.scale;
		
		this.frameColsCount = frameCols;
		this.frameRowsCount = frameRows;
		InitSprite ();
	}
	
	public void Init (SystemRegistry reg, Camera theCamera)
	{
		Init (reg, theCamera, 1, 1);
	}
	
	/// <summary>
	/// The material is assigned before Init because Init reads the size of its texture.
	/// </summary>
	public void Init (SystemRegistry reg, Camera theCamera, int frameCols, int frameRows, Material material)
	{
		if (material != null) {
			MeshRenderer ren = (MeshRenderer)GetComponent (typeof(MeshRenderer));
			ren.sharedMaterial = material;
		}
		
		Init (reg, theCamera, frameCols, frameRows);
	}
	
	public void ChangeMaterial (Material material)
	{
		if (material != null) {
			MeshRenderer ren = (MeshRenderer)GetComponent (typeof(MeshRenderer));
			ren.sharedMaterial = material;
		}
	}
	
	/// <summary>
	/// x and y are screen fractions measured from the top-left: x=0 maps to -W/2, x=1 to +W/2, y=0
	/// to +H/2 and y=1 to -H/2. The mesh extends right and down from its origin, so this places the
	/// quad's top-left corner.
	/// </summary>
	public virtual void SetPosition (float x, float y, float z)
	{
		screenX = x;
		screenY = y;
		myTransform.position = new Vector3 (
			-screenWidthWorld / 2 + x * screenWidthWorld,
			screenHeightWorld / 2 - y * screenHeightWorld,
			z);
	}

	/// <summary>
	/// Same as SetPosition (x, y, z), keeping the current z.
	/// </summary>
	public void SetPosition (float x, float y)
	{
		SetPosition (x, y, myTransform.position.z);
	}
	
	public float GetX ()
	{
		return screenX;
	}
	
	public float GetY ()
	{
		return screenY;
	}
	
	/// <summary>
	/// Returns the x fraction that centres the frame: a frame 0.2 of the screen wide gives 0.4.
	/// </summary>
	public float GetCenterX ()
	{
		return (screenWidthWorld / 2 - frameWidth / 2) / screenWidthWorld;
	}
	
	public float GetCenterY ()
	{
		return (screenHeightWorld / 2 - frameHeight / 2) / screenHeightWorld;
	}
	
	public float GetWidthInScreenSpace ()
	{
		return (this.frameWidth / screenWidthWorld);
	}
	
	public float GetHeightInScreenSpace ()
	{
		return (this.frameHeight / screenHeightWorld);
	}
	
	public float GetWidthInWorldSpace ()
	{
		return (this.frameWidth);
	}
	
	public float GetHeightInWorldSpace ()
	{
		return (this.frameHeight);
	}
	
	/// <summary>
	/// The quad spans from the transform frameWidth to the right and frameHeight downward, and the
	/// test checks that rectangle. Only the active-in-hierarchy state is checked, so a sprite
	/// hidden with SetInvisible still reports hits.
	/// </summary>
	public bool HitTest (Vector3 screenPosition)
	{
		if(!gameObject.activeInHierarchy) {
			// not active, no hit
			return false;
		}
		
		screenPosition.z = usedCameraTransform.position.z;
		Vector3 touchPos = usedCamera.ScreenToWorldPoint (screenPosition);
		if (touchPos.x >= myTransform.position.x && 
			touchPos.x <= myTransform.position.x + this.frameWidth) {
			// hit possible
			if (touchPos.y >= myTransform.position.y - this.frameHeight && 
				touchPos.y <= myTransform.position.y) {
				// hit
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The margin is a fraction of the frame size added on every side: 0.1 on a frame 2 units wide
	/// accepts 0.2 beyond both the left and right edges.
	/// </summary>
	public bool HitTest (Vector3 screenPosition, float accecptOutsideOfBoundariesPercent)
	{
		if(!gameObject.activeInHierarchy) {
			// not active, no hit
			return false;
		}
		
		screenPosition.z = usedCameraTransform.position.z;
		Vector3 touchPos = usedCamera.ScreenToWorldPoint (screenPosition);
		if (touchPos.x >= myTransform.position.x - accecptOutsideOfBoundariesPercent * this.frameWidth && 
			touchPos.x <= myTransform.position.x + this.frameWidth + accecptOutsideOfBoundariesPercent * this.frameWidth) {
			// hit possible
			if (touchPos.y >= myTransform.position.y - this.frameHeight - accecptOutsideOfBoundariesPercent * this.frameHeight && 
				touchPos.y <= myTransform.position.y + accecptOutsideOfBoundariesPercent * this.frameHeight) {
				// hit
				return true;
			} 
		}
		
		return false;
	}
	
	public bool HitTest (Vector3 screenPosition, float accecptOutsideOfBoundariesPercentX, float accecptOutsideOfBoundariesPercentY)
	{
		if(!gameObject.activeInHierarchy) {
			// not active, no hit
			return false;
		}
		
		screenPosition.z = usedCameraTransform.position.z;
		Vector3 touchPos = usedCamera.ScreenToWorldPoint (screenPosition);

		if (touchPos.x >= myTransform.position.x - accecptOutsideOfBoundariesPercentX * this.frameWidth && 
			touchPos.x <= myTransform.position.x + this.frameWidth + accecptOutsideOfBoundariesPercentX * this.frameWidth) {
			// hit possible
			if (touchPos.y >= myTransform.position.y - this.frameHeight - accecptOutsideOfBoundariesPercentY * this.frameHeight && 
				touchPos.y <= myTransform.position.y + accecptOutsideOfBoundariesPercentY * this.frameHeight) {
				// hit
				return true;
			} 
		}		
		return false;
	}
	
	/// <summary>
	/// Works like the two-margin test but has no right-hand limit: any x at or beyond the left edge
	/// minus its margin counts.
	/// </summary>
	public bool HitTestRightAll (Vector3 screenPosition, float accecptOutsideOfBoundariesPercentX, float accecptOutsideOfBoundariesPercentY)
	{
		if(!gameObject.activeInHierarchy) {
			// not active, no hit
			return false;
		}
		
		screenPosition.z = usedCameraTransform.position.z;
		Vector3 touchPos = usedCamera.ScreenToWorldPoint (screenPosition);

		if (touchPos.x >= myTransform.position.x - accecptOutsideOfBoundariesPercentX * this.frameWidth) {
			// hit possible
			if (touchPos.y >= myTransform.position.y - this.frameHeight - accecptOutsideOfBoundariesPercentY * this.frameHeight && 
				touchPos.y <= myTransform.position.y + accecptOutsideOfBoundariesPercentY * this.frameHeight) {
				// hit
				return true;
			} 
		}		
		return false;
	}
	
	/// <summary>
	/// A single-entry sequence has mFrameNoMax 0 and is never stepped. Inside FixedUpdate,
	/// Time.deltaTime reports the fixed timestep.
	/// </summary>
	void FixedUpdate () {
		if (mFrameNoMax != 0) {
			NextFrame (Time.deltaTime);
		}
	}
	
	void Update() {
		MyUpdate();
	}
	
	/// <summary>
	/// A per-frame hook for subclasses, called from Update.
	/// </summary>
	public virtual void MyUpdate () {
	}
	
	private void InitSprite() {
		
		MeshFilter filter = (MeshFilter) GetComponent(typeof(MeshFilter));
		filter.mesh = mesh;
		
		this.uvWidth = 1.0f / this.frameColsCount;
		this.uvHeight = 1.0f / this.frameRowsCount;
		
		CreateMesh();
		
		// anim init
		mFrameNo = 0;
		
		mFrameNoMax = 0;
		mFrameIndex = 0;
		int[] seq = {0};
		SetFrameSequence(seq);
		// set default speed
		if(mFrameSpeed == 0) {
			mFrameSpeed = 0.35f;
			// arbitrary
		}
		mTimeSinceLastFrameChange = 0;
	}
	
	/// <summary>
	/// Quads are laid out column by column. With repeatX 2 and repeatY 1 there are 6 quads, 24
	/// vertices and 36 triangle indices. Quad n uses vertices 4n to 4n+3, in the order bottom-left,
	/// bottom-right, top-left, top-right. Every quad later gets the same UVs, so the frame repeats.
	/// </summary>
	private void CreateMesh() {
		// get mesh filter
		MeshFilter filter = (MeshFilter) GetComponent(typeof(MeshFilter));
		
		mesh = new Mesh ();
		filter.mesh = mesh;
		
		// one quad per tile
		int cnt = (repeatX+1)*(repeatY+1);
		
		this.vertices = new Vector3[4 * cnt];
		int[] tri = new int[6 * cnt];
		Vector3[] normals = new Vector3[4 * cnt];
		this.uv = new Vector2[4 * cnt];
		
		int cntNow = 0;
		for(int x=0; x<=repeatX;x++) {
			for(int y=0;y<=repeatY;y++) {
				// set vertices
				vertices[cntNow*4] = new Vector3 (
					  frameWidth*x
					, -frameHeight * (y+1)
					, 0);
				vertices[cntNow*4+1] = new Vector3 (
					  frameWidth*(x+1)
					, -frameHeight *  (y+1)
					, 0);
				vertices[cntNow*4+2] = new Vector3 (
					  frameWidth*x
					, -frameHeight * y
					, 0);
				vertices[cntNow*4+3] = new Vector3 (
					  frameWidth*(x+1)
					, -frameHeight * y
					, 0);
				tri[6*cntNow] = 		cntNow*4;
				tri[6*cntNow+1] = 		cntNow*4+2;
				tri[6*cntNow+2] = 		cntNow*4+1;
				 
				tri[6*cntNow+3] = 		cntNow*4+2;
				tri[6*cntNow+4] = 		cntNow*4+3;
				tri[6*cntNow+5] = 		cntNow*4+1;
				 
				normals[cntNow*4] = Vector3.back;
				normals[cntNow*4+1] = Vector3.back;
				normals[cntNow*4+2] = Vector3.back;
				normals[cntNow*4+3] = Vector3.back;
				 
				for (int i=0; i<4; i++) {
					uv[cntNow*4+i] = new Vector2 ();
				}		
				
				cntNow++;
			}
		}
		
		mesh.vertices = vertices;
			
		mesh.triangles = tri;
		
		mesh.normals = normals;
		
		mesh.uv = uv;
	}
	
	/// <summary>
	/// Rewrites only the first quad's corners, keeping the left edge and scaling the width by
	/// fillRate, so 0.5 halves it. SetFrame then crops the u range by the same fraction, so the
	/// texture is cut rather than squeezed.
	/// </summary>
	public void SetFillRateHorizontally (float fillRate)
	{
		vertices[0] = new Vector3 (0, -frameHeight, 0);
		vertices[1] = new Vector3 (frameWidth*fillRate, -frameHeight, 0);
		vertices[2] = new Vector3 (0, 0, 0);
		vertices[3] = new Vector3 (frameWidth*fillRate, 0, 0);
		
		mesh.vertices = vertices;
		
		fillRateHorizontally = fillRate;
		
		SetFrame (GetFrame ());
	}
	
	/// <summary>
	/// Keeps the top edge, moves the bottom edge up to fillRate of the frame height and uses the
	/// full width; SetFrame crops the v range to match.
	/// </summary>
	public void SetFillRateVertically (float fillRate)
	{
		vertices[0] = new Vector3 (0, -frameHeight*fillRate, 0);
		vertices[1] = new Vector3 (frameWidth, -frameHeight*fillRate, 0);
		vertices[2] = new Vector3 (0, 0, 0);
		vertices[3] = new Vector3 (frameWidth, 0, 0);
		
		mesh.vertices = vertices;
		
		fillRateVertically = fillRate;
		
		SetFrame (GetFrame ());
	}
	
	/// <summary>
	/// Frames count left to right with the top row first, and rows are inverted because v grows
	/// upward. Example with 4 columns and 2 rows: frame 1 is col 2 and row 1, inverted to row 2, so
	/// at full fill u runs 0.25 to 0.5 and v runs 0.5 to 1.
	/// </summary>
	private void SetFrame(int frameNo) {
		this.mFrameNo = frameNo;
		
		frameNo += 1;
		int col = (frameNo - 1) % this.frameColsCount + 1;
		
		int row = (frameNo - 1) / this.frameColsCount + 1;
		// now the idea is to count backwards: bottom first up
		row = this.frameRowsCount - row + 1;
		
		// number of rectangle quads
		int cnt = this.uv.GetLength(0) / 4;
		for(int i=0; i < cnt; i++) {
			// fillRate values cut the UVs to match the shrunk quad: the bottom edge moves up by (1
			// - vertical fill) of a frame, the right edge moves left by (1 - horizontal fill).
			if (flagFlippedVertically) {
				// Flipping swaps the u values of the left and right vertices, which mirrors the
				// image.
				uv[i*4+1].Set ((col-1) * this.uvWidth , 
							(row - fillRateVertically) * this.uvHeight);
				uv[i*4].Set ((col - 1 + fillRateHorizontally) * this.uvWidth , 
							(row- fillRateVertically) * this.uvHeight);
				uv[i*4+3].Set ((col-1) * this.uvWidth , 
							(row) * this.uvHeight);
				uv[i*4+2].Set ((col - 1 + fillRateHorizontally) * this.uvWidth , 
							(row) * this.uvHeight);
				
			} else {
				uv [i * 4].Set ((col - 1) * this.uvWidth, 
							(row - fillRateVertically) * this.uvHeight);
				uv [i * 4 + 1].Set ((col - 1 + fillRateHorizontally) * this.uvWidth, 
							(row- fillRateVertically) * this.uvHeight);
				uv [i * 4 + 2].Set ((col - 1) * this.uvWidth, 
							(row) * this.uvHeight);
				uv [i * 4 + 3].Set ((col - 1 + fillRateHorizontally) * this.uvWidth, 
							(row) * this.uvHeight);
			}
			
		}
			
		mesh.uv = uv;
	}
	
	/// <summary>
	/// Stores the array itself, resets the timer and shows the first entry.
	/// </summary>
	public void SetFrameSequence(int[] sequence) {
		mFrameNoMax = sequence.Length - 1;
		mFrameSequence = sequence;
		mFrameIndex = 0;
		mTimeSinceLastFrameChange = 0;

		SetFrame(mFrameSequence[mFrameIndex]);
	}
	
	/// <summary>
	/// Writes into the stored array, which is the same array the caller passed to SetFrameSequence,
	/// and shows that frame at once whatever the current index is.
	/// </summary>
	public void ReplaceFirstFrame (int frame)
	{
		mFrameSequence[0] = frame;
		SetFrame (frame);
	}
	
	public void SetRandomStartFrame() {
		mFlagRandomFrameStart = true;
	}
	
	public void SetFrameSequenceSpeed(float seconds) {
		mFrameSpeed = seconds;
	}
	
	public int GetFrameSequenceLength() {
		return this.mFrameSequence.Length;
	}
	
	public int[] GetFrameSequence() {
		return mFrameSequence;
	}
	
	/// <summary>
	/// Only stores the index; NextFrame or PrevFrame step from it.
	/// </summary>
	public void SetFrameIndex(int index) {
		mFrameIndex = index;
	}
	
	public int GetFrame() {
		return this.mFrameNo;
	}

	/// <summary>
	/// Waits until the timer reaches mFrameSpeed and advances on the following call; it returns
	/// true only when the index wraps to 0.
	/// </summary>
	public bool NextFrame(float deltaTime) {
		frameCycleFinished = false;
		
		// speed control
		if(mTimeSinceLastFrameChange < mFrameSpeed) {
			// wait for next change
			mTimeSinceLastFrameChange += deltaTime;
			return frameCycleFinished;
		}
		
		// change and re-init timer
		mTimeSinceLastFrameChange = 0;
		
		if(mFrameIndex+1 > mFrameNoMax) {
			mFrameIndex = 0;
			frameCycleFinished = true;
		} else {
			mFrameIndex+=1;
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
			mFrameIndex-=1;
		}
		
		SetFrame(mFrameSequence[mFrameIndex]);
	}
	
	/// <summary>
	/// Takes effect at the next SetFrame.
	/// </summary>
	public void SetFlipVertically( bool flip ) {
		this.flagFlippedVertically = flip;
	}

	public void SetActive (bool flag)
	{
		gameObject.SetActive (flag);
	}
	
	/// <summary>
	/// Only rendering is turned off; the object stays active, so animation continues and the hit
	/// tests still succeed.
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
	/// Uses separate try blocks, so a failure while destroying the mesh still lets the game object
	/// be destroyed.
	/// </summary>
	public void Destroy ()
	{
		try {
			Destroy (((MeshFilter)gameObject.GetComponent (typeof(MeshFilter))).mesh);
		} catch {
			// fail
		}
		try {
			Destroy (gameObject);
		} catch {
			// fail
		}
	}
}
