/*
 * Defines a component whose Awake, Start and Update do nothing.
 */
using UnityEngine;

public class Ncontrollar : MonoBehaviour
{
	void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
