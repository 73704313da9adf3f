using UnityEngine;
using GiraffeUtilities;

//Passes the picked colours on to the painter that asked for them.
public class GiraffeSimpleColorReceiver : MonoBehaviour
{
	public ISimplePaintReceiver Painter;

	public void ReceiveColor(Color color)
	{
		Painter.ReceiveColor(color);
	}
}
