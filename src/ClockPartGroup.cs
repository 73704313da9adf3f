/*
 * Every group setter passes the value to each part in Parts and then records it, so the getters
 * give the last group-wide value even after a single part is changed on its own. GetData and Load
 * keep the four values in ClockPart's order: colour, style, glow level, shadows.
 */
using UnityEngine;
using GiraffeUtilities;

namespace MiviRo
{
	//Parts painted and styled together: what is done to the group is done to each of its parts.
	public class ClockPartGroup : MonoBehaviour, IPaintable, IStyleable, IByteable
	{
		public ClockPart[] Parts;
		public float SuggestedZoom;

		private Color color;
		private ClockPartStyle style;
		private int glow_level;
		private bool draw_shadows;

		public string GetName()
		{
			// Uses the object's name, while a part asks its ClockComponent.
			return gameObject.name;
		}

		public void Paint(Color color)
		{
			foreach (ClockPart cp in Parts)
			{
				// Each part still scales the colour by its own glow level when showing it.
				cp.Paint(color);
			}

			this.color = color;
		}

		public Color GetColor()
		{
			return color;
		}

		public void SetStyle(ClockPartStyle style)
		{
			foreach (ClockPart cp in Parts)
			{
				cp.SetStyle(style);
			}

			this.style = style;
		}

		public ClockPartStyle GetStyle()
		{
			return style;
		}

		public void SetGlow(int glowLevel)
		{
			foreach (ClockPart cp in Parts)
			{
				cp.SetGlow(glowLevel);
			}

			glow_level = glowLevel;
		}

		public int GetGlowLevel()
		{
			return glow_level;
		}

		public void SetShadowsActive(bool newState)
		{
			foreach (ClockPart cp in Parts)
			{
				cp.SetShadowsActive(newState);
			}

			draw_shadows = newState;
		}

		public bool AreShadowsActive()
		{
			return draw_shadows;
		}

		public void Flash()
		{
			foreach (ClockPart cp in Parts)
			{
				cp.Flash();
			}
		}

		public Transform GetTransform()
		{
			return transform;
		}

		public float GetSuggestedZoom()
		{
			return SuggestedZoom;
		}

		public byte[][] GetData()
		{
			return new byte[][]
			{
				ByteConverter.ToBytes(ColorSerializationAdapter.GetSerializable(color)),
				ByteConverter.ToBytes(style),
				ByteConverter.ToBytes(glow_level),
				ByteConverter.ToBytes(draw_shadows)
			};
		}

		//Only keeps the values: the parts load and show their own.
		public void Load(byte[][] data)
		{
			// Each row holds one BinaryFormatter value cast back to its type, so rows out of
			// GetData's order throw InvalidCastException.
			color = ColorSerializationAdapter.GetColor((ColorSerializationAdapter)ByteConverter.FromBytes(data[0]));
			style = (ClockPartStyle)ByteConverter.FromBytes(data[1]);
			glow_level = (int)ByteConverter.FromBytes(data[2]);
			draw_shadows = (bool)ByteConverter.FromBytes(data[3]);
		}
	}
}
