using System.Globalization;
using UnityEngine;
using MiviRo;

// The clock prefabs are engine assets: the host builds them in code and registers them as Resources "Clocks/<name>".
public static class ClockPrefabs
{
	// One group a line: "name|part|part...". A part: "kind x y args" (x, y in pixels):
	// G x y teeth spokes rpm [L] = Gear (L: turns with the layout rotation); B x y halfTurnMs [N] = BalanceWheel (N: with a
	// LayoutRotationNullifier, it swings upright whatever the layout rotation); H x y compressionMs = Hairspring.
	static readonly string[] Classic =
	{
		"Hour Wheel|G 0 0 72 6 0.0013889|G -70 40 12 0 0.0166667 L",
		"Minute Wheel|G 0 0 60 5 0.0166667|G 60 -50 10 0 0.1 L",
		"Second Wheel|G 0 -150 64 4 1|G 50 -190 8 0 8 L",
		"Escape Wheel|G 120 -200 15 3 6 L",
		"Balance|B 170 -230 200",
		"Spring|H 170 -230 200",
		"Crown|G 0 280 40 8 0.5 L",
		"Winding Train|G -200 200 20 2 2 L|G -150 240 22 2 -1.8 L|G -100 260 24 3 1.6 L|G 100 260 26 3 -1.5 L|G 150 240 28 4 1.4 L|G 200 200 30 4 -1.3 L",
	};
	static readonly string[] Skeleton =
	{
		"Bridge|G 0 0 48 5 0.0166667|G -80 60 16 0 0.05 L",
		"Train|G 0 -140 36 4 1|G 70 -100 14 0 -2.5 L|G -90 -120 18 3 2 L",
		"Escapement|G 110 -190 15 3 6 L|B 170 -240 180",
		"Spring|H 170 -240 180",
	};
	static readonly string[] Tourbillon =
	{
		"Cage|G 0 -160 32 3 1|G 0 -160 12 3 -2.6 L",
		"Regulator|B 0 -160 150 N|H 0 -160 150",
		"Motion Works|G 0 0 72 6 0.0013889|G 0 0 60 5 0.0166667|G -120 80 20 2 0.5 L",
	};

	public static void Register()
	{
		Material[] styles = { Mat("Solid"), Mat("Shade"), Mat("Ghost") };
		Make("Classic", "clock_default", new Color(0.85f, 0.7f, 0.35f), Classic, styles, false);
		Make("Skeleton", "clk_skeleton", new Color(0.75f, 0.75f, 0.8f), Skeleton, styles, false);
		Make("Tourbillon", "clk_pro", new Color(0.35f, 0.55f, 0.85f), Tourbillon, styles, true);
	}

	static Material Mat(string name)
	{
		Material m = new Material();
		m.name = name;
		return m;
	}

	static void Make(string name, string sku, Color color, string[] spec, Material[] styles, bool tourbillon)
	{
		GameObject root = new GameObject(name);
		ClockActual clock = root.AddComponent<ClockActual>();
		if (tourbillon)
		{
			root.AddComponent<global::Tourbillon>();
		}
		GameObject works = Child(root.transform, "Works");
		works.AddComponent<GearRotator>().AnimationDuration = 0.2f;
		Sprite gear = Art("gear"), wheel = Art("wheel"), spring = Art("spring");
		clock.Groups = new ClockPartGroup[spec.Length];
		int order = 10;
		for (int g = 0; g < spec.Length; g++)
		{
			string[] parts = spec[g].Split('|');
			ClockPartGroup group = clock.Groups[g] = Child(works.transform, parts[0]).AddComponent<ClockPartGroup>();
			group.SuggestedZoom = 1.5f;
			group.Parts = new ClockPart[parts.Length - 1];
			for (int p = 1; p < parts.Length; p++)
			{
				string[] s = parts[p].Split(' ');
				GameObject go = Child(group.transform, "");
				go.transform.localPosition = new Vector3(F(s[1]), F(s[2]), 0f);
				ClockComponent c;
				Sprite art = s[0] == "G" ? gear : s[0] == "B" ? wheel : spring;
				if (s[0] == "G")
				{
					Gear x = go.AddComponent<Gear>();
					x.TeethCount = s[3];
					x.SpokeCount = s[4];
					x.RPM = F(s[5]);
					x.AffectedByLayoutRotation = s.Length > 6;
					c = x;
				}
				else if (s[0] == "B")
				{
					BalanceWheel x = go.AddComponent<BalanceWheel>();
					x.HalfTurnTime = F(s[3]);
					//less than 180 degrees apart: Quaternion.Lerp takes the shorter way round
					x.RotationMin = -80f;
					x.RotationMax = 80f;
					if (s.Length > 4)
					{
						go.AddComponent<LayoutRotationNullifier>();
					}
					c = x;
				}
				else
				{
					Hairspring x = go.AddComponent<Hairspring>();
					x.CompressionTime = F(s[3]);
					x.ScaleMin = 0.85f;
					x.ScaleMax = 1.1f;
					c = x;
				}
				go.name = c.GetName();
				go.AddComponent<SpriteRenderer>().sprite = art;
				ClockPart part = group.Parts[p - 1] = go.AddComponent<ClockPart>();
				part.SortingOrder = order += 2;
				part.SuggestedZoom = 2.5f;
				part.StyleMaterials = styles;
				GameObject shadow = Child(go.transform, "Shadow");
				shadow.AddComponent<PartShadow>().Offset = new Vector3(6f, -6f, 0f);
				SpriteRenderer sr = shadow.AddComponent<SpriteRenderer>();
				sr.sprite = art;
				sr.color = new Color(0f, 0f, 0f, 0.4f);
			}
		}
		clock.Groups[spec.Length - 1].gameObject.AddComponent<LocalRotationCorrector>();
		clock.Data = new ClockData();
		clock.Data.ClockImage = Art(name + " image");
		clock.Sku = sku;
		clock.color = color;
		clock.SuggestedZoom = 1f;
		Resources.Register("Clocks/" + name, root);
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	static Sprite Art(string name)
	{
		Sprite s = Sprite.Create(new Texture2D(128, 128), new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
