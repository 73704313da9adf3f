/*
 * Shows one of two alternate layouts, Landscape or Portrait, and after switching reruns
 * AdjustScale on the scalers listed for the layout now shown; Start turns off its update loop.
 */
using UnityEngine;

public class ViewSelector : MonoBehaviour {

	public GameObject Landscape;
	public GameObject Portrait;

	public TScaler[] TSLand;
	public TScaler[] TSPort;

	void Start ()
	{
		enabled = false;
	}

	public void SwitchViews (bool ToPortrait)
	{
		if (ToPortrait == true)
		{
			Landscape.SetActive (false);
			Portrait.SetActive (true);

			if (TSPort != null)
			{
				foreach(TScaler ts in TSPort)
				{
					ts.AdjustScale();
				}
			}
		}
		else
		{
			Landscape.SetActive (true);
			Portrait.SetActive (false);

			if (TSLand != null)
			{
				foreach(TScaler ts in TSLand)
				{
					ts.AdjustScale();
				}
			}
		}
	}
}
