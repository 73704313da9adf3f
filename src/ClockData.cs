using System;
using UnityEngine;

namespace MiviRo
{
	//What the gallery shows of a clock.
	[Serializable]
	public class ClockData
	{
		public Sprite ClockImage;
	}
}
