/*
 * Plays a sprite-sheet animation as an effect. Init sets the frame grid size, starts the base
 * sprite on the tile grid with a material found by texture file name, marks itself busy and plays
 * a sound. MyUpdate clears busy once the frame cycle ends.
 */
using UnityEngine;
using Boxit;

public class EffectFrameSequence : GridSprite, Effect
{
	private SystemRegistry mReg;
	private string soundId;
	private bool isBusy = false;
	private Char originator = null;
	
	public EffectFrameSequence() : base()
	{
	}
	
	public void Init(SystemRegistry reg, Char originator, string textureFileName, int cols, int rows, byte soundId)
	{
		mReg = reg;
		this.originator = originator;
		this.frameColsCount = cols;
		this.frameRowsCount = rows;
		Init(mReg.tileGrid, mReg.factory.GetMaterial(textureFileName));
		isBusy = true;
		// Any exception from the sound call is swallowed, so Init still finishes and stays busy.
		try{ mReg.mgrSound.PlaySound(soundId); }catch{}
	}
	
	public override void MyUpdate()
	{
		base.MyUpdate();
		
		if (GetFrameCycleFinished())
		{
			isBusy = false;
		}
	}
	
	new public bool IsBusy()
	{
		return isBusy;
	}
	
	public new void Discard()
	{
		this.Destroy();
	}
	
	public Char GetOriginator()
	{
		return this.originator;
	}
	
	public Coord GetTargetPos()
	{
		return this.GetXY();
	}
}
