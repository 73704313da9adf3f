/*
 * Styles a part can take; each value indexes ClockPart.StyleMaterials.
 */
namespace MiviRo
{
	public enum ClockPartStyle
	{
		Solid,
		Shade,
		Ghost
	}
}
