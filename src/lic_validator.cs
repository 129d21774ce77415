/*
 * An empty MonoBehaviour that can be attached to a GameObject but defines no members.
 */
using UnityEngine;

public class lic_validator : MonoBehaviour
{

}
