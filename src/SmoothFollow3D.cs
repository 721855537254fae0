/*
 * Follows followTarget one axis at a time: an axis snaps to the target when its lockAxis component
 * is positive or its gap is within threshold; otherwise it eases there with SmoothDamp, using its
 * own velocity.
 */
using UnityEngine;

[AddComponentMenu("IceEngine/Assist/SmoothFollow3D")]
public class SmoothFollow3D : MonoBehaviour
{
    public Transform followTarget;
    public Transform lookAtTarget;
    public bool lookAt = true;
    public float smoothTime = 0.3f;
    public Vector3 threshold = Vector3.zero;
    public Vector3 lockAxis = Vector3.zero;

    Vector3 pos;
    Vector3 tpos;
    float velocityX;
    float velocityY;
    float velocityZ;

    void LateUpdate()
    {
        if (!followTarget)
            return;

        pos = transform.position;
        tpos = followTarget.position;
        // Counts the axes that snapped this frame.
        int lockCnt = 0;

        // Example: with threshold x at 0.1, a gap of 0.05 snaps x, while a gap of 0.5 is smoothed
        // over smoothTime.
        if (lockAxis.x > 0)
        {
            pos.x = tpos.x;
            ++lockCnt;
        }
        else if (Mathf.Abs(pos.x - tpos.x) > threshold.x)
            pos.x = Mathf.SmoothDamp(pos.x, tpos.x, ref velocityX, smoothTime);
        else
        {
            pos.x = tpos.x;
            ++lockCnt;
        }

        if (lockAxis.y > 0)
        {
            pos.y = tpos.y;
            ++lockCnt;
        }
        else if (Mathf.Abs(pos.y - tpos.y) > threshold.y)
            pos.y = Mathf.SmoothDamp(pos.y, tpos.y, ref velocityY, smoothTime);
        else 
        {
            pos.y = tpos.y;
            ++lockCnt;
        }

        if (lockAxis.z > 0)
        {
            pos.z = tpos.z;
            ++lockCnt;
        }
        else if (Mathf.Abs(pos.z - tpos.z) > threshold.z)
            pos.z = Mathf.SmoothDamp(pos.z, tpos.z, ref velocityZ, smoothTime);
        else
        {
            pos.z = tpos.z;
            ++lockCnt;
        }

        transform.position = pos;


        // With lookAt off, the transform still turns toward lookAtTarget while any axis is easing,
        // and it stops turning once all three axes snap.
        if (lookAt)
            transform.LookAt(lookAtTarget);
        else if (lockCnt < 3)
            transform.LookAt(lookAtTarget);
    }
}
