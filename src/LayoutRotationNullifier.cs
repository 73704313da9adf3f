/*
 * Each late frame subtracts the layout container's Euler rotation from this object's, cancelling
 * its tilt.
 */
using UnityEngine;

using GiraffeUtilities;

public class LayoutRotationNullifier : MonoBehaviour
{
	private void LateUpdate()
	{
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles - SettingsManager_Layout.Instance.ClockContainer.rotation.eulerAngles);
	}
}
