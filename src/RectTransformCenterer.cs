/*
 * Insets the top edge by half of the screen height left beyond 480 scaled units: scale 2 and
 * height 1920 give offsetMax.y of -240.
 */
using UnityEngine;

public class RectTransformCenterer : MonoBehaviour {

	RectTransform rt;

	public void TryToCenter ()
	{
		if (rt == null)
		{
			rt = GetComponent<RectTransform> ();
		}

		float f = GiraffeUIManager.SInstance.S_UITransition.scale_adjuster * 480.0f;
		f = Screen.height - f;
		f /= GiraffeUIManager.SInstance.S_UITransition.scale_adjuster;

		rt.offsetMax = new Vector2 (0.0f, -0.5f * Mathf.Clamp(f, 0.0f, 4000.0f));
		rt.offsetMin = Vector2.zero;
	}
}
