using UnityEngine;
using UnityEngine.UI;

//Points at the colour swatch of a list button.
public class ImageContainer : MonoBehaviour
{
	public Image Contents;
}
