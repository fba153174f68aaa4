/*
 * A View with empty Start and Update methods.
 */
using UnityEngine;

public class rankingPanel : View
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
