/*
 * A View with empty Start and Update methods.
 */
using UnityEngine;

public class PausePanel2 : View
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
