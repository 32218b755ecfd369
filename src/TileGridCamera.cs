/*
 * Moves a camera over a tile grid: a one-pointer drag pans it, zoom calls move it along z, it can
 * follow a locked transform, and it can jump or pan smoothly to centre on a grid cell. Reset works
 * out x/y clamping bounds from the current view size and the grid size, so every zoom change calls
 * Reset and then SnapToGrid to bring the camera back inside them. Init must run before Reset,
 * Update or input handling, because it assigns myTransform and tileGrid. Each frame, Update runs
 * either an active timed pan or lock-following. ProcessUserInput ignores input while a pan runs or
 * while two or more touches are down.
 */
using UnityEngine;
using Boxit;
using System.Xml.Serialization;

public class TileGridCamera : MonoBehaviour
{
    private const float DEFAULT_ZOOM_SPEED_MIN = 100.0f;
    private const float DEFAULT_ZOOM_SPEED_MAX = 600.0f;
    private const float DEFAULT_ZOOM_SPEED_ACCELERATION = 10.0f;
    /// <summary>
    /// Magnify raises z no higher than zoomMaxZ, Minify lowers it no lower than zoomMinZ, and
    /// SnapToGrid clamps z to the same range.
    /// </summary>
    private const float DEFAULT_ZOOM_MIN_Z = -13.0f;
    private const float DEFAULT_ZOOM_MAX_Z = -4.0f;
    public bool flagCanRotate = false;

    public float zoomSpeedMin = DEFAULT_ZOOM_SPEED_MIN;
    public float zoomSpeedMax = DEFAULT_ZOOM_SPEED_MAX;
    public float zoomSpeedAcceleration = DEFAULT_ZOOM_SPEED_ACCELERATION;
    public float zoomMinZ = DEFAULT_ZOOM_MIN_Z;
    public float zoomMaxZ = DEFAULT_ZOOM_MAX_Z;

    public float zoomDialog = -6.75f;

    /// <summary>
    /// Press position in screen pixels, negated in perspective mode; compared with the current
    /// pointer for the drag threshold.
    /// </summary>
    private float startDragX, startDragY;
    /// <summary>
    /// dragOrigin is the world point under the pointer at the last processed frame; a pan moves the
    /// camera by the change from it.
    /// </summary>
    private Vector3 dragOrigin = new Vector3(), currentPos = new Vector3(), newPos = new Vector3(), tilePos = new Vector3();
    private float mouseX;
    private float mouseY;
    /// <summary>
    /// Camera-centre limits set by Reset, plus pixel dead zones: the bottom 10% and the part right
    /// of 86.5% of the screen never pan.
    /// </summary>
    private float boundaryMinY, boundaryMaxY, boundaryMinX, boundaryMaxX, bottomDragBoundary, rightDragBoundary;
    private TileGrid tileGrid;
    private bool flagIsDrag;
    /// <summary>
    /// While set and no pan is running, Update keeps the camera over this transform's tile every
    /// frame.
    /// </summary>
    private Transform mLockedTransform;
    private Transform myTransform;

    bool flagCameraPanningActive;
    private Vector3 mFromWorld = new Vector3();
    private Vector3 mMoveToWorld = new Vector3();
    /// <summary>
    /// Pan duration in seconds, equal to speed times distance, so speed is seconds per world unit.
    /// </summary>
    private float mMoveToSpeed;
    private float mTimeElapsedSinceMoveActivation;
    private Vector3 myLerpVector = new Vector3();
    private bool flagTouchStarted;

    /// <summary>
    /// Saved by ZoomInForDialog and restored by ZoomOutFromDialog.
    /// </summary>
    private float lastZoomZ;

    public void Init(TileGrid theTileGrid)
    {
        myTransform = transform;
        tileGrid = theTileGrid;
        Reset();
        // Starts at the top-left allowed position (min x, max y) and keeps the current z.
        myTransform.position = new Vector3(boundaryMinX, boundaryMaxY, myTransform.position.z);
    }

