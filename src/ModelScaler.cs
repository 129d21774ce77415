/*
 * Holds a reference to a model object; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ModelScaler : MonoBehaviour
{
	public GameObject goModel;

	void Start()
	{
	}

	void Update()
	{
	}
}
