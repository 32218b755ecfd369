using UnityEngine;

/// <summary>
/// A vertical list camera: dragging the list, dragging the slider and the wheel all move the
/// camera, and the top visible index is reported through a callback.
/// </summary>
public class ScrollListCamera : MonoBehaviour 
{
    private const float LIST_DELIMITER_LEFT_X = 0.05f;
    private const float SLIDER_X 			  = 0.82f;
    private const float SLIDER_Z 			  = -2.5f;
    private const float SLIDER_FROM			  = 0.124f;
    private const float SLIDER_TO			  = 0.686f;
    private const float SCROLLBAR_Y_ADJUST    = -0.002f;
    
    public ScreenSprite scrollBar;
    public ScreenSprite scrollSlider;
    public ScreenSprite selectionCursor;
    
    private SystemRegistry mReg;
    
    private Vector3 dragOrigin = new Vector3();
    private Vector3 tmpVector = new Vector3();
    private Vector3 newPos = new Vector3();
    private float startDragY;
    private float mouseY;
    private float mouseXScrollbar;
    private float mouseXLeftDelimiter;
    
    private bool flagIsDrag;
    private bool flagIsSliderDrag;
    private bool mouseClickStarted;
    private bool isScrollingAvailable;
    private int noOfListItems;
    private float entryHeightInWorldSpace;
    private float lowerYBoundary;
    private float entryHeight;
    /// <summary>
    /// Changes are reported through callbackTopIndexChanged only when the value changes.
    /// </summary>
    private int topIndex;  	// index of the first visible character, range [0..length]
    private GUICallbackDelegate callbackTopIndexChanged;
    private GUICallbackDelegate callbackIndexClicked;
    private float cameraZ;

   	private Transform myTransform;
    private Rect customizedCameraRect;
    
	
	public void Init(SystemRegistry reg, int _noOfListItems, float _entryHeight, GUICallbackDelegate _callbackTopIndexChanged, GUICallbackDelegate _callbackIndexClicked) {
    	myTransform = transform;
    	
		mReg = reg;

        noOfListItems = _noOfListItems; 
        entryHeight = _entryHeight; 
        callbackTopIndexChanged = _callbackTopIndexChanged;
        callbackIndexClicked = _callbackIndexClicked;
        
        Reset(noOfListItems);
	}

	public void Reset(int _noOfListItems) {
		Reset(_noOfListItems, 0, 0);
	}

