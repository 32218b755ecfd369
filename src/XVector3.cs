using UnityEngine;

 /// <summary>
 /// Unit direction vectors exposed as get-only properties backed by private static fields, plus a
 /// test for whether a point lies in an axis-aligned rectangle. Vector3 is a struct, so each getter
 /// returns a copy and callers cannot change the stored fields.
 /// </summary>
 public static class XVector3 
{
	private	static	Vector3	rightVector3	= new Vector3(1.0f, 0.0f, 0.0f);
	private	static	Vector3	leftVector3		= new Vector3(-1.0f, 0.0f, 0.0f);
	private	static	Vector3	upVector3		= new Vector3(0.0f, 1.0f, 0.0f);
	private	static	Vector3	downVector3		= new Vector3(0.0f, -1.0f, 0.0f);
	private	static	Vector3	forwardVector3	= new Vector3(0.0f, 0.0f, 1.0f);
	private	static	Vector3	backVector3		= new Vector3(0.0f, 0.0f, -1.0f);

	
	public static Vector3 right
	{
		get
		{
			return rightVector3;
		}
	}
	public static Vector3 left
	{
		get
		{
			return leftVector3;
		}
	}
	public static Vector3 up
	{
		get
		{
			return upVector3;
		}
	}
	public static Vector3 down
	{
		get
		{
			return downVector3;
		}
	}
	public static Vector3 forward
	{
		get
		{
			return forwardVector3;
		}
	}
	public static Vector3 back
	{
		get
		{
			return backVector3;
		}
	}

	/// <summary>
	/// Edges count as inside, so the rectangle (0, 0, 2, 1) contains the point (2, 1). A negative
	/// width or height makes every point fail.
	/// </summary>
	public static bool IsInRectangle(float x, float y, float rect_x, float rect_y, float width, float height)
	{
		bool	flagIn = true;
		if (x < rect_x || y < rect_y)
		{
			flagIn = false;
		}
		if (x > rect_x + width || y > rect_y + height)
		{
			flagIn = false;
		}
		return flagIn;
	}


}
