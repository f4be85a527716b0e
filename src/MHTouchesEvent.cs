using UnityEngine;

/// <summary>
/// Hands touches (the mouse on Windows) to the registered callbacks in screen points, origin bottom
/// left.
/// </summary>
public class MHTouchesEvent : Singleton<MHTouchesEvent>
{
    public delegate void OnCallbackTouch(float x, float y);

    private OnCallbackTouch m_callbackTouchBegan;
    private OnCallbackTouch m_callbackTouchMoved;
    private OnCallbackTouch m_callbackTouchEnded;

    private Vector3 m_v3LastPosition;

    public void SetCallbackTouchBegan(OnCallbackTouch callback)
    {
        m_callbackTouchBegan = callback;
    }

    public void SetCallbackTouchMoved(OnCallbackTouch callback)
    {
        m_callbackTouchMoved = callback;
    }

    public void SetCallbackTouchEnded(OnCallbackTouch callback)
    {
        m_callbackTouchEnded = callback;
    }

    private void Update()
    {
        Vector3 pos = Input.mousePosition;

        // Began and Moved exclude each other in a frame; Ended is checked on its own, so a click
        // that starts and ends in one frame gives both Began and Ended.
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            m_callbackTouchBegan?.Invoke(pos.x, pos.y);
        }
        else if (Input.GetKey(KeyCode.Mouse0) && pos != m_v3LastPosition)
        {
            m_callbackTouchMoved?.Invoke(pos.x, pos.y);
        }

        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            m_callbackTouchEnded?.Invoke(pos.x, pos.y);
        }

        // Kept every frame, held or not, so a move is measured from the previous frame.
        m_v3LastPosition = pos;
    }
}
