/*
 * MonoBehaviour with no members or behaviour.
 */
using UnityEngine;

public class RendererOrder : MonoBehaviour
{

    
}
