/*
 * Watches the screen shape and reapplies every orientation-dependent adjuster through FlipTo. The
 * first instance to wake becomes SInstance, and any later one destroys itself. Start runs FlipTo
 * five frames later; Update calls it only when the screen flips between wide and tall.
 * UpdateClockWiring swaps in a new clock's gear rotators and rotation correctors.
 */
using UnityEngine;
using System.Collections;

public class OrientationManager : MonoBehaviour {

	[HideInInspector]
	public enum DeviceEvent {ToPortrait, ToLandscape};
	public delegate void SimpleMethod ();
	public static OrientationManager	SInstance;

	public RectTransformCenterer[] rt_centerers;

	public ClockScaleRegulator ClockScaleR;
	public GearRotator[] GearR;

	public ViewSelector[] DualLayoutMenus;

	public TScaler[] FineScalers;
	public LocalRotationCorrector[] RotCorrectors;
	public ScrollViewStretcher[] SVStretchers;

	bool width_larger;
	
	bool anim_flag;

	/// <summary>
	/// Makes the StartSignal call happen once, on the first Update.
	/// </summary>
	bool start_check_flag;

	void Awake()
	{
		if (SInstance != null)
		{
			Destroy (gameObject);
			return;
		}

		SInstance = this;
		start_check_flag = false;
	}
	
	void Start ()
	{
		width_larger = Screen.width >= Screen.height;
		StartCoroutine (CallDelayed (FlipTo));
	}

	IEnumerator CallDelayed (SimpleMethod method)
	{
		// Waiting five frames means objects created alongside this one have run Start before
		// FlipTo reaches them.
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		method ();
	}

	void Update ()
	{
		if (Screen.width >= Screen.height && width_larger == false)
		{
			FlipTo ();
			width_larger = true;
		}
		else if (Screen.width < Screen.height && width_larger == true)
		{
			FlipTo ();
			width_larger = false;
		}

		if (start_check_flag == false)
		{
			start_check_flag = true;
			AndroidRelay.CallAndroidFunction("StartSignal");
		}
	}



	/// <summary>
	/// Fixed order: scale, gears, layout offsets, centering, dual menus, fine scalers, scene,
	/// rotation, scroll heights. Only RotCorrectors and SVStretchers are null-checked, so the other
	/// arrays must be assigned.
	/// </summary>
	public void FlipTo ()
	{
		ClockScaleR.RegulateScale ();

		foreach (GearRotator gr in GearR)
		{
			gr.FlipGears(Screen.width < Screen.height);
		}

		SettingsManager_Layout.FlipOffsets (Screen.width < Screen.height);

		foreach (RectTransformCenterer rt in rt_centerers)
		{
			rt.TryToCenter ();
		}

		foreach (ViewSelector vs in DualLayoutMenus)
		{
			vs.SwitchViews (Screen.width < Screen.height);
		}


		foreach (TScaler ts in FineScalers)
		{
			ts.AdjustScale ();
		}


		SettingsManager_Scene.OnOrientationChange (Screen.width < Screen.height);

		if (RotCorrectors != null)
		{
			foreach (LocalRotationCorrector lrc in RotCorrectors)
			{
				lrc.CorrectRotation ();
			}
		}
		
		if (SVStretchers != null)
		{
			foreach (ScrollViewStretcher svs in SVStretchers)
			{
				svs.RecomputeHeight (Screen.height);
			}
		}
	}

	public static void UpdateClockWiring (MiviRo.ClockActual clock)
	{
		SInstance.GearR = clock.GetComponentsInChildren<GearRotator> ();
		SInstance.RotCorrectors = clock.GetComponentsInChildren<LocalRotationCorrector> ();
		SInstance.FlipTo ();
	}

}
