/*
 * Moves this transform along a path from startPosition to endPosition around the target, or around
 * target plus offset when isOffsetChangeRotatePoint is set, driven by position in the range 0 to
 * 1. computeCurve takes the endpoints relative to that centre, in the plane chosen by _rotateAxis,
 * and turns them into cached parameters; setPosition then evaluates the path from those parameters
 * and moves the transform. When the endpoints nearly share the first in-plane coordinate, the path
 * is a half ellipse; otherwise it is a parabola through both. The setters store a value, rerun
 * computeCurve and force setPosition at the current position. Update does nothing, so the
 * transform moves only through these calls.
 */
using UnityEngine;

[ExecuteInEditMode, AddComponentMenu("IceEngine/Assist/RotateAroundTarget")]
public class RotateAroundTarget : MonoBehaviour
{
    /// <summary>
    /// Path parameter: 0 is startPosition and 1 is endPosition.
    /// </summary>
    [HideInInspector]
    public float position;
    /// <summary>
    /// Always added to the look-at point; added to the path centre only when
    /// isOffsetChangeRotatePoint is set.
    /// </summary>
    [HideInInspector]
    public Vector3 offset;
    /// <summary>
    /// World-space endpoints; computeCurve and setPosition make them relative to the path centre.
    /// </summary>
    [HideInInspector]
    public Vector3 endPosition;
    [HideInInspector]
    public Vector3 startPosition;
    [HideInInspector]
    public CommonEnum.Axis _rotateAxis = CommonEnum.Axis.Y;

    public Transform target;
    public bool inverseMoveDir;
    public bool isLookAt = true;
    public bool isOffsetChangeRotatePoint;//使用偏移量设置转动中心
    /// <summary>
    /// Scales only the ellipse radius along the first in-plane axis, so a value of 1 gives a half
    /// circle.
    /// </summary>
    public float curvature = 1f;//曲率

    /// <summary>
    /// Written by computeCurve: aParam and bParam are the parabola coefficients, rParam is the
    /// half-span for the ellipse, and x1Param and z1Param are the midpoints of the two in-plane
    /// offsets.
    /// </summary>
    private float aParam = 0.0f;
    private float bParam = 0.0f;
    private float rParam = 0.0f;
    private float x1Param = 0.0f;
    private float z1Param = 0.0f;

    void Awake()
    {
        // Without a target there is no curve yet; computeCurve must run once target is assigned.
        enabled = true;
        if (target != null)
            computeCurve();
    }

    void Update()
    {
    }


    public float curPosition
    {
        get { return position; }
        // The setter does not force, so assigning the current value does not move the transform.
        set { setPosition(value); }
    }

