using UnityEngine;

/*
PartShadow is a parameterized parent effector that adds the Offset
to the position of its parent after the actual calculations are 
done. This with help with making the plate separations look clean.
*/

public class PartShadow : MonoBehaviour {

	public Vector3 Offset;
	
	void LateUpdate () 
	{
		// LateUpdate runs after every Update, so the parent's final position is used; needs a
		// parent.
		transform.position = transform.parent.position + Offset;
	}
}
