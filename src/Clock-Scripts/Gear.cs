/*
 * Spins the object about z at a constant RPM, computing its angle afresh each late frame from the
 * current time rather than adding to it. Unless AffectedByLayoutRotation is set, the
 * ClockContainer's z rotation is subtracted from that angle.
 */
using UnityEngine;

public class Gear : MonoBehaviour, MiviRo.ClockComponent 
{
	public string TeethCount;
	public string SpokeCount;
	public bool AffectedByLayoutRotation;
	public double RPM;

	private double time_angle;

	void Start () 
	{

	}

	void LateUpdate () 
	{
		time_angle = TimeManager.Current.Milliseconds + TimeManager.Current.Seconds*1000 + TimeManager.Current.Minutes*60000d + TimeManager.Current.Hours*3600000d;
		time_angle *= (1d/60000d); //Scaled for RPM (rounds per minute) from ms to min
		time_angle *= RPM;
		// At RPM 1 and 30000 ms, 30000/60000 * 1 * 360 gives 180 degrees.
		time_angle *= 360;


		if(!AffectedByLayoutRotation)
		{
			this.transform.localRotation = Quaternion.Euler(0,0,(float)time_angle - SettingsManager_Layout.Instance.ClockContainer.rotation.eulerAngles.z);
		}
		else
		{
			this.transform.localRotation = Quaternion.Euler(0,0,(float)time_angle);
		}
	}

	public void ChangeSpriteMaterial(Material NewMaterial)
	{
		this.GetComponentInChildren<SpriteRenderer>().material = NewMaterial;
	}

	public bool IsAffectedByOrientation()
	{
		return AffectedByLayoutRotation;
	}

	public string GetName()
	{
		return "Gear T" + TeethCount + "S" + SpokeCount;
	}
}
