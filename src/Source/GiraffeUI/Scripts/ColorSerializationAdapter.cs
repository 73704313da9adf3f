/*
 * Copies a Color's four channels into an object BinaryFormatter can write, and back again; alpha
 * is kept, so a round trip returns the same colour.
 */
using System;
using UnityEngine;

namespace GiraffeUtilities
{
	//Color can't be serialized, so it is saved through this.
	[Serializable]
	public class ColorSerializationAdapter
	{
		private float r;
		private float g;
		private float b;
		private float a;

		public static ColorSerializationAdapter GetSerializable(Color color)
		{
			ColorSerializationAdapter adapter = new ColorSerializationAdapter();
			adapter.r = color.r;
			adapter.g = color.g;
			adapter.b = color.b;
			adapter.a = color.a;
			return adapter;
		}

		public static Color GetColor(ColorSerializationAdapter adapter)
		{
			return new Color(adapter.r, adapter.g, adapter.b, adapter.a);
		}
	}
}
