// Stand-in for the Unity engine (not the engine itself): the component-wise overloads of Transform's conversions.
namespace UnityEngine
{
    public partial class Transform
    {
        public Vector3 TransformVector(float x, float y, float z) { return TransformVector(new Vector3(x, y, z)); }
        public Vector3 InverseTransformVector(float x, float y, float z) { return InverseTransformVector(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
    }
}
