/*
 * Keeps the object on a circle around target in the plane perpendicular to _rotateAxis. It places
 * the object by angle, in radians through Mathf.Sin and Mathf.Cos, at a radius that shifts
 * linearly with the angle. setAngle does the placement after clamping or wrapping the angle to
 * angleRange, and the other setters change one parameter and rerun it with force. With isMouseOn,
 * a left-button flick tweens curAngle through Go; LookAtTarget works the other way, deriving angle
 * from the current position.
 */
using UnityEngine;

/// <summary>
/// Rotate around an object with a circular path.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu ("IceEngine/Assist/RotateAroundObj")]
public class RotateAroundObj : MonoBehaviour
{
	[HideInInspector]
	public float angle;								//围绕目标物体旋转的角度
	[HideInInspector]
	public Vector2 angleRange;						//角度范围
	[HideInInspector]
	public CommonEnum.Axis rotateMoveDir = CommonEnum.Axis.Y;	//旋转方向轴(一般与ratateAxis匹配以不变向)
	[HideInInspector]
	public Vector2 angleDeltaDisRate=Vector2.zero;	//角度和距离变化比x/y定义前两个角度对应的rate从大到小。小距离对应的rate为正则距离随着角度减小放大
	[HideInInspector]
	public Vector3 offset;							//位置偏移
	[HideInInspector]
	public float dis;								//旋转半径
	[HideInInspector]
	public bool isMouseOn;							//鼠标点击绕物体自转
	[HideInInspector]
	public float mouseMomentum=3;					//鼠标动能系数
	[HideInInspector]
	public bool inverseMouseDir;						//鼠标方向反向
	public Transform target;
	public bool isLookAt=true;
	public Vector3 lookAtWorldUp = Vector3.up;		//grearLook的时候相对目标点的up量

	[HideInInspector]
	public CommonEnum.Axis _rotateAxis = CommonEnum.Axis.Y;
	//--------------------------------------------
	//unity 反射机制修改属性的编辑器内变化问题
	private float delta;
	private Vector3 _targetPos;
	private Vector3 mousePosition;
	private bool mouseDown;
	private Vector3 mouseDownPosition;
	private float mouseDownTime; 
	
	public bool TestLookAt=false;
	public bool Loop=false;

	//-------------------------------------------
	// Use this for initialization
	void Awake()
	{
		this.enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
		//更新绕物体的旋转物体位置
		if(isMouseOn){
			// Mouse mode requires a target and throws every frame until one is set.
			if(target==null) throw new System.Exception("Target must be setted an object!");
			mousePosition = Input.mousePosition;
			if(mouseDown && Input.GetMouseButtonUp(0)){
				mouseDown = false;
				// Example for rotateMoveDir Y: a 200 px vertical drag in 0.5 s gives velocity.y
				// 400. With momentum 3 the tween lasts 1200*0.001 = 1.2 s, and on an 800 px high
				// screen with range 0..3.14 the angle moves 400/800*3.14 = 1.57.
				Vector3 m_velocity = (mouseDownPosition-mousePosition)/(Time.realtimeSinceStartup-mouseDownTime);
				Vector3 vector = m_velocity*mouseMomentum;
				float time=0,delta=0;
				float R = angleRange.y-angleRange.x;
				switch(rotateMoveDir){
				    case CommonEnum.Axis.X : 
						time = (vector.x<0 ? -vector.x : vector.x)*0.001f;
						delta = m_velocity.x/Screen.width*R;
				        break;
				    case CommonEnum.Axis.Y : 
						time = (vector.y<0 ? -vector.y : vector.y)*0.001f;
						delta = m_velocity.y/Screen.height*R;
				        break;
				    case CommonEnum.Axis.Z : 
						time = (vector.z<0 ? -vector.z : vector.z)*0.001f;
						delta = m_velocity.z/(Screen.width<=Screen.height ? Screen.height : Screen.width)*R;
				        break;
				}
				Go.killAllTweensWithTarget(this);
				// The tween sets the property named "curAngle", so each step goes through setAngle
				// and its clamping.
				Go.to(this, time, new GoTweenConfig().floatProp("curAngle", angle+(!inverseMouseDir ? delta : -delta)));
			}
			else if(Input.GetMouseButtonDown(0)){
				mouseDown = true;
				mouseDownPosition = mousePosition;
				mouseDownTime = Time.realtimeSinceStartup; 
			}
		}
		//设置目标物体从当前位置指向目标点
		if(TestLookAt){
			LookAtTarget();
			TestLookAt = false;
		}
	}

	//==============================================
	public float curAngle
	{
		get{return angle;}
		set{setAngle(value);}
	}