    public void Reset(int _noOfListItems, int _topIndex, int _selectedIndex) {
        noOfListItems = _noOfListItems;
        
        // enable/disable scroll as well as scrollbar if visible list entries is not enough (one entry is fully visible at least)
        isScrollingAvailable = true;
        // entryHeight is a fraction of the view height, so a total of at most 1 means every entry
        // fits and scrolling is turned off.
        float vis = noOfListItems * entryHeight;
  		if (vis <= 1f) {
        	scrollBar.SetActive(false);
        	scrollSlider.SetActive(false);
        	isScrollingAvailable = false;
        }
        else {
        	scrollBar.SetActive(true);
        	scrollSlider.SetActive(true);
        	isScrollingAvailable = true;
        }
        
        cameraZ = camera.transform.position.z;
        float viewHeight = XScreen.GetViewHeightWorldPoint(camera);
        entryHeightInWorldSpace = viewHeight * entryHeight;
        // The lowest camera y is minus this value; it adds 0.15 world units per item, e.g. 10
        // items of 0.2 in a view of 10 give 10*2 - 10 + 1.5 = 11.5.
        lowerYBoundary = noOfListItems * entryHeightInWorldSpace - viewHeight + noOfListItems * 0.15f;
        
        selectionCursor.Init(mReg, camera);
        
		flagIsDrag = false;
        topIndex = _topIndex;
        if (topIndex == 0) {
        	dragOrigin.Set(0f, 0f, transform.position.z);
        	tmpVector.Set(0f, 0f, transform.position.z);
        	transform.position = tmpVector; 
        }
  		else {
        	// For a nonzero top index the current camera y is kept, only clamped into the new
        	// range.
        	float cy = Mathf.Clamp(transform.position.y, -lowerYBoundary, 0f);
            newPos.Set(0f, cy, cameraZ);
            myTransform.position = newPos;
        }
       	scrollBar.Init(mReg, mReg.game.orthoCamera);
		scrollBar.SetPosition(SLIDER_X, SLIDER_FROM + SCROLLBAR_Y_ADJUST, -2f);
        scrollSlider.Init(mReg, mReg.game.orthoCamera);
  		// Guards the division below; if the boundary is 0 the slider is left where it was.
  		if (lowerYBoundary != 0) {
	  		// factor 0 puts the slider at SLIDER_FROM, 1 at SLIDER_TO.
	  		float factor = -transform.position.y / lowerYBoundary;
        	scrollSlider.SetPosition(SLIDER_X, SLIDER_FROM * (1f - factor) + SLIDER_TO * factor, SLIDER_Z);
        }
        
        if (noOfListItems > 0) {
      		selectionCursor.SetPosition(selectionCursor.GetX(), _selectedIndex * entryHeight, selectionCursor.transform.position.z);
        }
        else {
			selectionCursor.SetPosition(0f, -1f, -1f);
        }

        mouseClickStarted = false;
        mReg.game.isScrollListInputActive = true;
		mouseXScrollbar = SLIDER_X * Screen.width;
		mouseXLeftDelimiter = LIST_DELIMITER_LEFT_X * Screen.width;
        flagIsSliderDrag = false;
        
        // a scroll slider drag can be started outside the camera's edge
        customizedCameraRect = new Rect(mReg.cameraScroll.pixelRect.x, mReg.cameraScroll.pixelRect.y - mReg.cameraScroll.pixelRect.height * 20f / 100f, mReg.cameraScroll.pixelRect.width, mReg.cameraScroll.pixelRect.height * 120f / 100f);
    }