    /// <summary>
    /// Example for x: with a view 10 wide and a grid at x 0 that is 30 wide, minX is 5 and maxX is
    /// 5 + 30 − 10 = 25. If the grid is only 6 wide, minX is 5 − 2 = 3 and maxX falls to 3, which
    /// centres the grid. For y, the grid's position is the top edge: with the grid at y 0, height
    /// 20 and view 8, maxY is −4 and minY is −16, before maxY is widened.
    /// </summary>
    public void Reset()
    {
        flagIsDrag = false;

        float viewWidthWorld = XScreen.GetViewWidthWorldPoint(Camera.main);
        float viewHeightWorld = XScreen.GetViewHeightWorldPoint(Camera.main);

        boundaryMinX = tileGrid.transform.position.x + viewWidthWorld / 2.0f;

        if (XScreen.GetViewWidthWorldPoint(Camera.main) > tileGrid.GetWidthInWorldSpace())
        {
            boundaryMinX -= ((XScreen.GetViewWidthWorldPoint(Camera.main) - tileGrid.GetWidthInWorldSpace()) / 2.0f);
        }

        if (flagCanRotate)
        {
            // When tilted, the top bound is shifted by tan(360° − pitch) × z, an offset that grows
            // with both the tilt and the z distance.
            boundaryMaxY = tileGrid.transform.position.y - viewHeightWorld / 2.0f + Mathf.Tan((360 - base.transform.rotation.eulerAngles.x) * Mathf.Deg2Rad) * base.transform.position.z;
        }
        else
        {
            boundaryMaxY = tileGrid.transform.position.y - viewHeightWorld / 2.0f;
        }

        if (XScreen.GetViewHeightWorldPoint(Camera.main) > tileGrid.GetHeightInWorldSpace())
        {
            boundaryMaxY += ((XScreen.GetViewHeightWorldPoint(Camera.main) - tileGrid.GetHeightInWorldSpace()) / 2.0f);
        }

        boundaryMaxX = boundaryMinX + tileGrid.GetWidthInWorldSpace() - XScreen.GetViewWidthWorldPoint(Camera.main);
        if (boundaryMaxX < boundaryMinX)
        {
            boundaryMaxX = boundaryMinX;
        }

        boundaryMinY = boundaryMaxY - tileGrid.GetHeightInWorldSpace() + XScreen.GetViewHeightWorldPoint(Camera.main);

        boundaryMaxY += XScreen.GetViewHeightWorldPoint(Camera.main) * 0.046f;

        // If the grid is shorter than the view, both y bounds collapse to one value.
        if (boundaryMinY > boundaryMaxY)
        {
            boundaryMinY = boundaryMaxY;
        }
        // These are recomputed on every Reset, so they follow the current screen size.
        bottomDragBoundary = Screen.height * 0.1f;
        rightDragBoundary = Screen.width * 0.865f;
    }

    void Start()
    {
        Reset();
    }

    public bool IsPanningActive()
    {
        return flagCameraPanningActive;
    }

    void Update()
    {
        // A timed pan takes priority over lock-following.
        if (flagCameraPanningActive && mMoveToSpeed != 0)
        {
            mTimeElapsedSinceMoveActivation += Time.deltaTime;
            myTransform.position = MyLerp(mFromWorld, mMoveToWorld, mTimeElapsedSinceMoveActivation / mMoveToSpeed);
            // On the last frame t can exceed 1; that position is replaced in the same frame by the
            // clamped target.
            if (mTimeElapsedSinceMoveActivation >= mMoveToSpeed)
            {
                flagCameraPanningActive = false;
                tilePos.Set(Mathf.Clamp(mMoveToWorld.x, boundaryMinX, boundaryMaxX), Mathf.Clamp(mMoveToWorld.y, boundaryMinY, boundaryMaxY), myTransform.position.z);
                myTransform.position = tilePos;
            }
        }
        else if (mLockedTransform != null)
        {
            // Adds half a tile in x and y, so the locked transform's position is treated as the
            // corner of its tile.
            tilePos.Set(mLockedTransform.position.x + tileGrid.GetTileWidthInWorldSpace() / 2.0f, mLockedTransform.position.y + tileGrid.GetTileHeightInWorldSpace() / 2.0f, mLockedTransform.position.z);
            Vector3 tempPos = tilePos;

            if (flagCanRotate)
            {
                Quaternion rotation = camera.transform.rotation;
                // Offsets the point along the camera's rotated back axis, scaled by z, and then
                // restores z. Only x and y shift, so the tilted view looks at the tile.
                tempPos = tilePos - rotation * Vector3.back * myTransform.position.z;
                tempPos.Set(tempPos.x, tempPos.y, myTransform.position.z);
            }
            tempPos.Set(Mathf.Clamp(tempPos.x, boundaryMinX, boundaryMaxX), Mathf.Clamp(tempPos.y, boundaryMinY, boundaryMaxY), myTransform.position.z);
            myTransform.position = tempPos;
        }

    }

    /// <summary>
    /// Re-bases the drag after a pinch with the same sign rule as a press, so the next drag frame
    /// does not measure from a stale origin.
    /// </summary>
    public void FixDragOriginAfterPinch(float dragX, float dragY)
    {
        if (Camera.main.isOrthoGraphic)
        {
            startDragX = dragX;
            startDragY = dragY;
        }
        else
        {
            startDragX = -dragX;
            startDragY = -dragY;
        }
        dragOrigin.Set(startDragX, startDragY, myTransform.position.z);
        dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
    }

