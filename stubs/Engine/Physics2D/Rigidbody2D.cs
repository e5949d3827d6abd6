// Plain stand-in of Rigidbody2D (Physics2D): the body that the colliders on its object and below it belong to; it moves nothing.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
    }
}
