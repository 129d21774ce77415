/*
 * Empty component with no fields or methods; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class foreground : MonoBehaviour
{
}
