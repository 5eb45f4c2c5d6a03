/*
 * Fires onClick once per touch. The first finger to press is remembered, and later presses are
 * ignored until that same finger is released. The handlers that take only a position do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class SingleFingerButton : AbstractButton, IClickable
{
    public UnityEvent onClick;
    /// <summary>
    /// -1 means no finger currently holds the button.
    /// </summary>
    private int lastfingerId = -1;

    public sealed override void OnClick(Vector2 touchPos)
    {
        
    }

    public sealed override void OnTouchDrag(Vector2 pos)
    {
        
    }

    public sealed override void OnRelease(Vector2 touchPos)
    {
        
    }

    public sealed override void Clicked(Vector2 touchPos, int fingerId)
    {
        if(lastfingerId == -1)
        {
            lastfingerId = fingerId;
            onClick.Invoke();
        }
    }

    public sealed override void Released(Vector2 touchPos, int fingerId)
    {
        if(lastfingerId == fingerId)
            lastfingerId = -1;
    }
}
