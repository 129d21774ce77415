/*
 * Enter shows the linked object and Exit hides it; Start hides it first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class mouseover : MonoBehaviour
{
	public GameObject go;

	void Start()
	{
		go.SetActive(false);
	}
	public void Enter()
	{
		go.SetActive(true);
	}

	public void Exit()
	{
		go.SetActive(false);
	}

	void Update()
	{
	}
}
