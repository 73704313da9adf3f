/*
 * Sets the attached RectTransform's height to 180 plus a fifth of the given length above 480 and
 * keeps its width, so 1080 gives 300 and 480 or less gives 180.
 */
using UnityEngine;

public class ScrollViewStretcher : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public void RecomputeHeight(float smallest_side_length) {
		Vector2 old = this.GetComponent<RectTransform>().sizeDelta;
		this.GetComponent<RectTransform>().sizeDelta = new Vector2(old.x,180f+Mathf.Clamp((smallest_side_length-480f)*0.2f,0f,10000f));
	}
}
