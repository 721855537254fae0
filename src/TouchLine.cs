/*
 * Turns pointer movement into LineRenderer segments under one parent object, keeping each sampled
 * point in world and screen space for shape tests. InitTouchLine must run first to create the
 * lists, the parent and the prefab reference. Each GenerateTouchLine call samples the pointer. In
 * free mode it appends a segment from the previous point; in straight mode it replaces all
 * segments with one from the first touch point to the newest point. The recorded screen points
 * then act as a polygon for containment tests, and IsLinesClosed checks for self-overlap.
 * ReleaseLineParams and DestroyLineObjs reset the drawing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchLine
{
	private LineRenderer lineRenderObj;
	/// <summary>
	/// Only used to name segment objects and never reset, so names keep counting across clears.
	/// </summary>
	private int lineSegIdx;
	private List<Vector3> linePoints;
	/// <summary>
	/// Screen-space copies of linePoints, used as the polygon vertex list by the containment tests.
	/// </summary>
	private List<Vector3> screenPoints;
	public List<LineRenderer> lineRenderList;

	float lineWidth = 0.03f;
	/// <summary>
	/// A z of initPos (-100) marks that there is no previous sample; DestroyLineObjs restores this
	/// marker.
	/// </summary>
	private Vector3 lastPoint = new Vector3(0f,0f,-100f);
	private Vector3 curPoint;
	private Vector3 initPoint;
	private bool isStraightLine;
	private const float initPos = -100f;

	private GameObject lineOrigObj;
	private GameObject lineParentObj;

	public void InitTouchLine()
	{
		linePoints = new List<Vector3>();
		screenPoints = new List<Vector3>();
		lineRenderList = new List<LineRenderer>();

		lineParentObj = new GameObject("lineParent");
		lineOrigObj = Resources.Load("TouchLine/LineSegObj") as GameObject;
	}

	public void SetStraightLine(bool isStraight)
	{
		isStraightLine = isStraight;
	}

	public void SetFirstTouchPoint(Vector3 _vec)
	{
		initPoint = _vec;
	}

	public void GenerateLineSegment(Vector3 start,Vector3 end,bool destroyObj)
	{
		// Passing true removes every existing segment first, which is how straight mode keeps only
		// one line on screen.
		if(destroyObj)
		{
			DestroyLineObjs();
		}
		GameObject lineSegCopy = GameObject.Instantiate(lineOrigObj) as GameObject;
		lineSegCopy.name = "LineSeg" + lineSegIdx;
		lineSegCopy.transform.parent = lineParentObj.transform;
		lineSegCopy.transform.rotation = lineParentObj.transform.rotation;

		lineRenderObj = lineSegCopy.GetComponent<LineRenderer>(); 
		lineRenderObj.SetVertexCount(2);
		lineRenderObj.SetWidth(lineWidth,lineWidth);
		lineRenderObj.SetPosition(0,start);
		lineRenderObj.SetPosition(1,end);
		// Endpoints are read in the segment's local space, so they match world coordinates only
		// while its transform is at identity.
		lineRenderObj.useWorldSpace = false;

		lineSegIdx++;		

		lineRenderList.Add(lineRenderObj);
	}

	public void GenerateTouchLine()
	{
		curPoint = GetScreenToWorldPoint();

		// On the first sample after a reset nothing is drawn; only lastPoint is set below.
		if(lastPoint.z != initPos)
		{
			float lineDist = Vector3.Distance(lastPoint,curPoint);
			// Movement of 0.01 units or less returns without updating lastPoint, so small moves
			// build up until they pass the threshold.
			if(lineDist > 0.01f)
			{
				if(!isStraightLine)
				{
					GenerateLineSegment(lastPoint,curPoint,isStraightLine);
				}
					
				linePoints.Add(curPoint);
				screenPoints.Add(GetScreenPoint(curPoint));
			}
			else
			{
				return;
			}
		}

		// Rebuilds a single segment from initPoint to the newest point; after samples A, B and C
		// only initPoint to C remains.
		if(isStraightLine && linePoints.Count != 0)
		{
			int pointsNum = linePoints.Count;
			GenerateLineSegment(initPoint,linePoints[pointsNum - 1],isStraightLine);
		}

		lastPoint = curPoint;
	}

	public Vector3 GetScreenToWorldPoint()
	{
		// The depth is the camera's distance to z=0: a camera at z=-10 gives depth 10, which
		// reaches that plane when it looks straight along +z.
		Vector3 screenToWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,-Camera.main.transform.position.z));
		return screenToWorldPoint;
	}

	public Vector3 GetPhyWorldPoint()
	{
		Vector3 phyPoint = Vector3.zero;

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		// Returns Vector3.zero when the ray hits nothing within 10000 units, which looks the same
		// as a hit at the origin.
		if(Physics.Raycast(ray,out hit,10000.0f))
		{
			phyPoint = hit.point;
		}

		return phyPoint;
	}

	public static Vector3 GetScreenPoint(Vector3 worldPoint)
	{
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPoint);
		return screenPoint;
	}

	public bool IsPointInBounds(Bounds _bounds,Vector3 _point)
	{
		bool isPointInBound = false;
		Vector3 world_boundMin = _bounds.min;
		Vector3 world_boundMax = _bounds.max;

		Debug.Log("world_boundMin=" + _bounds.min + " world_boundMax=" + _bounds.max + "_point==" + _point);

		// Only x and z are compared with inclusive edges; y is ignored, so a point above or below
		// the box still counts as inside.
		if(_point.x >= world_boundMin.x && _point.x <= world_boundMax.x && _point.z >= world_boundMin.z && _point.z <= world_boundMax.z)
		{
			isPointInBound = true;
		}

		return isPointInBound;
	}

	public bool IsPointInRect(Rect _rect,Vector3 _point)
	{
		// Edges are inclusive, so a point exactly on the border is inside.
		if(_point.x >= _rect.xMin && _point.x <= _rect.xMax && _point.y >= _rect.yMin && _point.y <= _rect.yMax)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Neighbouring segments, whose ends touch, are not compared; the other pairs are compared with
	/// the first box shrunk by 10%.
	/// </summary>
	public bool IsLinesClosed()
	{
		bool isClosed = false;
		Bounds lineBound1,lineBound2;
		// Closure is judged by overlapping axis-aligned bounding boxes, not by exact segment
		// crossing.
		for(int i = 0;i < lineRenderList.Count;i++)
		{
			lineBound1 = lineRenderList[i].bounds;
			// Shrinking around the center makes boxes that only touch at their edges less likely
			// to count as overlapping.
			lineBound1.size *= 0.9f;
			// j stops at 1, so segment 0 is never the second box. With segments 0 to 3, i=0 checks
			// j=3 and j=2, so at least three segments are needed.
			for(int j = lineRenderList.Count - 1;j > 0;j--)
			{
				lineBound2 = lineRenderList[j].bounds;
				if(lineBound1.Intersects(lineBound2) && Mathf.Abs(i - j) > 1)
				{
					Debug.Log("find the lines closed111");
					isClosed = true;
					break;
				}
			}
			if(isClosed == true)
			{
				Debug.Log("find the lines closed222");
				break;
			}
		}
		return isClosed;
	}


	public bool IsBoundsInPolygon(Bounds _bounds)
	{
		bool isInPolygon = false;

		Vector3 bound_boundMin = GetScreenPoint(_bounds.min);
		Vector3 bound_boundMax = GetScreenPoint(_bounds.max);
		Vector3 bound_center = GetScreenPoint(_bounds.center);

		// The box counts as inside only if its min corner, max corner and center, projected to
		// screen, all give non-zero against the recorded polygon.
		if(ShapeUtility.IsPointInPolygon(bound_boundMin,screenPoints,(screenPoints.Count-1)) != 0 &&
			ShapeUtility.IsPointInPolygon(bound_boundMax,screenPoints,(screenPoints.Count-1)) != 0 &&
			ShapeUtility.IsPointInPolygon(bound_center,screenPoints,(screenPoints.Count-1)) != 0
			)
		{
			isInPolygon = true;
		}

		return isInPolygon;
	}

	public bool IsPointInPolygon(Vector3 _point)
	{
		bool isInPolygon = false;

		// Projects the world point to screen space so it matches the coordinates stored in
		// screenPoints.
		Vector3 point_convert = GetScreenPoint(_point);
		if(ShapeUtility.IsPointInPolygon(point_convert,screenPoints,(screenPoints.Count-1)) != 0)
		{
			isInPolygon = true;
		}

		return isInPolygon;
	}

	public void DestroyLineObjs()
	{
		// Resetting the marker makes the next sample start a new stroke instead of joining the old
		// one.
		lastPoint.z = initPos;
		lineRenderList.Clear();
		foreach (Transform childObj in lineParentObj.transform)
		{	
			GameObject lineObj = childObj.gameObject;
			// Unity destroys queued objects at the end of the frame, so they stay children until
			// then.
			GameObject.Destroy(lineObj.GetComponent<LineRenderer>());
			GameObject.Destroy(lineObj);
		}
	}

	public void ReleaseLineParams(bool clearPolygon)
	{
		linePoints.Clear();
		lineRenderList.Clear();
		// With false, screenPoints survive, so containment tests still use the last shape after
		// the lines are removed.
		if(clearPolygon)
		{
			screenPoints.Clear();
		}

		DestroyLineObjs();

		// Returns to free-drawing mode, so straight mode must be set again for the next stroke.
		isStraightLine = false;
	}

	/*************Get point_XMaxandMin and their index in screenPoints********/

	private int GetXMinVectorIndex()
	{
		float xMinValue;
		int xMinIdx;

		// Reading index 0 throws on an empty list; the strict comparison keeps the earliest index
		// on ties.
		xMinValue = screenPoints[0].x;
		xMinIdx = 0;
		for(int i = 0;i < screenPoints.Count;i++)
		{
			if(screenPoints[i].x < xMinValue)
			{
				xMinValue = screenPoints[i].x;
				xMinIdx = i; 
			}
		}
		return xMinIdx;
	}

	private int GetXMaxVectorIndex()
	{
		float xMaxValue;
		int xMaxIdx;

		xMaxValue = screenPoints[0].x;
		xMaxIdx = 0;
		for(int i = 0;i < screenPoints.Count;i++)
		{
			if(screenPoints[i].x > xMaxValue)
			{
				xMaxValue = screenPoints[i].x;
				xMaxIdx = i; 
			}
		}

		return xMaxIdx;
	}

	private int GetYMinVectorIndex()
	{
		float yMinValue;
		int yMinIdx;

		yMinValue = screenPoints[0].y;
		yMinIdx = 0;
		for(int i = 0;i < screenPoints.Count;i++)
		{
			if(screenPoints[i].y < yMinValue)
			{
				yMinValue = screenPoints[i].y;
				yMinIdx = i; 
			}
		}

		return yMinIdx;
	}

	private int GetYMaxVectorIndex()
	{
		float yMaxValue;
		int yMaxIdx;

		yMaxValue = screenPoints[0].y;
		yMaxIdx = 0;
		for(int i = 0;i < screenPoints.Count;i++)
		{
			if(screenPoints[i].y > yMaxValue)
			{
				yMaxValue = screenPoints[i].y;
				yMaxIdx = i; 
			}
		}

		return yMaxIdx;
	}
	//end

	private Vector3 GetReversePointYZ(Vector3 _tempVec)
	{
		// Swaps y and z, so (1,2,3) becomes (1,3,2).
		Vector3 reversePoint = new Vector3(_tempVec.x,_tempVec.z,_tempVec.y);
		return reversePoint;
	}
}
