/*
 * Static helpers that convert screen and viewport positions to world positions for a given camera,
 * using the camera's Z distance as the depth.
 */
using UnityEngine;

public class XScreen : MonoBehaviour {
	
	public static Vector3 ScreenToWorldPoint(Vector3 screenPos, Camera usedCamera)
	{
		// For a camera looking straight along Z, a depth of |camera z| puts the result in the z =
		// 0 plane.
		screenPos.z = Mathf.Abs(usedCamera.transform.position.z);
		return usedCamera.ScreenToWorldPoint(screenPos);
	}
	
	public static Vector3 GetTopLeftCornerWorldPoint(Camera usedCamera)
	{
		return usedCamera.ViewportToWorldPoint(new Vector3(0f, 1f, Mathf.Abs(usedCamera.transform.position.z)));
	}

	public static Vector3 GetBottomRightCornerWorldPoint(Camera usedCamera)
	{
		return usedCamera.ViewportToWorldPoint(new Vector3(1f, 0f, Mathf.Abs(usedCamera.transform.position.z)));
	}

	public static float GetViewWidthWorldPoint(Camera usedCamera)
	{
		// Width and height pass the raw z rather than its absolute value; for an orthographic
		// camera depth does not change the X or Y span.
		float leftX  = usedCamera.ViewportToWorldPoint(new Vector3(0f, 0f, usedCamera.transform.position.z)). x;
		float rightX = usedCamera.ViewportToWorldPoint(new Vector3(1f, 0f, usedCamera.transform.position.z)). x;
		return Mathf.Abs(leftX - rightX);
	}

	public static float GetViewHeightWorldPoint(Camera usedCamera)
	{
		float botY = usedCamera.ViewportToWorldPoint(new Vector3(0f, 0f, usedCamera.transform.position.z)).y;
		float topY = usedCamera.ViewportToWorldPoint(new Vector3(0f, 1f, usedCamera.transform.position.z)).y;
		return Mathf.Abs(botY - topY);
	}

}
