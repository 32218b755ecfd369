using UnityEngine;
using System.Collections;

public class MainSceneLoader : MonoBehaviour
{
	/// <summary>
	/// Waits 0.2 seconds before loading scene index 1 so this scene gets a few frames first.
	/// </summary>
	void Start()
	{
		StartCoroutine(LoadLevel());
	}

	IEnumerator LoadLevel()
	{
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(1);
	}
}
