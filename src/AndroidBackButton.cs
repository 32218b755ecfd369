using UnityEngine;

/// <summary>
/// Handler for the device's back key, on the GameController object. Init stores the registry;
/// nothing in the game reads the key.
/// </summary>
public class AndroidBackButton : MonoBehaviour {
	private SystemRegistry mReg;

	public void Init(SystemRegistry reg) {
		mReg = reg;
	}
}
