/*
 * Represents one clock model made of ClockPartGroups and keeps its look: colour, part style, glow
 * level and shadow switch. Each setter pushes the value to every group and then records it, so the
 * getters and GetData report it. GetData and Load turn those four values into four BinaryFormatter
 * byte blobs and back, with the colour going through ColorSerializationAdapter. The builder
 * methods hand the clock to the styler and painter menus.
 */
using UnityEngine;

namespace MiviRo
{
	public class ClockActual : MonoBehaviour, IPaintable, IStyleable, GiraffeUtilities.IByteable
	{
		public ClockData Data;
		public string Sku;
		public ClockPartGroup[] Groups;
		public Color color;
		public float SuggestedZoom;
		
		//none of the following are serializable
		private int GlowLevel;
		private bool DrawShadows;
		private ClockPartStyle Style;

		public void BuildStudio(ref MenuClockStudio Studio)
		{
			Tourbillon T = GetComponent<Tourbillon> ();

			if (T != null)
			{
			}
		}

		public void BuildStyler(ref MenuStudioStyler Styler)
		{
			Styler.BuildMenuFromClock (this);
		}

		public void BuildPainter(ref MenuStudioPainter Painter)
		{
			Painter.BuildMenuFromClock (this);
		}

		public int GetPartCount()
		{
			int sum = 0;
			// Counts the clock itself, each group and each part: two groups of 3 and 4 parts give
			// 1 + 2 + 7 = 10.
			foreach(ClockPartGroup cpg in Groups)
			{
				sum += cpg.Parts.Length;
			}
			return 1 + Groups.Length + sum;
		}

		public void DefaultSettings()
		{
			SetStyle (ClockPartStyle.Solid);
			SetGlow (1);
			SetShadowsActive (true);
			Paint (color);
		}

		public void PrepareForShow ()
		{
			foreach (ClockPartGroup cpg in Groups)
			{
				foreach(ClockPart cp in cpg.Parts)
				{
					cp.DefineOrder();
				}
			}
		}

		public void Paint(Color color)
		{
			foreach (ClockPartGroup element in Groups)
			{
				element.Paint(color);
			}

			// Stored after the groups are painted; DefaultSettings repaints from this field.
			this.color = color;
		}

		public Color GetColor()
		{
			return color;
		}
		
		public byte[][] GetData ()
		{
			// Slot order is fixed and must match Load: 0 colour, 1 style, 2 glow level, 3 shadows.
			byte[][] data = new byte[4][];
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter format = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			
			format.Serialize(stream, GiraffeUtilities.ColorSerializationAdapter.GetSerializable(color));
			data[0] = stream.ToArray();
			stream.Dispose();
			
			stream = new System.IO.MemoryStream();
			format.Serialize(stream, Style);
			data[1] = stream.ToArray();
			stream.Dispose();
			
			stream = new System.IO.MemoryStream();
			format.Serialize(stream, GlowLevel);
			data[2] = stream.ToArray();
			stream.Dispose();
			
			stream = new System.IO.MemoryStream();
			format.Serialize(stream, DrawShadows);
			data[3] = stream.ToArray();
			stream.Dispose();
			
			return data;
		}
		
		/// <summary>
		/// Expects at least four slots in GetData order; it only restores the fields and calls no
		/// setter, so the groups are not repainted or restyled here.
		/// </summary>
		public void Load (byte[][] data)
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter format = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			System.IO.MemoryStream stream = new System.IO.MemoryStream(data[0]);
			color = GiraffeUtilities.ColorSerializationAdapter.GetColor((GiraffeUtilities.ColorSerializationAdapter)format.Deserialize(stream));
			stream.Dispose();
			
			stream = new System.IO.MemoryStream(data[1]);
			Style = (ClockPartStyle)format.Deserialize(stream);
			stream.Dispose();
			
			stream = new System.IO.MemoryStream(data[2]);
			GlowLevel = (int)format.Deserialize(stream);
			stream.Dispose();
			
			stream = new System.IO.MemoryStream(data[3]);
			DrawShadows = (bool)format.Deserialize(stream);
			stream.Dispose();
		}

		public void SetStyle(ClockPartStyle style)
		{
			foreach(ClockPartGroup cpg in Groups)
			{
				cpg.SetStyle(style);
			}

			Style = style;
		}

		public void SetShadowsActive(bool newState)
		{
			foreach(ClockPartGroup cpg in Groups)
			{
				cpg.SetShadowsActive(newState);
			}
			
			DrawShadows = newState;
		}
		
		public void SetGlow(int glowLevel)
		{
			foreach(ClockPartGroup cpg in Groups)
			{
				cpg.SetGlow(glowLevel);
			}

			GlowLevel = glowLevel;
		}
		
		public ClockPartStyle GetStyle()
		{
			return Style;
		}
		
		public bool AreShadowsActive()
		{
			return DrawShadows;
		}
		
		public int GetGlowLevel()
		{
			return GlowLevel;
		}
		
		public Transform GetTransform()
		{
			return transform;
		}

		public float GetSuggestedZoom()
		{
			return SuggestedZoom;
		}

		public void Flash()
		{
			foreach(ClockPartGroup cpg in Groups)
			{
				cpg.Flash();
			}
		}

		public string GetName ()
		{
			return gameObject.name;
		}

		public string GetSku ()
		{
			return Sku;
		}
	}
}
