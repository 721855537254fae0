using UnityEngine;

/// <summary>
/// On the menu's root, which stays active: Escape runs the back command of the screen on top.
/// </summary>
public class BackKey : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BaseUI.OnBackCommand();
        }
    }
}
