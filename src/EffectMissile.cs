/*
 * A rotating missile effect. Init places the sprite at the start tile, turns it toward the target,
 * and starts a move there at the given speed, optionally along an arc. It then plays a sound; busy
 * state comes from the inherited sprite.
 */
using UnityEngine;
using Boxit;

public class EffectMissile : RotationSprite, Effect
{
	private SystemRegistry mReg;
	private string soundId;
	private Char originator = null;

	public EffectMissile() : base()
	{
	}
	
	public void Init(SystemRegistry reg, Char originator, Coord fromPos, Coord toPos, float moveSpeed, Texture texture, byte soundId, bool flagArc)
	{
		this.mReg = reg;
		this.originator = originator;
		Init(mReg.tileGrid, texture);
		SetXY(fromPos);
		SetRotationTowardsXY(toPos.GetX(), toPos.GetY());
		MoveToXY(toPos.GetX(), toPos.GetY(), moveSpeed, flagArc);
		try{ mReg.mgrSound.PlaySound(soundId); }catch{}
	}

	public override void MyUpdate()
	{
		base.MyUpdate();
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

	bool Effect.IsBusy()
	{
		return IsBusy();
	}
}
