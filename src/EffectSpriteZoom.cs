/*
 * Full-screen zoom effect that moves a camera along z. SetEffectSettings records speed, limit and
 * duration, and recentres the camera at its remembered original z. MyUpdate pushes the camera
 * forward each frame until it reaches the limit. After the duration it hides the object, restores
 * the camera and clears busy.
 */
using UnityEngine;
using Boxit;

public class EffectSpriteZoom : ScreenSprite, Effect
{
    private string soundId;   
    private bool isBusy=false;
        
	private Char originator;
	private Coord nullCoord= new Coord(0,0);
    
    private float  zoomSpeedZ;
    private float zoomMaxZ;
    private float effectDuration;
    
    private float mTimeElapsedSinceStart = 0f;
    

	public EffectSpriteZoom() : base()
	{
	}

    /// <summary>
    /// Shared by all instances. Zero means no original z has been recorded yet, so the first
    /// SetEffectSettings call stores it.
    /// </summary>
    private static float origCameraZ = 0;

	public void Init(SystemRegistry reg, Char originator, int cols, int rows, string textureFileName, byte soundId)
	{
        mReg = reg;
        this.originator = originator;

        Init(mReg, mReg.cameraZoomImage, cols, rows, mReg.factory.GetMaterial(textureFileName));
    
        isBusy = true;
        try { mReg.mgrSound.PlaySound(soundId); } catch { }
	}

    public void SetEffectSettings(float _zoomSpeed, float _zoomMaxZ, float _effectDuration)
    {
        zoomSpeedZ = _zoomSpeed;
        zoomMaxZ =  _zoomMaxZ;
        effectDuration = _effectDuration;
        mTimeElapsedSinceStart = 0f;

        if (EffectSpriteZoom.origCameraZ == 0f)
        {
            EffectSpriteZoom.origCameraZ = this.usedCamera.transform.position.z;
        } 
        
        this.usedCamera.transform.position = new Vector3(0f, 0f, EffectSpriteZoom.origCameraZ); /*center camera*/

    }

    public override void MyUpdate()
    {

        if (this.usedCamera.transform.position.z < zoomMaxZ)
        {
            this.usedCamera.transform.Translate(0f, 0f, zoomSpeedZ * Time.deltaTime);
        }
        
        if (mTimeElapsedSinceStart > effectDuration)
        {
            // Guarded by isBusy, so hiding the object and resetting the camera happen only once.
            if (isBusy)
            {
                this.gameObject.SetActive(false);
                this.usedCamera.transform.position = new Vector3(0f, 0f, EffectSpriteZoom.origCameraZ);
            }

            isBusy = false;
        }


        // Added after the check, so the duration is compared against time from earlier frames
        // only.
        mTimeElapsedSinceStart += Time.deltaTime;
    }

	public new bool IsBusy()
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
		// Always returns the same (0,0) coordinate.
		return this.nullCoord;
	}
}
