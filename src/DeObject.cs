using UnityEngine;

/// <summary>
/// Plain wrapper of a scene object's Transform; transform is null once disposed.
/// </summary>
public class DeObject
{
    public Transform transform;

    public DeObject(Transform trans)
    {
        transform = trans;
        active = trans.gameObject.activeSelf;
    }

    public bool active { get; private set; }

    public virtual void SetActive(bool value)
    {
        active = value;
        transform.gameObject.SetActive(value);
    }

    public virtual void Dispose()
    {
        if (transform)
        {
            SetActive(false);
            transform = null;
        }
    }

    /// <summary>
    /// Sets the world x, or adds to it when relative; SetY and SetZ alike.
    /// </summary>
    public void SetX(float x, bool relative)
    {
        Vector3 pos = transform.position;
        pos.x = relative ? pos.x + x : x;
        transform.position = pos;
    }

    public void SetY(float y, bool relative)
    {
        Vector3 pos = transform.position;
        pos.y = relative ? pos.y + y : y;
        transform.position = pos;
    }

    public void SetZ(float z, bool relative)
    {
        Vector3 pos = transform.position;
        pos.z = relative ? pos.z + z : z;
        transform.position = pos;
    }

    public float GetX()
    {
        return transform.position.x;
    }

    public float GetZ()
    {
        return transform.position.z;
    }
}
