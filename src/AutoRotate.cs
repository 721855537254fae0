/*
 * Spins the object every frame by rotateAngle scaled by a per-axis speed. When mouseEnabled, a
 * left-button flick that starts over the object's collider boosts that speed. The boost then
 * decays by damping each frame back to the baseline captured in Awake. setColliderType strips the
 * other collider kinds and reuses or adds one of the chosen kind, so its bounds can be tested
 * against the mouse ray; _AutoRotate calls it lazily when no collider is assigned.
 */
using UnityEngine;

/// <summary>
/// Auto Rotate Around Object.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu ("IceEngine/Assist/AutoRotate")]
public class AutoRotate : MonoBehaviour
{
	private Transform m_trans;
	private bool mouseDown;
	private Vector3 mousePosition;
	private Vector3 mouseDownPosition;
	private float mouseDownTime;
	/// <summary>
	/// Baseline speed that every boosted axis decays back to; Awake keeps it non-negative.
	/// </summary>
	private Vector3 originRotateSpeed;

	[HideInInspector]
	public Collider coli;
	[HideInInspector]
	public CommonEnum.ColliderType colliderType = CommonEnum.ColliderType.Box;
	public bool reverse = false;	//是否反向旋转
	[HideInInspector]
	public float damping=0.98f;
	[HideInInspector]
	public float mouseMomentum=3;	//鼠标动能系数
	public Camera _camera;
	[HideInInspector]
	public bool mouseEnabled = false;	//是否启动鼠标点击加速
	public Vector3 rotateAngle = Vector3.forward;
	public Vector3 rotateSpeed = Vector3.one;
	
	//==========================================================

	void Awake ()
	{
		this.enabled = true;
		m_trans = this.transform;
		// Snapshot of the inspector speed; the flick and decay formulas below measure against it,
		// not against the changing rotateSpeed.
		this.originRotateSpeed = this.rotateSpeed;
		_camera = _camera != null ? _camera : Camera.main;
		// If any axis is negative the whole baseline becomes (1,1,1), since the decay below
		// compares speed magnitudes against it.
		if(originRotateSpeed.x<0 || originRotateSpeed.y<0 || originRotateSpeed.z<0) originRotateSpeed = Vector3.one;
	}
	
	//==========================================================

	void Update ()
	{
		_AutoRotate();
	}

	void _AutoRotate()
	{
		if(mouseEnabled){
			mousePosition = Input.mousePosition;
			// With coli null the early return in setColliderType cannot fire, so this yields a
			// collider of the current type for the press test below.
			if(coli==null) setColliderType(colliderType);

			// Release is tested first and only counts when the matching press hit the collider, so
			// a drag begun elsewhere gives no boost.
			if(mouseDown && Input.GetMouseButtonUp(0)){
				mouseDown = false;
				// Drag in pixels per second times mouseMomentum, pointing from the release point
				// back to the press point.
				Vector3 vector = (mouseDownPosition-mousePosition) * mouseMomentum / (Time.realtimeSinceStartup-mouseDownTime);
				// Each axis gains half the sum of the other two components. Example: press minus
				// release (100,0,0) over 0.5 s with momentum 3 gives (600,0,0), so the y and z
				// speeds rise 300 above baseline and x stays at baseline.
				rotateSpeed.x = originRotateSpeed.x+(vector.y + vector.z) * 0.5f;
				rotateSpeed.y = originRotateSpeed.y+(vector.x + vector.z) * 0.5f;
				rotateSpeed.z = originRotateSpeed.z+(vector.x + vector.y) * 0.5f;
			}
			else if(Input.GetMouseButtonDown(0)){
				if(coli.bounds.IntersectRay(_camera.ScreenPointToRay(mousePosition))){
					mouseDown = true;
					mouseDownPosition = mousePosition;
					mouseDownTime = Time.realtimeSinceStartup;
				}
			}
		}
		Vector3 eulerAngle = rotateAngle*Time.deltaTime;
		// Clamped to at most 1 so a boost can only shrink.
		damping = damping>1 ? 1 : damping;
		if(eulerAngle.x!=0){
			// Magnitude above baseline shrinks geometrically each frame, not each second (speed
			// 10, damping 0.98 gives 9.8 next frame). Once at or below baseline it snaps to the
			// positive baseline, so a negative boost also ends turning the positive way. Axes
			// whose rotateAngle is zero are left untouched.
			if(rotateSpeed.x>0) rotateSpeed.x = rotateSpeed.x>originRotateSpeed.x ? rotateSpeed.x*damping : originRotateSpeed.x;
			else rotateSpeed.x = -rotateSpeed.x>originRotateSpeed.x ? rotateSpeed.x*damping : originRotateSpeed.x;
			eulerAngle.x*=!reverse ? rotateSpeed.x : -rotateSpeed.x;
		}
		if(eulerAngle.y!=0){
			if(rotateSpeed.y>0) rotateSpeed.y = rotateSpeed.y>originRotateSpeed.y ? rotateSpeed.y*damping : originRotateSpeed.y;
			else rotateSpeed.y = -rotateSpeed.y>originRotateSpeed.y ? rotateSpeed.y*damping : originRotateSpeed.y;
			eulerAngle.y*=!reverse ? rotateSpeed.y : -rotateSpeed.y;
		}
		if(eulerAngle.z!=0){
			if(rotateSpeed.z>0) rotateSpeed.z = rotateSpeed.z>originRotateSpeed.z ? rotateSpeed.z*damping : originRotateSpeed.z;
			else rotateSpeed.z = -rotateSpeed.z>originRotateSpeed.z ? rotateSpeed.z*damping : originRotateSpeed.z;
			eulerAngle.z*=!reverse ? rotateSpeed.z : -rotateSpeed.z;
		}
		// Transform.Rotate takes degrees in local space, so rotateAngle is degrees per second at
		// speed 1.
		m_trans.Rotate(eulerAngle);
	}
	
