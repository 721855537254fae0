/*
 * Reports a close pass to the game UI when a collider whose root has no CheckStation leaves this
 * trigger above the high-speed threshold.
 */
using UnityEngine;

public class BrushPastDetect : MonoBehaviour {
    
	private void Awake()
	{
		this.enabled = false;
    }
    private void OnTriggerExit(Collider col)
    {
        if (Game.Instance.moveSpeed.z > Global.instance.highSpeed && col.transform.root.GetComponent<CheckStation>() == null)
        {
            GameUI.Instance.brushPastNpcCar();
        }
       
    }

}
