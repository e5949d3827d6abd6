/*
 * Places this object at a local offset and scale given by Init; Update does nothing.
 */
using UnityEngine;


public class AvatarGlow : MonoBehaviour
{

    Transform m_Parent;
    Transform m_Trans;

    public void Init(Vector3 offset, Vector3 size)
    {
        transform.localPosition = offset;
        transform.localScale = size;
    }

    void Update()
    {
    }
}
