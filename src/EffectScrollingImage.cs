/// <summary>
/// Shows a frame from a tile-grid sheet that plays a sound when set up and glides from its tile to
/// the tile above. Init binds the registry and the material, SetXYAndSpeed places the sprite and
/// starts the one-tile move, and MyUpdate reports not busy once the grid sprite's move flag clears.
/// Any exception from PlaySound is caught and ignored.
/// </summary>
public class EffectScrollingImage : GridSprite, Effect  {
    private SystemRegistry mReg;
    private string soundId;
    private bool isBusy;
    private Char originator;
    
    public EffectScrollingImage() {}
    
    public void Init(SystemRegistry reg, Char originator, string textureFileName, byte soundId) {
        mReg = reg;
        this.originator = originator;
        // Draw
        Init(mReg.tileGrid, mReg.factory.GetMaterial(textureFileName));
        isBusy = true;
        // Sound
        try {
            mReg.mgrSound.PlaySound(soundId);
        } catch {}
    }
    
    public void Init(SystemRegistry reg, Char originator, string textureFileName, int cols, int rows, byte soundId) {
        mReg = reg;
        this.originator = originator;
        frameColsCount = cols;
        frameRowsCount = rows;
        // Draw
        Init(mReg.tileGrid, mReg.factory.GetMaterial(textureFileName));
        isBusy = true;
        // Sound
        try {
            mReg.mgrSound.PlaySound(soundId);
        } catch {}
    }
    
    public override void MyUpdate() {
        base.MyUpdate();
        if (!mFlagMoveActive) {
            isBusy = false;
        }
    }
    
    public void SetXYAndSpeed(int x, int y, float speed)
    {
        SetXY(x, y);
        MoveToXY(x, y - 1, speed);
    }

    
    public bool IsBusy() {
        return isBusy;
    }
    
    public void Discard() {
        Destroy();
    }
    
    public Char GetOriginator() {
        return originator;
    }
    
    public Coord GetTargetPos() {
        return GetXY();
    }
}
