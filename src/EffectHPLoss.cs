/*
 * Shows a lost-hit-point number that floats up from a tile. Init sets the text, size and font
 * colour. SetXYAndSpeed fixes the start and end world positions and the duration. Update moves the
 * text between them each frame, then clears busy once the duration has passed.
 */
using UnityEngine;

public class EffectHPLoss : FontHP, Effect
{
    private bool isBusy = false;
	private int hpLoss = 0;
	private Vector3 mFromWorld = new Vector3();
	private Vector3 mMoveToWorld = new Vector3();
	private Vector3 myLerpVector = new Vector3();
	private float mMoveToSpeed = 0f;
	private float mTimeElapsedSinceMoveActivation = 0f;
	private Coord targetPos = new Coord();
	private Char originator;

	public EffectHPLoss() : base()
	{
	}

	public void Init(SystemRegistry reg, Char originator, bool flagCritical, int lostHP)
	{
		int fontIndex = 0;
		// Critical hits use font material 2 and a slightly larger scale.
		if (flagCritical) fontIndex = 2;
		
		mReg = reg;
		this.originator = originator;
		if (flagCritical)
		{
			scale = 1.65f * 0.01f;
		}
		else
		{
			scale = 1.5f * 0.01f;
		}
		Init(reg);
		SetText(lostHP.ToString());
		SetColorMaterial(fontIndex);
		isBusy = true;
	}

	void Update ()
	{
		mTimeElapsedSinceMoveActivation += Time.deltaTime;
		// Progress is elapsed time over the duration: with speed 0.5, after 0.25 seconds the text
		// is halfway.
		transform.position = MyLerp(mFromWorld, mMoveToWorld, mTimeElapsedSinceMoveActivation / mMoveToSpeed);
		if (mTimeElapsedSinceMoveActivation >= mMoveToSpeed)
		{
			isBusy = false;
		}
	}
	
	public void SetXYAndSpeed(int x, int y, float speed)
	{
		this.targetPos.Set(x, y);
		mMoveToSpeed = speed;
		mFromWorld.Set(mReg.tileGrid.GetWorldX(x), mReg.tileGrid.GetWorldY(y) + (0.1f * mReg.tileGrid.tileSize), transform.position.z);
		float tileWidth = mReg.tileGrid.tileSize;
		// Centres the text in its tile: a tile size of 1 and a text width of 0.4 shift x by 0.3.
		mFromWorld.x += (tileWidth - GetTextWidthInWorldSpace()) / 2f;
		// The end point is 20% of a row short of the row above: if row y-1 is at 2 and row y is at
		// 1, the end y is 2 - 0.2 = 1.8.
		mMoveToWorld.Set(mFromWorld.x, mReg.tileGrid.GetWorldY(y - 1) - ((mReg.tileGrid.GetWorldY(y - 1) - mReg.tileGrid.GetWorldY(y)) * 0.2f), transform.position.z);
		mTimeElapsedSinceMoveActivation = 0f;
		transform.position = mFromWorld;
	}
	
	public bool IsBusy()
	{
		return this.isBusy;
	}
	
	public void Discard()
	{
		this.Destroy();
	}
	
	public Char GetOriginator()
	{
		return this.originator;
	}

	public Coord GetTargetPos()
	{
		return this.targetPos;
	}
	
	private Vector3 MyLerp(Vector3 from, Vector3 to, float t)
	{
		// Only x and y are blended; z stays at the start value.
		myLerpVector.Set((from.x * (1f - t)) + (to.x * t), (from.y * (1f - t)) + (to.y * t), from.z);
		return myLerpVector;
	}
}
