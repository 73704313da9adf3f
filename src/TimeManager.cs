using UnityEngine;
using System;

/* The TimeManager: Manages the time! 
*
*This generic script reads the system clock once per frame. 
*For example calling this.Milliseconds 
*can give you set of milliseconds. The time is exposed as C# doubles
*and can work with any other logic seamlessly.
*/

public class TimeManager : MonoBehaviour {
	[HideInInspector]
	public static TimeManager Current;
	[HideInInspector]
	public double Minutes;
	[HideInInspector]
	public double Seconds;
	[HideInInspector]
	public double Hours;
	[HideInInspector]
	public double Milliseconds;
	
	private DateTime now;

	void Start () {
		// Later duplicates destroy their whole GameObject, so the first started instance stays
		// Current.
		if(TimeManager.Current != null)
		{
			//hook called after one time has been established.
			Destroy(this.gameObject);
			return;
		}
		TimeManager.Current = this; //create the single time
	}
	
	void Update () 
	{
		// A single DateTime.Now read keeps all four fields from the same instant.
		now = DateTime.Now;
		//retrieve time via single var
		Minutes = now.Minute;
		Seconds = now.Second;
		Hours = now.Hour;
		Milliseconds = now.Millisecond;
	}
}