    public void ProcessUserInput()
    {
        // Multi-touch is left to other code; no pan happens while it is active.
        if (Input.touchCount >= 2 || GameController.flagMultiTouchActive)
        {
            return;
        }

        if (flagCameraPanningActive)
        {
            return;
        }

        // The press records the start point for the threshold and the world origin for panning.
        if (Input.GetMouseButtonDown(0))
        {
            flagTouchStarted = true;
            if (Camera.main.isOrthoGraphic)
            {
                startDragX = Input.mousePosition.x;
                startDragY = Input.mousePosition.y;
            }
            else
            {
                startDragX = -Input.mousePosition.x;
                startDragY = -Input.mousePosition.y;
            }
            dragOrigin.Set(startDragX, startDragY, myTransform.position.z);
            dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
        }

        if (flagTouchStarted)
        {
            if (!Input.GetMouseButton(0))
            {
                flagTouchStarted = false;
            }
        }

        if (flagTouchStarted && Input.GetMouseButton(0))
        {
            if (Camera.main.isOrthoGraphic)
            {
                mouseX = Input.mousePosition.x;
                mouseY = Input.mousePosition.y;
                // Inside a dead zone the origin keeps following the pointer but the camera does
                // not move, so leaving the zone causes no jump.
                if (mouseY < bottomDragBoundary || mouseX > rightDragBoundary)
                {
                    dragOrigin.Set(mouseX, mouseY, myTransform.position.z);
                    dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
                    return;
                }
            }
            else
            {
                mouseX = -Input.mousePosition.x;
                mouseY = -Input.mousePosition.y;
                // Undoes the negation so the pointer can be compared with the pixel limits.
                if (-mouseY < bottomDragBoundary || -mouseX > rightDragBoundary)
                {
                    dragOrigin.Set(mouseX, mouseY, myTransform.position.z);
                    dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
                    return;
                }
            }

            // Until the pointer moves the threshold distance on either axis, the press counts as a
            // tap. Once flagIsDrag is set, the threshold is skipped.
            if (!flagIsDrag && Mathf.Abs(startDragX - mouseX) < SystemRegistry.DRAG_THRESHOLD_PIXEL && Mathf.Abs(startDragY - mouseY) < SystemRegistry.DRAG_THRESHOLD_PIXEL)
            {
                return;
            }

            flagIsDrag = true;

            currentPos.Set(mouseX, mouseY, myTransform.position.z);
            currentPos = camera.ScreenToWorldPoint(currentPos);

            // The camera moves opposite to the pointer. For example, with origin x 4 and current x
            // 3, diffX is 1, so the camera moves +1 and the content follows the finger.
            float diffX = dragOrigin.x - currentPos.x;
            float diffY = dragOrigin.y - currentPos.y;

            float desiredPosX = Mathf.Clamp(diffX + myTransform.position.x, boundaryMinX, boundaryMaxX);
            float desiredPosY = Mathf.Clamp(diffY + myTransform.position.y, boundaryMinY, boundaryMaxY);

            newPos.Set(desiredPosX, desiredPosY, myTransform.position.z);
            myTransform.position = newPos;

            // Re-based after the move, using the camera's new position.
            dragOrigin.Set(mouseX, mouseY, myTransform.position.z);
            dragOrigin = camera.ScreenToWorldPoint(dragOrigin);
        }
        else
        {
            flagIsDrag = false;
        }
    }

