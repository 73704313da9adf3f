/*
 * Swings the object back and forth about its z axis between RotationMin and RotationMax, driven
 * each late frame by the current time from TimeManager. The angle rises to RotationMax over
 * HalfTurnTime milliseconds, then falls back over the next HalfTurnTime.
 */
using UnityEngine;
using System;

public class BalanceWheel : MonoBehaviour, MiviRo.ClockComponent 
{
	public double HalfTurnTime;
	public float RotationMin;
	public float RotationMax;

	private double time_angle;
	private Quaternion rotation_min;
	private Quaternion rotation_max;

	void Start () 
	{
		rotation_min = Quaternion.Euler(0,0,RotationMin);
		rotation_max = Quaternion.Euler(0,0,RotationMax);
	}


	void LateUpdate () 
	{

		time_angle = TimeManager.Current.Milliseconds + TimeManager.Current.Seconds*1000d + TimeManager.Current.Minutes*60000d + TimeManager.Current.Hours*60000d*60d;
		// With HalfTurnTime 500 and a time of 1250 ms, 1250/1000 = 1.25, and the floor leaves
		// 0.25, so the wheel sits halfway from min to max.
		time_angle *= 1d/(2d*HalfTurnTime);
		time_angle -= Math.Floor(time_angle);

		if(time_angle < 0.5)
		{
			this.transform.localRotation =Quaternion.Lerp(rotation_min, rotation_max, (float)(time_angle/.5));
		}
		else
		{
			this.transform.localRotation =Quaternion.Lerp(rotation_max, rotation_min, (float)((time_angle-.5)/.5));
		}
	}

	public void ChangeSpriteMaterial(Material NewMaterial)
	{
		this.GetComponentInChildren<SpriteRenderer>().material = NewMaterial;
	}

	public bool IsAffectedByOrientation()
	{
		return false;
	}

	public string GetName()
	{
		return "Balance Wheel";
	}
}
