/*
 * Spins the object about Y until any key is first pressed, then rotates it by left-drag unless the
 * cursor is over a non-kinematic rigidbody. LateUpdate separately sets the main camera's z to
 * minus a scroll-controlled distance clamped to 2..10, easing toward it when useDamper is on.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("IceEngine/Assist/RotateAndZoom")]
public class RotateAndZoom : MonoBehaviour {
	
	public bool useDamper = false;
	private float xSpeed = 25;
	private float ySpeed = 12;
	private float rSpeed = 30; 
	
	private float yMinLimit = -360;
	private float yMaxLimit = 360;
	
	private float minDis = 2;
	private float maxDis = 10;
	private float wheelSpeed = 10;
	
	private float initDis;
	private float x = 0.0f;
	private float y = 0.0f;
	private float distance;
	
	private Quaternion rotation;
	
	private bool roable = true;
	
	private float damper = 4.0f;

	// Use this for initialization
	void Start () {
		// initDis keeps its default of 0, so the first LateUpdate clamps distance up to minDis 2.
		distance = initDis;
		rotation = Quaternion.Euler(y, x, 0);
		if(GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(roable && Input.anyKey) {
			// Never reset, so the idle spin stops for good after the first key press.
			roable = false;
		}
		if(roable) {
			x -= Time.deltaTime * rSpeed;
			rotation = Quaternion.Euler(y, x, 0);
		}
		else {
			RaycastHit hit;
			Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100);
			// A missed raycast leaves hit.rigidbody null, so dragging still works over empty
			// space.
			if(hit.rigidbody && !hit.rigidbody.isKinematic) {
				return;
			}
			
			if (Input.GetMouseButton(0))
			{
				float horizontal = Input.GetAxis("Mouse X") * xSpeed;
				float vertical = Input.GetAxis("Mouse Y") * ySpeed;
				
				// A drag whose scaled horizontal delta is 1 or less is ignored, its vertical
				// motion included.
				if(Mathf.Abs(horizontal) > 1) {
					x -= horizontal;
					y += vertical;
					y = ClampAngle(y, yMinLimit, yMaxLimit);
					rotation = Quaternion.Euler(y, x, 0);
				}
			}
		}
		
		if(useDamper)
			transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * damper);
		else
			transform.rotation = rotation;
	}
	
	void LateUpdate() {
		distance -= Input.GetAxis("Mouse ScrollWheel") * wheelSpeed;
		distance = Mathf.Clamp(distance, minDis, maxDis);
		var position = Camera.main.transform.position;

		if(useDamper) {
			position.z = Mathf.Lerp(Camera.main.transform.position.z, -distance, Time.deltaTime * damper);
		}
		else {
			position.z = (-distance);
		}
		Camera.main.transform.position = position;
	}
	
	static float ClampAngle(float angle, float min, float max) {
		if(angle < -360)
			angle += 360;
		if(angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}
	
	Camera FindCamera() {
		if(GetComponent<Camera>()) {
			return GetComponent<Camera>();
		}
		return Camera.main;
	}
}
