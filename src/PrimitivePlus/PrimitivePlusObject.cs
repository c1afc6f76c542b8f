/*
 * Creates a GameObject for a PrimitivePlusType, taking its mesh from PrimitivePlusMeshes and
 * giving it a new material on the "Diffuse" shader. It adds a collider chosen by type name and a
 * PrimitivePlusMaterial component. Cube gets a box collider, and Sphere and Heart get a sphere
 * collider. Other shapes get a MeshCollider only under 255 triangles, and otherwise no collider at
 * all.
 */
using UnityEngine;

namespace PrimitivePlus {
    public static class PrimitivePlusObject {
        public static GameObject CreatePrimitivePlus(PrimitivePlusType type) {
            string name = type.ToString();

            GameObject newGo = new GameObject(name);
            MeshFilter mf = newGo.AddComponent<MeshFilter>();
            mf.sharedMesh = PrimitivePlusMeshes.GetMeshType(type);
            mf.sharedMesh.name = name;

            // A fresh Material is made on each call, so objects created here do not share a
            // material instance.
            Material mat = new Material(Shader.Find("Diffuse"));
            MeshRenderer rnd = newGo.AddComponent<MeshRenderer>();
            rnd.sharedMaterial = mat;

            if(name == "Cube") {
                newGo.AddComponent<BoxCollider>();
            }
            else if(name == "Sphere" || name == "Heart") {
                newGo.AddComponent<SphereCollider>();
            }
            else if(mf.sharedMesh.triangles.Length / 3 < 255) {
                newGo.AddComponent<MeshCollider>();
            }

            newGo.AddComponent<PrimitivePlusMaterial>();

            return newGo;
        }
    }
}
