/*
 * Pulses the object's uniform scale between ScaleMin and ScaleMax with the same time phase as
 * BalanceWheel: growing over CompressionTime milliseconds and shrinking over the next.
 */
using UnityEngine;
using System;

public class Hairspring : MonoBehaviour, MiviRo.ClockComponent 
{
	public double CompressionTime;
	public float ScaleMin;
	public float ScaleMax;

	private double time_angle;
	private Vector3 scale_min;
	private Vector3 scale_max;
	
	/// <summary>
	/// The vectors are built once here, so changing ScaleMin or ScaleMax after Start has no effect.
	/// </summary>
	void Start () 
	{
		scale_min = new Vector3(ScaleMin, ScaleMin, ScaleMin);
		scale_max = new Vector3(ScaleMax, ScaleMax, ScaleMax);
	}
	
	void LateUpdate () 
	{
		time_angle = TimeManager.Current.Milliseconds + TimeManager.Current.Seconds*1000d + TimeManager.Current.Minutes*60000d + TimeManager.Current.Hours*60000d*60;
		time_angle *= 1d/(2d*CompressionTime);
		// Keeping only the fraction gives a phase in [0,1) that repeats every 2*CompressionTime
		// ms; below 0.5 the spring grows, above it shrinks.
		time_angle -= Math.Floor(time_angle);

		if(time_angle < 0.5)
		{
			this.transform.localScale = Vector3.Lerp (scale_min, scale_max,(float)(time_angle/0.5));
		}
		else
		{
			this.transform.localScale =  Vector3.Lerp (scale_max, scale_min,(float)((time_angle-.5)/.5));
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
		return "Hair Spring";
	}
}
