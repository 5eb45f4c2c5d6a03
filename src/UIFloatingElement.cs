/*
 * Shifts an element horizontally for the screen's aspect range, measured against designLimit, in
 * one of three ways, and by default then removes itself so the shift happens once. Awake applies
 * it unless autoAdjust is off; otherwise a caller sets cam, side and type and calls
 * AdjustPosition.
 */
using UnityEngine;
using P31RestKit;

public class UIFloatingElement : MonoBehaviour
{
    public enum UIFloatSide
    {
        Left, Right
    }
    public enum UIFloatType
    {
        Relative, Proportional, SideFloat
    }
    public Transform leftAdjustTr;
    public Transform rightAdjustTr;
    public Camera cam;
    public UIFloatSide side;
    public UIFloatType type;
    public bool destroyAfterAdjust = true;
    float camSize = 1f;
    public bool autoAdjust = true;
    float designLimit = 1.7777f;
    void Awake()
    {
        if (autoAdjust)
            AdjustPosition();
    }
    public void AdjustPosition()
    {
        // Without a camera, camSize keeps its last value, which starts at 1.
        if(cam != null)
            camSize = cam.orthographicSize;
        Vector3 pos = transform.localPosition;
        switch (type)
        {
            case UIFloatType.Relative:
                // Example with camSize 5 and Device.UIRange 2: Left gives coefficients -1 and -2,
                // so x moves by (1.7777 - 2) * 5 = -1.11; Right moves it by +1.11.
                float left_coof = (int) (side) == 0 ? -1 : 1;
                float right_coof = Device.UIRange * (left_coof);
                pos.x = transform.localPosition.x + (-designLimit * left_coof + right_coof) * (camSize);
                transform.localPosition = pos;
                break;
            case UIFloatType.Proportional:
                // Scales x by UIRange / designLimit, so x 1 with UIRange 2 becomes about 1.125.
                pos.x = transform.localPosition.x / designLimit * Device.UIRange;
                transform.localPosition = pos;
                break;
            case UIFloatType.SideFloat:
                // Returns before the destroy step, so the component stays when no camera is set.
                if (cam == null)
                    return;
                if((int) side == 0 && leftAdjustTr != null)
                {
                    Vector3 pntToElementInitScreenPos = cam.WorldToScreenPoint(leftAdjustTr.position);    //left point to adjust
                    // If the left anchor is off-screen, the element moves right by the gap between
                    // the anchor and the screen's left edge at the same depth.
                    if (pntToElementInitScreenPos.x < 0)
                    {
                        transform.position -= (leftAdjustTr.position - cam.ScreenToWorldPoint(new Vector3(0, pntToElementInitScreenPos.y, pntToElementInitScreenPos.z)));
                    }
                }
                if (side == UIFloatSide.Right && rightAdjustTr != null)
                {
                    Vector3 pntToElementInitScreenPos = cam.WorldToScreenPoint(rightAdjustTr.position);    //right point to adjust
                    if (pntToElementInitScreenPos.x > Screen.width)
                    {
                        transform.position -= (rightAdjustTr.position - cam.ScreenToWorldPoint(new Vector3(Screen.width, pntToElementInitScreenPos.y, pntToElementInitScreenPos.z)));
                    }
                }
                break;
        }
        if(destroyAfterAdjust)
            Destroy(this);
    }
}
