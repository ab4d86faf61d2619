/*
 * Strips triangles that face away from a camera direction out of mesh index lists, in place. The
 * GameObject overload does nothing unless the static toggle is on, then runs the Mesh overload for
 * every child MeshFilter using that object's world rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackfaceCullingUtility
{
    private static bool cullingEnabled;
    /// <summary>
    /// A triangle is dropped when its normal is more than 110 degrees from cameraFacing, so
    /// near-edge-on triangles survive.
    /// </summary>
    private static float angleThreshold = 110.0f;

    public static void ToggleCullingEnabled()
    {
        cullingEnabled = !cullingEnabled;
    }

    public static void CullBackFacingTriangles(GameObject gameObject, Vector3 cameraFacing)
    {
        if (cullingEnabled)
        {
            var meshes = gameObject.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < meshes.Length; i++)
            {
                CullBackFacingTriangles(meshes[i].mesh, meshes[i].transform.rotation, cameraFacing);
            }
        }
    }

    public static void CullBackFacingTriangles(Mesh mesh, Quaternion meshRotation, Vector3 cameraFacing)
    {
        var triangles = mesh.triangles;
        var verticies = mesh.vertices;
        var backFacingTriangles = new List<int>();
        for (int i = 0; i < triangles.Length / 3; i++)
        {
            var vert0 = verticies[triangles[i * 3]];
            var vert1 = verticies[triangles[i * 3 + 1]];
            var vert2 = verticies[triangles[i * 3 + 2]];
            var facingAngle = getTriangleDirection(vert0, vert1, vert2, meshRotation, cameraFacing);
            if (facingAngle > angleThreshold)
            {
                backFacingTriangles.Add(i);
            }
        }
        var newTriangles = new List<int>(triangles);
        // Going backwards from the highest triangle, and removing +2, +1, then base, keeps the
        // remaining indices valid: dropping triangles 1 and 3 removes 9–11 before 3–5.
        for (int i = backFacingTriangles.Count - 1; i >= 0; i--)
        {
            newTriangles.RemoveAt(backFacingTriangles[i] * 3 + 2);
            newTriangles.RemoveAt(backFacingTriangles[i] * 3 + 1);
            newTriangles.RemoveAt(backFacingTriangles[i] * 3);
        }
        mesh.triangles = newTriangles.ToArray();
    }

    private static float getTriangleDirection(Vector3 a, Vector3 b, Vector3 c, Quaternion meshRotation, Vector3 cameraFacing)
    {
        // The cross product of two edges gives a normal that follows winding order. Only rotation,
        // not scale, is applied before measuring the angle.
        var v = Vector3.Cross(b - a, c - a);
        return Vector3.Angle(meshRotation * v, cameraFacing);
    }
}
