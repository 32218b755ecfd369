/*
 * Floats a coloured text label from the centre of a tile toward the row above over a set number of
 * seconds, then reports itself no longer busy. Init sets the registry, scale, text, colour and
 * sound. SetXYAndSpeed works out the start and end world points and resets the timer, and Unity's
 * per-frame Update moves the label by linear interpolation.
 */
using UnityEngine;

public class EffectScrollingText : FontHP, Effect {
    private string soundId;
    private bool isBusy;
    private float mTimeElapsedSinceMoveActivation;
    private Char originator;
    Vector3 mFromWorld = new Vector3();
    Vector3 mMoveToWorld = new Vector3();
    Vector3 myLerpVector = new Vector3();
    /// <summary>
    /// This is the length of the move in seconds: Update divides the elapsed time by it, so a value
    /// of 0.7 keeps the effect busy for 0.7 seconds.
    /// </summary>
    float mMoveToSpeed = 0.1f;
    private Coord targetPos = new Coord();
    
    public EffectScrollingText() {}
    
    public void Init(SystemRegistry reg, Char originator, string text, int color, byte soundId) {
        mReg = reg;
        this.originator = originator;
        scale = 0.013f;
        Init(reg);
        SetText(text);
        SetColorMaterial(color);
        isBusy = true;
        // Sound
        try {
            mReg.mgrSound.PlaySound(soundId);
        } catch {}
    }
    
    void Update() {
        mTimeElapsedSinceMoveActivation += Time.deltaTime;
        transform.position = MyLerp(mFromWorld, mMoveToWorld, mTimeElapsedSinceMoveActivation / mMoveToSpeed);
        
        if (mTimeElapsedSinceMoveActivation >= mMoveToSpeed) {
            isBusy = false;
        }
    }
    
    public void SetXYAndSpeed(int x, int y, float speed)
    {
        targetPos.Set(x, y);
        mMoveToSpeed = speed;
        mFromWorld.Set(mReg.tileGrid.GetWorldX(x), mReg.tileGrid.GetWorldY(y), transform.position.z);
        // Width of one tile in world units, taken as the gap between neighbouring columns. The
        // start is shifted right by half the space the text leaves; example: a tile 1.0 wide and
        // text 0.4 wide give an offset of 0.3.
        float diff = mReg.tileGrid.GetWorldX(x) - mReg.tileGrid.GetWorldX(x - 1);
        // move text to the center
        mFromWorld.x = mFromWorld.x + (diff - GetTextWidthInWorldSpace()) / 2;
        
        
        // slightly elevate in Y axis
        mMoveToWorld.Set(mFromWorld.x
                        ,mReg.tileGrid.GetWorldY(y-1) - (mReg.tileGrid.GetWorldY(y-1) - mReg.tileGrid.GetWorldY(y)) * 0.2f
                        , transform.position.z);
        // The end Y works out to 0.8·Y(y−1) + 0.2·Y(y), four fifths of the way to the row above.
        // Resetting the timer here restarts the move even in mid-flight.
        mTimeElapsedSinceMoveActivation = 0f;
        transform.position = mFromWorld;
    }
    
    public bool IsBusy() {
        return isBusy;
    }
    
    public void Discard() {
        Destroy();
    }
    
    /// <summary>
    /// Reuses one field vector and keeps the start z. Vector3 is a struct, so each caller receives
    /// a copy.
    /// </summary>
    private Vector3 MyLerp(Vector3 from, Vector3 to, float t) {
        myLerpVector.Set(
            from.x * (1.0f - t) + to.x * t,
            from.y * (1.0f - t) + to.y * t,
            from.z);
        return myLerpVector;
    }
    
    public Char GetOriginator() {
        return originator;
    }
    
    public Coord GetTargetPos() {
        return targetPos;
    }
}
