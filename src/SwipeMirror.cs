/*
 * Holds only an inspector reference to a MagneticScrollRect and has no behaviour of its own.
 */
using MagneticScrollView;
using UnityEngine;
using UnityEngine.UI;

public class SwipeMirror : MonoBehaviour
{
    public MagneticScrollRect scroll;
}
