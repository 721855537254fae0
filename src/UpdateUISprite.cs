/*
 * One-shot editor tool that walks a hierarchy, assigns the given atlas and font to every UISprite
 * and UILabel, and shifts their depths.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UpdateUISprite : MonoBehaviour {
    public UIAtlas atlas;
    public UIFont font;
    public Transform root;
    public int depthAdd = 0;

    void Update() {
        // Disabled first, so the pass runs only once even when a check below fails; re-enabling
        // the component runs it again.
        this.enabled = false;
        if (root == null) {
            Debug.LogError("must assigned exist root");
            return;
        }
        if (atlas == null) {
            Debug.LogError("must assigned UIAtlas first");
            return;
        }
        if (font == null) {
            Debug.LogError("must assigned UIFont first");
            return;
        }

        // Logs the total number of descendants under root.
        Debug.LogWarning("child count, " + searchChild(root));
    }

    /// <summary>
    /// Recursive walk returning the number of all descendants; for a root with two children, one of
    /// which has three children, it returns 2 plus 3, which is 5.
    /// </summary>
    int searchChild(Transform trans) {
        int childCount = trans.childCount;
        int total = childCount;
        Transform child;
        UISprite sprite;
        UILabel label;

        for (int i = childCount - 1; i >= 0; --i) {
            child = trans.GetChild(i);

            if (child.childCount > 0) {
                total += searchChild(child);
            }

            sprite = child.GetComponent<UISprite>();
            if (sprite != null) {
                sprite.atlas = atlas;
                // Depth is added to, not set, so each extra run shifts depths by depthAdd again.
                sprite.depth += depthAdd;
            }

            label = child.GetComponent<UILabel>();
            if (label != null) {
                label.font = font;
                label.depth += depthAdd;
            }
        }

        return total;
    }
}
