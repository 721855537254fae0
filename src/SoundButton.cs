/*
 * Toggle that mirrors and sets the sound-off flag. Setting soundOff stores the flag in LocalDB,
 * makes exactly one of the first two btns active and broadcasts SOUND_OFF. Update runs once after
 * Awake to sync from storage, then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SoundButton : MonoBehaviour {

    public bool soundOff
    {
        set
        {
            LocalDB.soundOff = value;
            btns[0].SetActive(!value);
            btns[1].SetActive(value);
            IceEngine.Patterns.Facade.Instance.SendNotification((int)Notifications.SOUND_OFF,value);
        }
    }

    public List<GameObject> btns = new List<GameObject>(3);
    // Use this for initialization
    void Awake () {
        enabled = true;

    }
	
	void Update () {
	    soundOff = LocalDB.soundOff;
        this.transform.GetComponent<Toggle>().isOn = !LocalDB.soundOff;
        enabled = false;
    }

    public void BtnOnClick(GameObject obj)
    {
    }

    public void ToggleValueChange()
    {
        // A checked toggle means sound is on.
        if (transform.GetComponent<Toggle>().isOn)
        {
            soundOff = false;
        }
        else
        {
            soundOff = true;
        }
    }
}
