/*
 * Sets TToScale's uniform scale by mapping screen width or height linearly from
 * ScreenMin..ScreenMax onto ScaleMin..ScaleMax, clamped at both ends.
 */
using UnityEngine;

public class TScaler : MonoBehaviour {

	public Transform TToScale;
	public float ScreenMin;
	public float ScreenMax;
	public float ScaleMin;
	public float ScaleMax;

	public bool UseWidth;

	void Start ()
	{
		enabled = false;
	}
	
	public void AdjustScale ()
	{
		Vector3 newScale = Vector3.zero;
		float ScreenCurrent = 0.0f;

		if (UseWidth)
		{
			ScreenCurrent = Screen.width;
		} 
		else
		{
			ScreenCurrent = Screen.height;		
		}
		
		if (ScreenCurrent <= ScreenMin)
		{
			newScale = new Vector3(ScaleMin, ScaleMin, ScaleMin);
		} 
		else if (ScreenCurrent >= ScreenMax) 
		{
			newScale = new Vector3(ScaleMax, ScaleMax, ScaleMax);
		} 
		else 
		{
			// For a range of 480 to 1080 and scales 0.5 to 1, a 780 screen gives 0.5 progress and
			// scale 0.75.
			float f = ScreenCurrent - ScreenMin;
			f /= ScreenMax - ScreenMin;
			f = Mathf.Lerp(ScaleMin, ScaleMax, f);
			newScale = new Vector3(f, f, f);
		}
		
		TToScale.localScale = newScale;
	}
}
