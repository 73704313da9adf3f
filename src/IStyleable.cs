using UnityEngine;

namespace MiviRo
{
	//What the styler can style: the clock, a group or a part.
	public interface IStyleable
	{
		string GetName();
		void SetStyle(ClockPartStyle style);
		ClockPartStyle GetStyle();
		void SetGlow(int glowLevel);
		int GetGlowLevel();
		void SetShadowsActive(bool newState);
		bool AreShadowsActive();
		Transform GetTransform();
		float GetSuggestedZoom();
	}
}
