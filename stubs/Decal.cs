// Replacement for the decal projector scripts (Decal, DecalBuilder), written from their caller (Bullet):
// a plain stand-in, as decals are drawing. Push moves the decal off the surface and CreateMesh makes
// the Mesh that the decal's MeshFilter shows.
using UnityEngine;

public class Decal : MonoBehaviour
{
    public float pushDistance = 0.01f;
}

public static class DecalBuilder
{
    static Decal decal;

    public static void BuildDecalForObject(Decal target, GameObject affectedObject)
    {
        decal = target;
    }

    public static void Push(float distance)
    {
        if (decal != null) decal.transform.position -= decal.transform.forward * distance;
    }

    public static Mesh CreateMesh()
    {
        if (decal == null) return null;
        decal = null;
        return new Mesh();
    }
}
