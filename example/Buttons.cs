// The host's button wiring, as the scenes' UI plug-ins would do it: an NGUI-style button sends a message to its
// target when tapped; a hold button (nitro, brake) reports press and release.
using UnityEngine;

public class ButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public bool passSelf;
}

public class PressButton : MonoBehaviour
{
    public System.Action onPress, onRelease;
}
