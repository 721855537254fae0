/*
 * Chase behaviour: each LateUpdate places this transform distance units behind the target along
 * its smoothed yaw, at a smoothed height of the target's y plus height, and optionally turns it to
 * look at the target plus offset.
 */
using UnityEngine;

[AddComponentMenu("IceEngine/Assist/SmoothFollow")]
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 5.0f;
    public float heightDamping = 0.5f;
    public float rotationDamping = 0.3f;

    public Vector3 offset = Vector3.zero;
    public bool lookAt = true;

    /// <summary>
    /// SmoothDamp velocities kept between frames; the damping fields act as smooth times in
    /// seconds.
    /// </summary>
    float _RefRotation;
    float _RefHigh;

    void LateUpdate()
    {
        if (!target)
            return;

        float wantedRotationAngle, wantedHeight, currentRotationAngle, currentHeight;

        wantedRotationAngle = target.eulerAngles.y;
        wantedHeight = target.position.y + height;

        currentRotationAngle = transform.eulerAngles.y;
        currentHeight = transform.position.y;

        currentRotationAngle = Mathf.SmoothDampAngle(currentRotationAngle, wantedRotationAngle, ref _RefRotation, rotationDamping);
        currentHeight = Mathf.SmoothDamp(currentHeight, wantedHeight, ref _RefHigh, heightDamping);


        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
        transform.position = target.position;
        // Example: a smoothed yaw of 90 turns Vector3.forward into +x, so the transform sits
        // distance units along -x from the target.
        transform.position -= currentRotation * Vector3.forward * distance;
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        if (lookAt)
        {
            Vector3 pos = target.transform.position + offset;
            transform.LookAt(pos);
        }
    }
}
