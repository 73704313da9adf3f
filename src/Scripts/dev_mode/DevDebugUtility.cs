/*
 * Sets the clock holder's scale to 1 on start; Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevDebugUtility : MonoBehaviour {

	public Text DebugText;
	public Transform ClockHolder;

	
	void Start () 
	{
		ClockHolder.localScale = 1f * Vector3.one;
	}
	

	void Update () 
	{	
	}
}
