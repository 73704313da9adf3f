using UnityEngine;

//Holds the UI's scale, so menus can place themselves for it.
public class UITransition : MonoBehaviour
{
	public float scale_adjuster;
}
