/*
 * Turns its object about Z between 0 and 90 degrees over AnimationDuration, once on Start for the
 * current screen shape and again on each FlipGears call from OrientationManager.FlipTo.
 */
using UnityEngine;
using System.Collections;

public class GearRotator : MonoBehaviour
{
	public float AnimationDuration;
	private bool anim_flag;
	private OrientationManager.DeviceEvent anim_event;
	
	void Start()
	{
		FlipGears(Screen.width < Screen.height);
	}
	
	public void FlipGears(bool toPortrait)
	{
		if(toPortrait)
		{
			StartCoroutine(RotateAnimation(OrientationManager.DeviceEvent.ToPortrait));
		}
		else
		{
			StartCoroutine(RotateAnimation(OrientationManager.DeviceEvent.ToLandscape));
		}
	}
	
	private IEnumerator RotateAnimation(OrientationManager.DeviceEvent deviceEvent)
	{
		// A duplicate of the running turn is dropped; any other turn waits for the running one to
		// finish.
		while (anim_flag)
		{
			if (deviceEvent == anim_event)
			{
				yield break;
			}
			yield return null;
		}
		
		anim_flag = true;
		anim_event = deviceEvent;
		float time_elapsed = AnimationDuration;
		Quaternion start_rotation = Quaternion.identity;
		Quaternion end_rotation = Quaternion.identity;
		
		// Landscape turns 0 to 90 degrees and portrait turns back; each frame lerps by (duration -
		// remaining) / duration, then the rotation snaps to the end.
		if (deviceEvent == OrientationManager.DeviceEvent.ToLandscape)
		{
			start_rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			end_rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
		} else {
			start_rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
			end_rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		
		while (time_elapsed > 0)
		{
			transform.localRotation = Quaternion.Lerp(start_rotation, end_rotation, (AnimationDuration - time_elapsed) / AnimationDuration);
			time_elapsed -= Time.deltaTime;
			yield return null;
		}
		transform.localRotation = end_rotation;
		
		anim_flag = false;
		yield break;
	}
}
