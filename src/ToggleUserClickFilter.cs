/*
 * Raises OnUserClickedOn only for a change to on made on the toggle the EventSystem currently has
 * selected. Turn-offs, such as a group switching this toggle off, and changes while another object
 * is selected are filtered out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Toggle))]
public class ToggleUserClickFilter : MonoBehaviour
{
    [Tooltip("Called when the user actually clicks this toggle ON (not when others in a group are turned off).")]
    public ToggleClickEvent OnUserClickedOn;

    [System.Serializable] public class ToggleClickEvent : UnityEngine.Events.UnityEvent<Toggle> { }

    private Toggle toggle;
    private void Awake()
    {
        toggle = GetComponent<Toggle>();
        // The listener is attached in Awake, so filtering is in place before any Start or user
        // input.
        toggle.onValueChanged.AddListener(HandleValueChanged);
    }
    private void HandleValueChanged(bool value)
    {
        if (value && EventSystem.current.currentSelectedGameObject == toggle.gameObject)
        {
            OnUserClickedOn?.Invoke(toggle);
        }
    }
}
