// Stand-in for UnityEngine's colliders and rigidbody (engine stand-in): no physics runs; the game only holds them
// and switches 2D colliders on and off.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }
}
