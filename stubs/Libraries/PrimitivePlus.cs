// Stands in for the "Primitive Plus" asset types that src/PrimitivePlus/PrimitivePlusObject.cs
// needs; the meshes are blank placeholders named after their type.
using UnityEngine;

namespace PrimitivePlus
{
    public enum PrimitivePlusType { Cube, Sphere, Heart }

    public static class PrimitivePlusMeshes
    {
        public static Mesh GetMeshType(PrimitivePlusType type)
        {
            return new Mesh { name = type.ToString() };
        }
    }

    public class PrimitivePlusMaterial : MonoBehaviour
    {
    }
}