    public void setPosition(float value,bool force = false)
    {
        // NaN or infinite input keeps the current position; the result is then clamped, so 1.7
        // becomes 1 and -0.2 becomes 0.
        value = !float.IsNaN(value) && !float.IsInfinity(value) ? value : position;
        //调整数值
        value = value < 0 ?0 : (value > 1 ? 1 : value);
        
        if (target == null)
            return;
        // Without force, an unchanged value skips the move; the setters pass force after they
        // recompute the curve.
        if (!force && value == position)
            return;

        position = value;

        Vector3 rotateCenter = !isOffsetChangeRotatePoint ? target.position : target.position + offset;
        // These locals shadow the fields and hold the endpoints relative to the centre.
        Vector3 startPosition = this.startPosition - rotateCenter, endPosition = this.endPosition - rotateCenter;
        Vector3 pos = transform.position;

        float offsetX = 0;
        float offsetY = 0;
        float offsetZ = 0;
        float theta = 0;
        switch (_rotateAxis)
        {
            case CommonEnum.Axis.X:
                // When the endpoints share y, the path is a half ellipse: theta runs from -PI/2 to
                // PI/2 as position goes 0 to 1 (from PI/2 to 3PI/2 when the z span is negative),
                // rParam is the half-distance along z and curvature scales the other radius.
                // Otherwise the path is the parabola z = a*y*y + b.
                if(Mathf.Abs(endPosition.y - startPosition.y) < 0.001f)
                {
                    theta = (endPosition.z - startPosition.z) < 0 ? Mathf.PI * position + Mathf.PI / 2 : Mathf.PI * position - Mathf.PI / 2;
                    offsetY = curvature * rParam * Mathf.Cos(theta) + x1Param;
                    offsetZ = rParam * Mathf.Sin(theta) + z1Param;
                    offsetX = position * (endPosition.x - startPosition.x) + startPosition.x;
                }
                else
                {
                    offsetX = position * (endPosition.x - startPosition.x) + startPosition.x;
                    offsetY = position * (endPosition.y - startPosition.y) + startPosition.y;
                    offsetZ = (aParam * offsetY * offsetY + bParam);
                }
                pos.x = rotateCenter.x + offsetX;
                pos.y = rotateCenter.y + offsetY;
                pos.z = rotateCenter.z + offsetZ;
                break;
            // Example for Y with relative endpoints (0,0,-2) and (0,0,2): rParam is 2, both
            // midpoints are 0 and the z span is positive, so theta = PI*position - PI/2. Position
            // 0 then gives (0,0,-2), 0.5 gives (2*curvature,0,0) and 1 gives (0,0,2).
            case CommonEnum.Axis.Y:
                if (Mathf.Abs(endPosition.x - startPosition.x) < 0.001f)
                {
                    if ((endPosition.z - startPosition.z) < 0)
                    {
                        theta = Mathf.PI * position + Mathf.PI / 2;
                    }
                    else
                    {
                        theta = Mathf.PI * position - Mathf.PI / 2;
                    }
                    offsetX = curvature * rParam * Mathf.Cos(theta) + x1Param;
                    offsetZ = rParam * Mathf.Sin(theta) + z1Param;
                    offsetY = position * (endPosition.y - startPosition.y) + startPosition.y;
                }
                else
                {
                    // Parabola example: a relative start of x 1, z 0 and an end of x 2, z 3 give a
                    // = 1 and b = -1; position 0.5 then gives x 1.5 and z 1.25.
                    offsetY = position * (endPosition.y - startPosition.y) + startPosition.y;
                    offsetX = position * (endPosition.x - startPosition.x) + startPosition.x;
                    offsetZ = (aParam * offsetX * offsetX + bParam);
                }
                pos.y = rotateCenter.y + offsetY;
                pos.x = rotateCenter.x + offsetX;
                pos.z = rotateCenter.z + offsetZ;
                break;
            // Any other axis uses the x-y plane, with z interpolated linearly and z1Param holding
            // the y midpoint.
            default:
                if (Mathf.Abs(endPosition.x - startPosition.x) < 0.001f)
                {
                    theta = (endPosition.y - startPosition.y) < 0 ? Mathf.PI * position + Mathf.PI / 2 : Mathf.PI * position - Mathf.PI / 2;
                    offsetX = curvature * rParam * Mathf.Cos(theta) + x1Param;
                    offsetY = rParam * Mathf.Sin(theta) + z1Param;
                    offsetZ = position * (endPosition.z - startPosition.z) + startPosition.z;
                }
                else
                {
                    offsetZ = position * (endPosition.z - startPosition.z) + startPosition.z;
                    offsetX = position * (endPosition.x - startPosition.x) + startPosition.x;
                    offsetY = (aParam * offsetX * offsetX + bParam);
                }
                pos.z = rotateCenter.z + offsetZ;
                pos.x = rotateCenter.x + offsetX;
                pos.y = rotateCenter.y + offsetY;
                break;
        }
        transform.position = pos;
        if (isLookAt)
        {
            // The look-at point always includes offset, whether or not offset moved the path
            // centre.
            transform.LookAt(target.position + offset);
        }
    }

    public void SetRotateAxis(CommonEnum.Axis value)
    {
        // Changing the axis recomputes the curve but does not move the transform until setPosition
        // is called with a new value or with force.
        if (_rotateAxis == value || target == null)
            return;
        _rotateAxis = value;
        computeCurve();
    }

