/*
 * Moves the object's local position back and forth between MinPosition and MaxPosition with
 * SmoothDamp in FixedUpdate, flipping direction when its squared distance from the local origin
 * comes within 0.001 of the target's squared length.
 */
using UnityEngine;

public class AutoSpring : MonoBehaviour
{
	private Transform trans;
	private bool isExpend=true;
	private Vector3 velocity=Vector3.zero;
	private float MaxLength,MinLength;
	
	public float smoothTime = 0.2f;
	public bool isLocal = true;
	public Vector3 MaxPosition;
	public Vector3 MinPosition;
	
	//-------------------------------
	
	void Start()
	{
		trans = this.transform;
		MaxLength = Vector3.SqrMagnitude(MaxPosition);
		MinLength = Vector3.SqrMagnitude(MinPosition);
	}
	
	void FixedUpdate ()
	{
		if(isExpend){
			trans.localPosition = Vector3.SmoothDamp(trans.localPosition, MaxPosition, ref velocity, smoothTime);
			// Compares lengths, not positions, so any point as far from the origin as MaxPosition
			// ends the outward leg.
			if(Vector3.SqrMagnitude(trans.localPosition)-MaxLength>=-0.001f){
				isExpend = false;
			}
		}
		else{
			trans.localPosition = Vector3.SmoothDamp(trans.localPosition, MinPosition, ref velocity, smoothTime);
			if(Vector3.SqrMagnitude(trans.localPosition)-MinLength<=0.001f){
				isExpend=true;
			}
		}
	}
}