    private void Update() {
        if (!mReg.game.isScrollListInputActive) {
        	mouseClickStarted = false;
        	return;
        }
        
    	// mouse wheel support
    	int wheelDelta = 0;
    	if (Input.GetAxis("Mouse ScrollWheel") > 0) { // wheel moves up
    		// The wheel moves the slider by 20 pixels per frame through the same path as a slider
    		// drag.
    		wheelDelta = -20;
    	}
    	if (Input.GetAxis("Mouse ScrollWheel") < 0) { // wheel moves down
    		wheelDelta = 20;
    	}
    	if (wheelDelta != 0 && isScrollingAvailable) {
    		mouseY = mouseY + wheelDelta;
    		DragSlider(); 
    	}
        
        if (Input.GetMouseButtonDown(0)) {
        	// detect whether slider was hit... it may also occur outside the camera field!
        	if (scrollSlider.HitTest(Input.mousePosition, 0.9f, 0.3f))
        		flagIsSliderDrag = true;
        	else
        		flagIsSliderDrag = false;
        		
        	// false hit sliding mechanics:
        	// 1) scroll bar area only
        	// 2) inside camera rect
        	// 3) if slider is not dragged => may be scrollbar or left edge => left edge only
        	
        	// check inside camera rect
        	if (!customizedCameraRect.Contains(Input.mousePosition))
        		return;
        		
			// left instead of right then it may be a tap on objects
			if (!flagIsSliderDrag) {
				// Outside a slider grab, presses right of the scrollbar line are ignored here and
				// left to other input.
				if (Input.mousePosition.x > mouseXScrollbar)
        			return;
			}
        		
            mouseClickStarted = true; // mark mouse click
	        // Y is stored negated so a downward drag gives a growing value.
	        startDragY = -Input.mousePosition.y;
            dragOrigin.Set(0f, startDragY, cameraZ);
            dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
        }
    
		// drag panel
        if (mouseClickStarted && Input.GetMouseButton(0)) {
            mouseY = -Input.mousePosition.y;
            
            // drag detection signaled before?
            if (!flagIsDrag && Mathf.Abs(startDragY - mouseY) < SystemRegistry.DRAG_THRESHOLD_PIXEL_SCROLL_LIST) 
            	return;
            flagIsDrag = true;
            
          	// no need to drag it if all items are visible
        	if (!isScrollingAvailable)
        		return;
            
            tmpVector.Set(0f, mouseY, cameraZ);
            tmpVector = camera.ScreenToWorldPoint(tmpVector);
            
            if (flagIsSliderDrag)
            	DragSlider();
            else {
            	// disable dragging when mouse pointer is on top of the slider or left of the list
            	if (Input.mousePosition.x > mouseXScrollbar || Input.mousePosition.x < mouseXLeftDelimiter)
            		return;
            		       	
	            float yDistance = dragOrigin.y - tmpVector.y;
            	// Camera y stays within [-lowerYBoundary, 0]; 0 shows the first item.
            	float cy = Mathf.Clamp(myTransform.position.y - yDistance, -lowerYBoundary, 0f);
	            newPos.Set(0f, cy, cameraZ);
	            myTransform.position = newPos;
	            
	            // The origin moves each frame so that only the new movement is applied.
	            dragOrigin.Set(0f, mouseY, cameraZ);
            	dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
            	
            	// update top index
            	int newTopIndex = -(int)(cy / entryHeightInWorldSpace);
            	if (newTopIndex != topIndex) {
            		topIndex = newTopIndex;
            		callbackTopIndexChanged(topIndex);
            	}

				// slide the slider accordingly
            	float factor = -cy / lowerYBoundary;
        		scrollSlider.SetPosition(SLIDER_X, SLIDER_FROM * (1f - factor) + SLIDER_TO * factor, SLIDER_Z);
            }
        }
        else {
			// also used for mobile instant touch instead of press
	        if (!flagIsDrag && mouseClickStarted) { // select item of the list
	            Vector3 v = Input.mousePosition;
	            tmpVector.Set(0f, v.y, cameraZ);
	            tmpVector = camera.ScreenToWorldPoint(tmpVector);
	            // Converts the tap height to a row counted from the top of the view; negative rows
	            // pass the upper bound check, so the camera rect check below also limits the
	            // result.
	            int itemIndex = (int)(-((tmpVector.y - XScreen.GetViewHeightWorldPoint(camera) / 2) / entryHeightInWorldSpace));
	            if (itemIndex < noOfListItems && v.x < mouseXScrollbar && v.x > mouseXLeftDelimiter) {
	            	if (camera.pixelRect.Contains(v)) {
	            		selectionCursor.SetPosition(selectionCursor.GetX(), itemIndex * entryHeight, selectionCursor.transform.position.z);
	            		try {
	            			// Exceptions from the click callback are swallowed so the state reset
	            			// below still runs.
	            			callbackIndexClicked(itemIndex);
	            		}
	            		catch {}
	            	}
	            }
	        }
	        
	        // reset states
	        if (mouseClickStarted) {
	            mouseClickStarted = false;
	            flagIsDrag = false;
	        }
        }
	}

	private void DragSlider() {
	    // scroll bar
		float y = Mathf.Clamp(scrollSlider.GetY() + (mouseY - startDragY) / Screen.height, SLIDER_FROM, SLIDER_TO);
        scrollSlider.SetPosition(SLIDER_X, y, SLIDER_Z);
		// Advances the reference so the next call applies only new movement.
		startDragY = mouseY;
        
        // dragging character list?
        float factor = (y - SLIDER_FROM) / (SLIDER_TO - SLIDER_FROM);
        float cy = Mathf.Clamp(-lowerYBoundary * factor, -lowerYBoundary, 0f);
        newPos.Set(0f, cy, cameraZ);
        myTransform.position = newPos;
        
        // update top index
        int newTopIndex = -(int)(cy / entryHeightInWorldSpace);
        if (newTopIndex != topIndex) {
        	topIndex = newTopIndex;
        	callbackTopIndexChanged(topIndex);
        }
	}
	
	public void SetActive(bool flag) {
		// deactivate scroll/scrollbar but not the cursor to indicate another item in the character pool is busy
		if (!flag) {
			// The bar and slider are only turned off here; Reset turns them back on when the list
			// can scroll.
			scrollBar.SetActive(false);
			scrollSlider.SetActive(false);
		}
		selectionCursor.SetActive(flag);
		
		gameObject.SetActive(flag);
	}
}
