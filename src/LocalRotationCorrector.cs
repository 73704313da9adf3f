/*
 * On request, sets local Z rotation to -90 degrees on wide or square screens, else to zero.
 */
using UnityEngine;

public class LocalRotationCorrector : MonoBehaviour
{
	void Start()
	{
		enabled = false;
	}
	
	public void CorrectRotation()
	{
		if(Screen.width >= Screen.height)
		{
			transform.localRotation = Quaternion.Euler(0, 0, -90);
		}
		else
		{
			transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
	}
}
