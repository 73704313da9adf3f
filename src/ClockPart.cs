using System.Collections;
using UnityEngine;
using GiraffeUtilities;

namespace MiviRo
{
	//One part of a clock: its ClockComponent moves it, this paints and styles its sprites.
	public class ClockPart : MonoBehaviour, IPaintable, IStyleable, IByteable
	{
		public int SortingOrder;
		public float SuggestedZoom;
		//one material a style, in the order of ClockPartStyle
		public Material[] StyleMaterials;

		//how bright the paint shows at each glow level: Bright, Brighter (as painted), Neon
		private static readonly float[] glow_brightness = { 0.75f, 1f, 1.25f };

		private Color color;
		private ClockPartStyle style;
		private int glow_level;
		private bool draw_shadows;

		public string GetName()
		{
			return GetComponentInChildren<ClockComponent>(true).GetName();
		}

		//Its sprites draw at SortingOrder, its shadows just under them.
		public void DefineOrder()
		{
			foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
			{
				if (sr.GetComponent<PartShadow>() == null)
				{
					sr.sortingOrder = SortingOrder;
				}
				else
				{
					sr.sortingOrder = SortingOrder - 1;
				}
			}
		}

		public void Paint(Color color)
		{
			this.color = color;
			ShowColor(GlowColor());
		}

		public Color GetColor()
		{
			return color;
		}

		public void SetStyle(ClockPartStyle style)
		{
			GetComponentInChildren<ClockComponent>(true).ChangeSpriteMaterial(StyleMaterials[(int)style]);
			this.style = style;
		}

		public ClockPartStyle GetStyle()
		{
			return style;
		}

		public void SetGlow(int glowLevel)
		{
			glow_level = glowLevel;
			ShowColor(GlowColor());
		}

		public int GetGlowLevel()
		{
			return glow_level;
		}

		public void SetShadowsActive(bool newState)
		{
			foreach (PartShadow ps in GetComponentsInChildren<PartShadow>(true))
			{
				ps.gameObject.SetActive(newState);
			}

			draw_shadows = newState;
		}

		public bool AreShadowsActive()
		{
			return draw_shadows;
		}

		//Shows the part white for a moment.
		public void Flash()
		{
			StartCoroutine(FlashAnimation());
		}

		private IEnumerator FlashAnimation()
		{
			ShowColor(Color.white);
			yield return new WaitForSeconds(0.25f);
			ShowColor(GlowColor());
		}

		public Transform GetTransform()
		{
			return transform;
		}

		public float GetSuggestedZoom()
		{
			return SuggestedZoom;
		}

		private Color GlowColor()
		{
			Color shown = color * glow_brightness[glow_level];
			shown.a = color.a;
			return shown;
		}

		//Colours its own sprites, not its shadows.
		private void ShowColor(Color shown)
		{
			foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
			{
				if (sr.GetComponent<PartShadow>() == null)
				{
					sr.color = shown;
				}
			}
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

		public void Load(byte[][] data)
		{
			color = ColorSerializationAdapter.GetColor((ColorSerializationAdapter)ByteConverter.FromBytes(data[0]));
			SetStyle((ClockPartStyle)ByteConverter.FromBytes(data[1]));
			SetGlow((int)ByteConverter.FromBytes(data[2]));
			SetShadowsActive((bool)ByteConverter.FromBytes(data[3]));
		}
	}
}