    /// <summary>
    /// SnapToGrid clamps z as well, so a worldZ outside [zoomMinZ, zoomMaxZ] ends up at the nearer
    /// limit.
    /// </summary>
    public void ZoomToDistance(float worldZ)
    {
        myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, worldZ);
        Reset();
        SnapToGrid();
    }

    public void ZoomInForDialog() // Use this when popping up a dialog; zooms to zoomDialog.
    {
        // Two calls in a row overwrite this with zoomDialog.
        lastZoomZ = myTransform.position.z;
        ZoomToDistance(zoomDialog);
    }

    public void ZoomOutFromDialog() // Use this after closing the dialog.
    {
        ZoomToDistance(lastZoomZ);
    }

    public void Magnify(float zoomSpeedZ)
    {
        if (myTransform.position.z >= zoomMaxZ)
        {
            return;
        }

        // Trims the step so it stops at the limit. For example, at z −6 with max −4, a step of 3
        // becomes 2.
        if (myTransform.position.z + zoomSpeedZ > zoomMaxZ)
        {
            zoomSpeedZ = zoomMaxZ - myTransform.position.z;
        }
        // The translation is in self space, so a tilted camera also moves in x/y; Reset and
        // SnapToGrid then clamp the result.
        myTransform.Translate(0, 0, zoomSpeedZ, Space.Self);
        Reset();
        SnapToGrid();
    }

    public void Minify(float zoomSpeedZ)
    {
        if (myTransform.position.z <= zoomMinZ)
        {
            return;
        }

        // For example, at z −12 with min −13, a step of 3 becomes 1.
        if (myTransform.position.z - zoomSpeedZ < zoomMinZ)
        {
            zoomSpeedZ = myTransform.position.z - zoomMinZ;
        }
        myTransform.Translate(0, 0, -zoomSpeedZ, Space.Self);
        Reset();
        SnapToGrid();
    }

    public void SnapToGrid()
    {
        tilePos.Set(Mathf.Clamp(myTransform.position.x, boundaryMinX, boundaryMaxX), Mathf.Clamp(myTransform.position.y, boundaryMinY, boundaryMaxY), Mathf.Clamp(myTransform.position.z, zoomMinZ, zoomMaxZ));
        myTransform.position = tilePos;
    }

    /// <summary>
    /// Jumps at once and cancels any pan. It leaves any lock in place, so a locked transform takes
    /// over again on the next Update.
    /// </summary>
    public void SetGridPositionCentred(int gridX, int gridY)
    {
        flagCameraPanningActive = false;

        float worldX = tileGrid.GetWorldX(gridX) + tileGrid.GetTileWidthInWorldSpace() / 2.0f;
        float worldY = tileGrid.GetWorldY(gridY) + tileGrid.GetTileHeightInWorldSpace() / 2.0f;
        float worldZ = myTransform.position.z;

        tilePos.Set(worldX, worldY, worldZ);
        Vector3 tempPos = tilePos;

        if (flagCanRotate)
        {
            Quaternion rotation = camera.transform.rotation;
            tempPos = tilePos - rotation * Vector3.back * myTransform.position.z;
            tempPos.Set(tempPos.x, tempPos.y, myTransform.position.z);
        }
        tempPos.Set(Mathf.Clamp(tempPos.x, boundaryMinX, boundaryMaxX), Mathf.Clamp(tempPos.y, boundaryMinY, boundaryMaxY), myTransform.position.z);

        myTransform.position = tempPos;
    }

    public void PanToGridPositionCentered(Coord gridXY, float speed)
    {
        mFromWorld.Set(myTransform.position.x, myTransform.position.y, myTransform.position.z);

        float worldX = tileGrid.GetWorldX(gridXY.GetX()) + tileGrid.GetTileWidthInWorldSpace() / 2.0f;
        float worldY = tileGrid.GetWorldY(gridXY.GetY()) + tileGrid.GetTileHeightInWorldSpace() / 2.0f;

        mMoveToWorld.Set(worldX, worldY, myTransform.position.z);

        // The target is clamped before the duration is computed, so the pan ends exactly on the
        // bound.
        mMoveToWorld.Set(Mathf.Clamp(worldX, boundaryMinX, boundaryMaxX), Mathf.Clamp(worldY, boundaryMinY, boundaryMaxY), myTransform.position.z);

        mMoveToSpeed = speed * Vector3.Distance(mFromWorld, mMoveToWorld);
        // A zero duration, from zero distance or zero speed, leaves panning off, so Update never
        // divides by it.
        if (mMoveToSpeed != 0)
        {
            mTimeElapsedSinceMoveActivation = 0;
            flagCameraPanningActive = true;
        }
        else
        {
            flagCameraPanningActive = false;
        }
    }

    public bool IsDragActive()
    {
        return flagIsDrag;
    }

    /// <summary>
    /// Reads the raw mouse button state, whatever the drag state or dead zones.
    /// </summary>
    public bool IsScreenTouchActive()
    {
        return Input.GetMouseButton(0);
    }

    public void Lock(Transform theTransform)
    {
        mLockedTransform = theTransform;
    }
    public void Unlock()
    {
        mLockedTransform = null;
    }

    /// <summary>
    /// Linear in x and y only, and keeps from.z. t is not clamped, and the shared field is reused
    /// each call; callers receive a Vector3 copy.
    /// </summary>
    private Vector3 MyLerp(Vector3 from, Vector3 to, float t)
    {
        myLerpVector.Set(from.x * (1f - t) + to.x * t, from.y * (1f - t) + to.y * t, from.z);

        return myLerpVector;
    }
}
