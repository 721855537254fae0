/*
 * Tilts the object while the left button is held and eases it back on release. On each frame of a
 * hold, the press-minus-current mouse offset, divided by seconds held and multiplied by
 * mouseMomentum, is passed to setRotate as Euler angles. setRotate clamps each axis and holds
 * disabled axes at the rest tilt. On release a Go tween drives the curRotate property back to
 * _originRotate, and its setter routes every tween step through setRotate.
 */
using UnityEngine;

/// <summary>
/// ElasticRotateBoard. 弹力面板
/// 弹力转动面板,当面板旋转到一定角度后松开面板,时间缓动到原始角度
/// 设定转动条件senseDir 鼠标旋转方向
/// setRotate(value) 设置面板旋转,可用来设置面板角度
/// </summary>
[AddComponentMenu("IceEngine/Assist/ElasticRotateBoard")]
public class ElasticRotateBoard : MonoBehaviour {
	
	public GoEaseType easeType = GoEaseType.Linear;
	public Vector3 senseDir = Vector3.one;
	public Vector3 minRotateAngle,maxRotateAngle;			//欧拉角的x,y,z最值
	public float mouseMomentum=1f;					//鼠标动能系数
	public float easeDuration = 1f;					//归位动画持续时间
	public bool isLocal=false;						//面板旋转方式,如果为true,则采用本地旋转
	public bool inverse = false;					//鼠标方向反向
	
	private Vector3 _originRotate;
	private Vector3 _curRotate;
	private Vector3 mousePosition;
	private bool mouseDown;
	private Vector3 mouseDownPosition;
	private float mouseDownTime; 
	//----------------------------------------

	// Use this for initialization
	void Awake ()
	{
		this.enabled = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		mousePosition = Input.mousePosition;
		if(mouseDown){
			Vector3 vector = (mouseDownPosition-mousePosition)*mouseMomentum/(Time.realtimeSinceStartup-mouseDownTime);
			setRotate(vector);
			if(Input.GetMouseButtonUp(0)){
				mouseDown = false;
				// Stops any earlier return tween so two tweens do not write curRotate at once.
				Go.killAllTweensWithTarget(this);
				// The tween finds the property by the name "curRotate", so the string and the
				// property must match.
				Go.to(this, easeDuration, new GoTweenConfig().vector3Prop("curRotate", _originRotate).setEaseType(easeType));
			}
		}
		else{
			if(Input.GetMouseButtonDown(0)){
				mouseDown = true;
				mouseDownPosition = mousePosition;
				mouseDownTime = Time.realtimeSinceStartup; 
			}
		}
	}

	/// <summary>
	/// 设置当前旋转量(避开旋转方向定义)
	/// </summary>
	/// <param name="ro">当前旋转量</param>
	public void setRotate(Vector3 ro, bool isInEditor = false)
	{
		if(isInEditor){	//在编辑器中设置旋转近平甸旋转量
			ro.x = ro.x>maxRotateAngle.x ? maxRotateAngle.x : (ro.x<minRotateAngle.x ? minRotateAngle.x : ro.x);
			ro.y = ro.y>maxRotateAngle.y ? maxRotateAngle.y : (ro.y<minRotateAngle.y ? minRotateAngle.y : ro.y);
			ro.z = ro.z>maxRotateAngle.z ? maxRotateAngle.z : (ro.z<minRotateAngle.z ? minRotateAngle.z : ro.z);
			// Only this branch changes the rest tilt that releases return to.
			_originRotate = ro;
		}
		else{ //在其它脚本中设置旋转时根据方向限制旋转
			// Example: senseDir.x 1, range -30..30 and ro.x 45 give 30; with senseDir.x 0 the axis
			// stays at the rest tilt.
			if(senseDir.x>0) ro.x = ro.x>maxRotateAngle.x ? maxRotateAngle.x : (ro.x<minRotateAngle.x ? minRotateAngle.x : ro.x);
			else ro.x = _originRotate.x;
			if(senseDir.y>0) ro.y = ro.y>maxRotateAngle.y ? maxRotateAngle.y : (ro.y<minRotateAngle.y ? minRotateAngle.y : ro.y);
			else ro.y = _originRotate.y;
			if(senseDir.z>0) ro.z = ro.z>maxRotateAngle.z ? maxRotateAngle.z : (ro.z<minRotateAngle.z ? minRotateAngle.z : ro.z);
			else ro.z = _originRotate.z;
		}
		_curRotate = ro;
		if(isLocal) transform.localRotation = Quaternion.Euler(ro);
		else transform.rotation = Quaternion.Euler(ro);
	}
	
	public Vector3 curRotate{
		// The current tilt as last set (signed), so the release tween starts from it.
		get{return _curRotate;}
		set{setRotate(value);}
	}
}
