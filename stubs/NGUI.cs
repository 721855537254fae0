// Stand-in for the NGUI user-interface plug-in, written from this project's callers: plain data
// components that keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
    public int depth;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont font;
}

public class UIPanel : MonoBehaviour
{
    // The active, enabled widgets under this panel, gathered on each read.
    public List<UIWidget> widgets
    {
        get
        {
            List<UIWidget> list = new List<UIWidget>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
                if (w.enabled && w.gameObject.activeInHierarchy)
                    list.Add(w);
            return list;
        }
    }
}

public class UICamera : MonoBehaviour
{
    // The hit of the last tapped button.
    public static RaycastHit lastHit;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
