using UnityEngine;
using UnityEngine.UI;

//A simple colour picker: shows a colour, and hands the one the user picks to its receiver.
public class GiraffeSimpleColorPickerController : MonoBehaviour
{
	public GiraffeSimpleColorReceiver Receiver;
	public Image IPreview;

	public void GoToColor(Color color)
	{
		IPreview.color = color;
	}

	public void PickColor(float r, float g, float b)
	{
		Color color = new Color(r, g, b);
		GoToColor(color);
		Receiver.ReceiveColor(color);
	}
}
