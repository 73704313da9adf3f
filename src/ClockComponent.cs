using UnityEngine;

namespace MiviRo
{
	//The moving piece of a clock part: a gear, balance wheel or hairspring.
	public interface ClockComponent
	{
		void ChangeSpriteMaterial(Material NewMaterial);
		bool IsAffectedByOrientation();
		string GetName();
	}
}
