/*
 * At random real-time intervals drawn from IntervalTimeRange, spawns a random number of randomly
 * chosen prefabs at uniformly random points inside the required BoxCollider's world bounds,
 * optionally parenting them under ObjParent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Object generator.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu ("IceEngine/Assist/ObjGenerator")]
public class ObjGenerator : MonoBehaviour
{
	public List<GameObject> Prefebs = new List<GameObject>();
	public Vector2 RandomNumRange;
	public Vector2 IntervalTimeRange;
	public Transform ObjParent;

	private float _lastTime;
	private float _deltaTime;
	//---------------------------------

	// Use this for initialization
	void Start ()
	{
		_lastTime = Time.realtimeSinceStartup;
		_deltaTime = Random.Range(IntervalTimeRange.x, IntervalTimeRange.y);
	}

	// Update is called once per frame
	void FixedUpdate ()
	{
		if(Time.realtimeSinceStartup-_lastTime>_deltaTime){
			_lastTime = Time.realtimeSinceStartup;
			_deltaTime = Random.Range(IntervalTimeRange.x, IntervalTimeRange.y);
			// The float draw is truncated, so a range of (1, 4) gives 1 to 3 except on an exact 4.
			int num = (int)Random.Range(RandomNumRange.x, RandomNumRange.y);
			GameObject go;
			Bounds bd = transform.GetComponent<BoxCollider>().bounds;
			Vector3 ge_pos = Vector3.zero;
			while(num-->0){
				// The integer overload excludes its maximum, so each index is valid; Prefebs must
				// hold at least one entry.
				go = Instantiate(Prefebs[Random.Range(0, Prefebs.Count)]) as GameObject;
				ge_pos.x = Random.Range(bd.min.x, bd.max.x);
				ge_pos.y = Random.Range(bd.min.y, bd.max.y);
				ge_pos.z = Random.Range(bd.min.z, bd.max.z);
				go.transform.position = ge_pos;
				if(ObjParent!=null) go.transform.parent = ObjParent;
			}
		}
	}
}