    public void computeCurve()
    {
        float a = 0.0f;
        float b = 0.0f;
        float xCenter = 0.0f;
        float xOffsetStart = 0.0f;
        float yOffsetStart = 0.0f;
        float zOffsetStart = 0.0f;
        float xOffsetEnd = 0.0f;
        float yOffsetEnd = 0.0f;
        float zOffsetEnd = 0.0f;
        float rotateR = 0.0f;
        float z1Param = 0.0f;
        // Reads target.position, so target must be assigned first.
        Vector3 rotateCenter = !isOffsetChangeRotatePoint ? target.position : target.position + offset;
        switch (_rotateAxis)
        {
            case CommonEnum.Axis.X:
                yOffsetStart = startPosition.y - rotateCenter.y;
                zOffsetStart = startPosition.z - rotateCenter.z;
                yOffsetEnd = endPosition.y - rotateCenter.y;
                zOffsetEnd = endPosition.z - rotateCenter.z;
                xCenter = (yOffsetStart + yOffsetEnd) / 2; // setPosition reads the y midpoint from x1Param
                z1Param = (zOffsetStart + zOffsetEnd) / 2;
                if(Mathf.Abs(yOffsetStart - yOffsetEnd) < 0.001f)
                {
                    // rotateR stays 0 unless the ellipse case applies.
                    rotateR = Mathf.Abs(zOffsetEnd - zOffsetStart) / 2;
                }
                // In the ellipse case this denominator is near zero, but setPosition then reads
                // only rParam and the midpoints.
                a = (zOffsetEnd - zOffsetStart) / (yOffsetEnd * yOffsetEnd - yOffsetStart * yOffsetStart);
                b = (zOffsetStart - a * yOffsetStart * yOffsetStart);
                break;
            case CommonEnum.Axis.Y:
                xOffsetStart = startPosition.x - rotateCenter.x;
                zOffsetStart = startPosition.z - rotateCenter.z;
                xOffsetEnd = endPosition.x - rotateCenter.x;
                zOffsetEnd = endPosition.z - rotateCenter.z;
                xCenter = (xOffsetStart + xOffsetEnd) / 2;
                z1Param = (zOffsetStart + zOffsetEnd) / 2;
                if (Mathf.Abs(xOffsetStart - xOffsetEnd) < 0.001f)
                {
                    rotateR = Mathf.Abs(zOffsetEnd - zOffsetStart) / 2;
                }
                a = (zOffsetEnd - zOffsetStart) / (xOffsetEnd * xOffsetEnd - xOffsetStart * xOffsetStart);
                b = (zOffsetStart - a * xOffsetStart * xOffsetStart);
                break;
            default:
                xOffsetStart = startPosition.x - rotateCenter.x;
                yOffsetStart = startPosition.y - rotateCenter.y;
                xOffsetEnd = endPosition.x - rotateCenter.x;
                yOffsetEnd = endPosition.y - rotateCenter.y;
                xCenter = (xOffsetStart + xOffsetEnd) / 2;
                z1Param = (yOffsetStart + yOffsetEnd) / 2; // setPosition reads the y midpoint from z1Param
                if (Mathf.Abs(xOffsetStart - xOffsetEnd) < 0.001f)
                {
                    rotateR = Mathf.Abs(yOffsetEnd - yOffsetStart) / 2;
                }
                a = (yOffsetEnd - yOffsetStart) / (xOffsetEnd * xOffsetEnd - xOffsetStart * xOffsetStart);
                b = (yOffsetStart - a * xOffsetStart * xOffsetStart);
                break;
        }
        this.aParam = a;
        this.bParam = b;
        this.rParam = rotateR;
        this.x1Param = xCenter;
        this.z1Param = z1Param;
    }

    public void setOffset(Vector3 value)
    {
        if (target == null)
            return;
        offset = value;
        computeCurve();

        // Forcing re-evaluates the path at the unchanged position, so the transform follows the
        // new curve at once.
        setPosition(position, true);
    }

    public void setStartPosition(Vector3 value)
    {
        if (target == null)
            return;
        startPosition = value;
        computeCurve();

        setPosition(position, true);
    }
    public void setEndPosition(Vector3 value)
    {
        if (target == null)
            return;
        endPosition = value;
        computeCurve();

        setPosition(position, true);
    }
}