	public void setAngle(float value, bool force=false)
	{
		// Infinite or NaN input, such as from a zero-length press time, keeps the current angle.
		value = (!float.IsInfinity(value) && !float.IsNaN(value)) ? value : angle;
		// Loop jumps to the opposite end instead of wrapping by the range width: with range
		// 0..6.28, 6.5 becomes 0.
		if(Loop) value = value<angleRange.x ? angleRange.y : (value>angleRange.y ? angleRange.x : value);
		else value = value<angleRange.x ? angleRange.x : (value>angleRange.y ? angleRange.y : value);
		if(target==null) return;
		// An unchanged angle skips repositioning unless force is set, which the parameter setters
		// use.
		if(!force && Mathf.Approximately(value, angle)) return;
		angle = value;
		Vector3 targetPos = target.position;
		Vector3 pos = transform.position;
		// A zero or negative radius is measured from the current position and stored.
		dis = dis>0 ? dis : GetDis();
		float ndis = dis;
		// Example: dis 5, range 0..1, rate (0, 2) and value 0.5 give ndis 5 + 0.5*2 = 6, so the
		// radius grows as the angle falls below the range maximum.
		ndis+=(angleRange.y-value)*angleDeltaDisRate.y+(angleRange.x-value)*angleDeltaDisRate.x;
		// The coordinate along _rotateAxis keeps its current value; rotateMoveDir picks which
		// in-plane axis takes the sine.
		switch(_rotateAxis){
		    case CommonEnum.Axis.X : 
				if(rotateMoveDir==CommonEnum.Axis.Y){
					pos.y = targetPos.y + ndis*Mathf.Sin(value);
					pos.z = targetPos.z + ndis*Mathf.Cos(value);
				}
				else{
					pos.y = targetPos.y + ndis*Mathf.Cos(value);
					pos.z = targetPos.z + ndis*Mathf.Sin(value);
				}
				break;
		    case CommonEnum.Axis.Y : 
				if(rotateMoveDir==CommonEnum.Axis.X){
					pos.x = targetPos.x + ndis*Mathf.Sin(value);
					pos.z = targetPos.z + ndis*Mathf.Cos(value);
				}
				else{
					pos.x = targetPos.x + ndis*Mathf.Cos(value);
					pos.z = targetPos.z + ndis*Mathf.Sin(value);
				}
				break;
		    default : 
				if(rotateMoveDir==CommonEnum.Axis.X){
					pos.x = targetPos.x + ndis*Mathf.Sin(value);
					pos.y = targetPos.y + ndis*Mathf.Cos(value);
				}
				else{
					pos.x = targetPos.x + ndis*Mathf.Cos(value);
					pos.y = targetPos.y + ndis*Mathf.Sin(value);
				}
				break;
		}
		transform.position = pos;
		if(isLookAt) transform.LookAt(target.position+offset, lookAtWorldUp);
	}

	/// <summary>
	/// Refresh the dis.
	/// </summary>
	/// <returns>distance</returns>
	public float GetDis()
	{
		// Radius in the plane perpendicular to _rotateAxis, ignoring any offset along that axis;
		// target must be set.
		float disX=0, disY=0;
		Vector3 pos = transform.position,targetPos = target.position;
		switch(_rotateAxis){
		    case CommonEnum.Axis.X : 
				disX = pos.y-targetPos.y;
				disY = pos.z-targetPos.z;
		        break;
		    case CommonEnum.Axis.Y : 
				disX = pos.x-targetPos.x;
				disY = pos.z-targetPos.z;
		        break;
		    default : 
				disX = pos.x-targetPos.x;
				disY = pos.y-targetPos.y;
		        break;
		}
		return Mathf.Sqrt(disX*disX+disY*disY);
	}

	public void LookAtTarget()
	{
		if(target==null) return;
		transform.LookAt(target.position+offset, lookAtWorldUp);
		float disX=0, disY=0;
		Vector3 pos = transform.position,targetPos = target.position;
		// disX and disY mirror setAngle's sine and cosine assignments, so Atan2 of them returns
		// the angle that placement would use.
		switch(_rotateAxis){
		    case CommonEnum.Axis.X : 
				if(rotateMoveDir==CommonEnum.Axis.Y){
					disX = pos.y-targetPos.y;
					disY = pos.z-targetPos.z;
				}
				else{
					disY = pos.y-targetPos.y;
					disX = pos.z-targetPos.z;
				}
		        break;
		    case CommonEnum.Axis.Y : 
				if(rotateMoveDir==CommonEnum.Axis.X){
					disX = pos.x-targetPos.x;
					disY = pos.z-targetPos.z;
				}
				else{
					disY = pos.x-targetPos.x;
					disX = pos.z-targetPos.z;
				}
		        break;
		    default : 
				if(rotateMoveDir==CommonEnum.Axis.X){
					disX = pos.x-targetPos.x;
					disY = pos.y-targetPos.y;
				}
				else{
					disY = pos.x-targetPos.x;
					disX = pos.y-targetPos.y;
				}
		        break;
		}
		// Sets angle directly, without clamping to angleRange or moving the object.
		angle = Mathf.Atan2(disX, disY);
	}

	public void SetRotateAxis(CommonEnum.Axis value)
	{
		if(target==null || _rotateAxis==value) return;
		_rotateAxis = value;
		// setDistance skips the reposition when the new radius matches the stored one.
		setDistance(GetDis());
	}

	public void setOffset(Vector3 value)
	{
		if(target==null) return;
		offset = value;
		setAngle(angle, true);
	}

	public void setAngleRange(Vector2 value)
	{
		if(target==null) return;
		// Equal bounds are allowed and pin the angle to one value.
		if(value.y<value.x) throw new System.Exception("Angle Range's Y value must be greater then the X value!");
		angleRange = value;
		setAngle(angle, true);
	}
	
	public void setAngleDeltaDisRate(Vector2 value)
	{
		if(target==null) return;
		angleDeltaDisRate = value;
		setAngle(angle, true);
	}

	public void setDistance(float value)
	{
		if(target==null || Mathf.Approximately(dis, value)) return;
		dis = value;
		setAngle(angle, true);
	}
}