	//==========================================================
	
	public void setColliderType(CommonEnum.ColliderType value)
	{
		// A null coli forces a rebuild even when the type is unchanged.
		if(colliderType==value && coli!=null) return;
		colliderType = value;
		switch(colliderType){
		case CommonEnum.ColliderType.Box:
			// Destroy takes effect at the end of the frame; the lookup below only asks for the
			// kept kind.
			this.removeColliders<SphereCollider>();
			this.removeColliders<CapsuleCollider>();
			this.removeColliders<MeshCollider>();
			this.removeColliders<WheelCollider>();
			this.removeColliders<TerrainCollider>();
			coli = this.gameObject.GetComponent<BoxCollider>();
			if(coli==null) coli = this.gameObject.AddComponent<BoxCollider>();
			break;
		case CommonEnum.ColliderType.Sphere:
			this.removeColliders<BoxCollider>();
			this.removeColliders<CapsuleCollider>();
			this.removeColliders<MeshCollider>();
			this.removeColliders<WheelCollider>();
			this.removeColliders<TerrainCollider>();
			coli = this.gameObject.GetComponent<SphereCollider>();
			if(coli==null) coli = this.gameObject.AddComponent<SphereCollider>();
			break;
		case CommonEnum.ColliderType.Capsule:
			this.removeColliders<BoxCollider>();
			this.removeColliders<SphereCollider>();
			this.removeColliders<MeshCollider>();
			this.removeColliders<WheelCollider>();
			this.removeColliders<TerrainCollider>();
			coli = this.gameObject.GetComponent<CapsuleCollider>();
			if(coli==null) coli = this.gameObject.AddComponent<CapsuleCollider>();
			break;
		case CommonEnum.ColliderType.Mesh:
			this.removeColliders<BoxCollider>();
			this.removeColliders<SphereCollider>();
			this.removeColliders<CapsuleCollider>();
			this.removeColliders<WheelCollider>();
			this.removeColliders<TerrainCollider>();
			coli = this.gameObject.GetComponent<MeshCollider>();
			if(coli==null) coli = this.gameObject.AddComponent<MeshCollider>();
			break;
		case CommonEnum.ColliderType.Wheel:
			this.removeColliders<BoxCollider>();
			this.removeColliders<SphereCollider>();
			this.removeColliders<CapsuleCollider>();
			this.removeColliders<MeshCollider>();
			this.removeColliders<TerrainCollider>();
			coli = this.gameObject.GetComponent<WheelCollider>();
			if(coli==null) coli = this.gameObject.AddComponent<WheelCollider>();
			break;
		case CommonEnum.ColliderType.Terrain:
			this.removeColliders<BoxCollider>();
			this.removeColliders<SphereCollider>();
			this.removeColliders<CapsuleCollider>();
			this.removeColliders<MeshCollider>();
			this.removeColliders<WheelCollider>();
			coli = this.gameObject.GetComponent<TerrainCollider>();
			if(coli==null) coli = this.gameObject.AddComponent<TerrainCollider>();
			break;
		// An unlisted type leaves coli and the existing colliders as they were.
		default:
			break;
		}
	}
	
	/// <summary>
	/// Destroys every component of type T on this GameObject.
	/// </summary>
	void removeColliders<T>() where T : Component
	{
		foreach(T c in gameObject.GetComponents<T>()){
			if(c!=null) GameObject.Destroy(c);
		}
	}
}
