/*
 * Forwards hide and restore calls to the Menu component cast to ISpecialVisibility; a Menu without
 * that interface throws InvalidCastException.
 */
using UnityEngine;

using GiraffeUtilities;

public class SpecialVisibilityAdapter : MonoBehaviour {

	[Tooltip("CONTRACT: Script implementing ISpecialVisibilty must be used in this field")]
	public MonoBehaviour Menu;
	
	public void PrepareToHide()
	{
		ISpecialVisibility v = (ISpecialVisibility)Menu;
		v.PrepareToHide();
	}
	
	public void RestoreToPreHiddenState()
	{
		ISpecialVisibility v = (ISpecialVisibility)Menu;
		v.RestoreToPreHiddenState();
	}
}
