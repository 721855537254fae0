/*
 * Holds a material together with a flag marking static use.
 */
using UnityEngine;
public class IceShadowMeshKey
{
    public bool isStatic;
    public Material mat;
    public IceShadowMeshKey(Material m, bool s)
    {
        isStatic = s;
        mat = m;
    }

}
