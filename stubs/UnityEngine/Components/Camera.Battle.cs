// Stand-in for the Unity engine (not the engine itself): the ray from a camera through a point of the screen.
namespace UnityEngine
{
    public partial class Camera
    {
        /// <summary>
        /// From the camera through the screen point: a perspective ray leaves the camera's place, an
        /// orthographic one leaves the point on the near plane along the view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(near, transform.rotation * Vector3.forward);
            }
            return new Ray(transform.position, near - transform.position);
        }
    }
}
