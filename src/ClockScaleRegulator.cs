/*
 * Animates the clock's uniform scale between 1 and the screen's short-to-long side ratio whenever
 * RegulateScale runs, on Start and from OrientationManager.FlipTo.
 */
using UnityEngine;
using System.Collections;

public class ClockScaleRegulator : MonoBehaviour {
	public float AnimationDuration;
	private bool anim_flag;
	private OrientationManager.DeviceEvent anim_event;

	private float small_to_big;

	void Start () {
		RegulateScale ();
	}
	
	private IEnumerator ScalingAnimation (OrientationManager.DeviceEvent deviceEvent) {
		// A request matching the running animation is dropped; a different one waits until the
		// running one clears anim_flag.
		while (anim_flag) {
			if (deviceEvent == anim_event) {
				yield break;
			}
			yield return null;
		}

		// Short side over long side in either orientation, for example 1080 / 1920 = 0.5625.
		if(Screen.width >= Screen.height)
		{
			small_to_big = (float)Screen.height / (float)Screen.width;
		}
		else
		{
			small_to_big = (float)Screen.width / (float)Screen.height;
		}

		anim_flag = true;
		anim_event = deviceEvent;
		float time_elapsed = AnimationDuration;
		Vector3 start_scale = Vector3.zero;
		Vector3 end_scale = Vector3.zero;

		if (deviceEvent == OrientationManager.DeviceEvent.ToLandscape) {
			start_scale = Vector3.one;
			end_scale = new Vector3(small_to_big, small_to_big, small_to_big);
		} else {
			start_scale = new Vector3(small_to_big, small_to_big, small_to_big);
			end_scale = Vector3.one;
		}

		while (time_elapsed > 0) {
			// Progress runs from 0 toward 1 with elapsed time, and the scale snaps to end_scale
			// afterward; a zero AnimationDuration goes straight to end_scale.
			transform.localScale = Vector3.Lerp(start_scale, end_scale, (AnimationDuration - time_elapsed) / AnimationDuration);
			time_elapsed -= Time.deltaTime;
			yield return null;
		}
		transform.localScale = end_scale;

		anim_flag = false;
		yield break;
	}

	public void RegulateScale () {
		// A wide screen passes ToPortrait, which grows from the ratio to full scale.
		if(Screen.width >= Screen.height)
		{
			StartCoroutine (ScalingAnimation (OrientationManager.DeviceEvent.ToPortrait));
		}
		else
		{
			StartCoroutine (ScalingAnimation (OrientationManager.DeviceEvent.ToLandscape));
		}

	}
}
