/*
 * Sets the CanvasScaler factor from the screen's short side and shares it through
 * S_UITransition.scale_adjuster.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScaleRegulator : MonoBehaviour {

	CanvasScaler	cs;

	void Start ()
	{
		cs = GetComponent<CanvasScaler> ();
		RegulateCanvasScale ();
		enabled = false;
	}

	public void RegulateCanvasScale ()
	{
		float dev_side = 0.0f;
		float a = 480.0f;
		float b = 1080.0f * 2;

		if (Screen.width <= Screen.height)
		{
			dev_side = Screen.width;
		} 
		else
		{
			dev_side = Screen.height;
		}

		// A short side of 1080 gives Lerp(1, 10, 600/1680) ≈ 4.21, capped at 1080/490 ≈ 2.20.
		float f = Mathf.Lerp (1, 10, (dev_side - a) / (b - a));
		cs.scaleFactor = Mathf.Clamp (f, 1.0f, dev_side / 490.0f);
		GiraffeUIManager.SInstance.S_UITransition.scale_adjuster = cs.scaleFactor;
	}
}
