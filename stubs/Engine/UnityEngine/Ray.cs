// Stand-in for UnityEngine.Ray (Unity is not available here): the members the game calls.
namespace UnityEngine
{
    /// <summary>A half-line from origin along direction (kept normalized).</summary>
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }
}
