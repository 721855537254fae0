/// <summary>
/// Holds shared enums for direction, collider kind and axis.
/// </summary>
public static class CommonEnum
{
    public enum DIR
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    public enum ColliderType
    {
        Box,
        Sphere,
        Capsule,
        Mesh,
        Wheel,
        Terrain
    }

    public enum Axis
    {
        X,
        Y,
        Z
    }
}
