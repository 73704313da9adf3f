using UnityEngine;

namespace GiraffeUtilities
{
	//Gets the colours the colour picker hands on.
	public interface ISimplePaintReceiver
	{
		void ReceiveColor(Color color);
	}
}
