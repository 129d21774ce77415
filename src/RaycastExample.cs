/*
 * Each frame, casts a ray from the main camera through the mouse; on a left-click that hits a
 * collider, prints its name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RaycastExample : MonoBehaviour
{
    Ray ray;
    RaycastHit hit;

    void Update()
    {
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
            if (Input.GetMouseButtonDown(0))
            {
                print(hit.collider.name);
            }
        }
    }
}
