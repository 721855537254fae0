/*
 * Runs SDK setup once per process, even if the object is created again by later scene loads.
 */
using UnityEngine;
using IceEngine.Utils;

public class InitTaltetix : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene reloads; later instances just disable themselves.
    /// </summary>
    private static bool hasInit = false;
    void Awake()
    {
        if (hasInit)
        {
            this.enabled = false;
            return;
        }
        hasInit = true;

        RiseSdkListener.Instance.enabled = true;

        NetUtil.checkConnection(null, 3);

        // Initialisation of RiseSdk is deferred through IceTimer with a 0.5 second value.
        IceTimer.Start(0.5f, 1, null, () =>
        {
            RiseSdk.Instance.Init();
        }, true);
    }

    void Update()
    {
        // Update turns the component off on its first frame.
        this.enabled = false;
    }
}
