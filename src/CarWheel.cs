/*
 * Spins each wheel about its local x axis every physics step, scaled by the player's forward
 * speed.
 */
using UnityEngine;

public class CarWheel : MonoBehaviour
{
    public Transform[] wheels;

    void FixedUpdate()
    {
        float degree = Time.fixedDeltaTime * Game.Instance.moveSpeed.z * 0.15f;
        for (int i = wheels.Length - 1; i >= 0; i--)
        {
            wheels[i].Rotate(Vector3.right, degree, Space.Self);
        }
    }
}
