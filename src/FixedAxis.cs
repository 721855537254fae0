/*
 * Each frame, restores the chosen Euler angle axes, or all of them, to the values captured in
 * Awake.
 */
using UnityEngine;

public class FixedAxis : MonoBehaviour {
    public bool fixAll = false;
    public bool fixX = false;
    public bool fixY = false;
    public bool fixZ = false;

    private Transform trans;
    private Vector3 originAngle = Vector3.zero;

    void Awake()
    {
        trans = this.transform;
        // The rotation at Awake is the reference that every fixed axis is pinned to.
        originAngle = trans.eulerAngles;
    }

	// Update is called once per frame
	void Update () {
        if (fixAll)
        {
            trans.eulerAngles = originAngle;
        }
        else
        {
            // Unfixed axes keep whatever value they have this frame; only the flagged ones are
            // overwritten.
            Vector3 ang = trans.eulerAngles;
            if (fixX) ang.x = originAngle.x;
            if(fixY) ang.y = originAngle.y;
            if(fixZ) ang.z = originAngle.z;
            trans.eulerAngles = ang;
        }
	}
}
