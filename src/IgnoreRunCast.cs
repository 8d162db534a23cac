/*
 * An empty MonoBehaviour: it adds no fields or behaviour to the GameObject it is attached to.
 */
using UnityEngine;

public class IgnoreRunCast : MonoBehaviour
{
}
