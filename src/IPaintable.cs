using UnityEngine;

namespace MiviRo
{
	//What the painter can paint: the clock, a group or a part.
	public interface IPaintable
	{
		string GetName();
		Color GetColor();
		void Paint(Color color);
		Transform GetTransform();
		float GetSuggestedZoom();
	}
}
