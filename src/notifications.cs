using UnityEngine;

/// <summary>
/// The scene's notifications object that timing.Notifications refers to; nothing calls into it.
/// </summary>
public class notifications : MonoBehaviour
{
}
