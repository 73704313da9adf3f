/*
 * Exposes a single Image reference that is set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReferenceUtility : MonoBehaviour {
	public Image image;
}
