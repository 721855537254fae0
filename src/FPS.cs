using UnityEngine;

/// <summary>
/// FPS计算器
/// 注意：该脚本默认是隐藏的
/// </summary>
[ExecuteInEditMode]
public class FPS : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of each averaging window; the readout only refreshes once this much time
    /// has passed.
    /// </summary>
    public float updateInterval = 0.5F;
    private float scaleX = 1.0f;
    private float scaleY = 1.0f;

    void Start()
    {
        trans = this.transform;
        // Starts hidden; Update and OnGUI only run after something activates this object again.
        this.gameObject.SetActive(false);
    }

    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval
    Transform trans;
    Canvas lastCanvas;
    string s = " ";

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Sums per-frame rates scaled by timeScale, so a paused frame (timeScale 0) counts 0;
        // averaged below, e.g. 30 frames summing 1800 give 60.00.
        accum += Time.timeScale > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;

            // Integer division by 1048576 truncates to whole megabytes, e.g. 3,145,727 bytes shows
            // "2MB".
            string sTotalMem = (Profiler.usedHeapSize / 1048576) + "MB";

            string format = System.String.Format("{0:F2}", fps);

            s = format + " / " + sTotalMem;
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    const int ONE_MB = 1048576;
    private void OnGUI()
    {
        var pos = trans.position;
        // Button rect follows the transform position in screen pixels, scaled by scaleX/scaleY;
        // the click result is discarded.
        bool bClick = GUI.Button(new Rect(pos.x * scaleX, trans.position.y * scaleY, 100 * scaleX, 40 * scaleY), s);
    }
}
