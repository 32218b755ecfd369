using UnityEngine;

public class CameraKeepAspectRatio : MonoBehaviour 
{
	void Start()
	{
	    // set the desired aspect ratio
	    float targetaspect = 16.0f / 9.0f;
	
	    // determine the game window's current aspect ratio
	    float windowaspect = (float)Screen.width / (float)Screen.height;
	
	    // current viewport height should be scaled by this amount
	    float scaleheight = windowaspect / targetaspect;

	    Camera cam = GetComponent<Camera>();
	
	    // if scaled height is less than current height, add letterbox
	    if (scaleheight < 1.0f)
	    {  
        	Rect rect = cam.rect;

	        rect.width = 1.0f;
	        rect.height = scaleheight;
	        rect.x = 0;
	        rect.y = (1.0f - scaleheight) / 2.0f;
	        
	        cam.rect = rect;
	    }
	    else // add pillarbox
	    {
	        // Example for a 2:1 screen: scaleheight is 1.125, so the width is 0.889 and x is
	        // 0.056.
	        float scalewidth = 1.0f / scaleheight;
	
	        Rect rect = cam.rect;

	        rect.width = scalewidth;
	        rect.height = 1.0f;
	        rect.x = (1.0f - scalewidth) / 2.0f;
	        rect.y = 0;
	
	        cam.rect = rect;
	    }
	}

	void Update()
	{

	}
}
