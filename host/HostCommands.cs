using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LostPolygon.uLiveWallpaper;

// Reads the host's commands one line at a time (README: "Commands") and plays them on the loaded scene.
public class HostCommands
{
	static readonly string[] AndroidOnly = { "billing_items_owned", "billing_purchase_response", "power_overwhelming" };
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	readonly TextWriter o;
	readonly bool realTime;

	public HostCommands(TextWriter output, bool realTime)
	{
		o = output;
		this.realTime = realTime;
	}

	public void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		o.WriteLine("> " + line);
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "screen":
					Screen.width = int.Parse(w[1], Inv);
					Screen.height = int.Parse(w[2], Inv);
					break;
				case "frames":
					Frames(int.Parse(w[1], Inv));
					break;
				case "wait":
					Frames((int)Math.Round(double.Parse(w[1], Inv) * 30));
					break;
				case "call":
					Call(w);
					break;
				case "click":
					Click(Rest(line, 1));
					break;
				case "toggle":
					SwitchOn(Rest(line, 1));
					break;
				case "event":
					Event(w[1], Rest(line, 2));
					break;
				case "show":
					Show(Rest(line, 1));
					break;
				default:
					o.WriteLine("error: unknown command " + w[0]);
					break;
			}
		}
		catch (Exception e)
		{
			o.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
		}
	}

	// Everything after the first n words (null when there is nothing).
	static string Rest(string line, int n)
	{
		string[] p = line.Split(' ', n + 1, StringSplitOptions.RemoveEmptyEntries);
		return p.Length > n ? p[n].Trim() : null;
	}

	void Frames(int n)
	{
		Stopwatch clock = Stopwatch.StartNew();
		for (int i = 1; i <= n; i++)
		{
			Player.Frame();
			if (realTime)
			{
				int ahead = (int)(i * 1000 / 30 - clock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
			}
		}
	}

	static IEnumerable<T> All<T>(bool activeOnly)
	{
		return Player.Roots.ToList().SelectMany(r => r.GetComponentsInChildren<T>(!activeOnly));
	}

	bool Locked()
	{
		if (GiraffeUIManager.SInstance != null && GiraffeUIManager.SInstance.RTLoadLock.gameObject.activeInHierarchy)
		{
			o.WriteLine("refused: the load lock is shown");
			return true;
		}
		return false;
	}

	// As a tap: through the active control wired to that method (a slider's or toggle's value is set), or the colour
	// picker's own input while it shows.
	void Call(string[] w)
	{
		int dot = w[1].LastIndexOf('.');
		string type = w[1].Substring(0, dot), name = w[1].Substring(dot + 1);
		string[] args = w.Skip(2).ToArray();
		if (Locked())
		{
			return;
		}
		GiraffeSimpleColorPickerController picker = type == "GiraffeSimpleColorPickerController" && name == "PickColor"
			? All<GiraffeSimpleColorPickerController>(true).FirstOrDefault() : null;
		if (picker != null)
		{
			picker.PickColor(float.Parse(args[0], Inv), float.Parse(args[1], Inv), float.Parse(args[2], Inv));
			return;
		}
		Selectable control = All<Selectable>(true).FirstOrDefault(c => Wired(c, type, name));
		if (control == null)
		{
			o.WriteLine("refused: no active control is wired to " + w[1]);
		}
		else if (args.Length != (control is Button ? 0 : 1))
		{
			o.WriteLine("error: " + control.name + " takes " + (control is Button ? "no value" : "one value"));
		}
		else if (!Refused(control, control.name))
		{
			if (control is Button)
			{
				((Button)control).onClick.Invoke();
			}
			else if (control is Slider)
			{
				((Slider)control).value = float.Parse(args[0], Inv);
			}
			else
			{
				((Toggle)control).isOn = bool.Parse(args[0]);
			}
		}
	}

	// Whether the control calls that method of an active component.
	static bool Wired(Selectable c, string type, string name)
	{
		UnityEventBase e = c is Button ? ((Button)c).onClick : c is Slider ? ((Slider)c).onValueChanged : (UnityEventBase)((Toggle)c).onValueChanged;
		for (int i = 0; i < e.GetPersistentEventCount(); i++)
		{
			MonoBehaviour target = e.GetPersistentTarget(i) as MonoBehaviour;
			if (target != null && target.GetType().Name == type && e.GetPersistentMethodName(i) == name && target.enabled && target.gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		return false;
	}

	void Click(string name)
	{
		Button b = All<Button>(true).FirstOrDefault(x => x.name == name) ?? All<Button>(true).FirstOrDefault(x => Label(x) == name);
		if (b == null)
		{
			o.WriteLine("error: no active button " + name);
		}
		else if (!Locked() && !Refused(b, name))
		{
			b.onClick.Invoke();
		}
	}

	// What blocks a tap on the control in the app: it is not interactable, or a list item under the free blocker.
	bool Refused(Selectable c, string name)
	{
		if (!c.interactable)
		{
			o.WriteLine("refused: " + name + " is not interactable");
		}
		else if (All<MenuClockGallery>(false).Any(g => Covers(g.RTFreeBlocker, g.RTListParentPort, c.transform))
			|| All<MenuSceneLoad>(false).Any(l => Covers(l.RTFreeBlocker, l.RTListParent, c.transform)))
		{
			o.WriteLine("refused: " + name + " is under the free version's blocker");
		}
		else
		{
			return false;
		}
		return true;
	}

	static string Label(Button b)
	{
		Text t = b.GetComponentInChildren<Text>();
		return t == null ? null : t.text;
	}

	static bool Covers(RectTransform blocker, RectTransform list, Transform t)
	{
		if (!blocker.gameObject.activeInHierarchy)
		{
			return false;
		}
		for (; t != null; t = t.parent)
		{
			if (t == list)
			{
				return true;
			}
		}
		return false;
	}

	void SwitchOn(string path)
	{
		Toggle t = All<Toggle>(true).FirstOrDefault(x => ("/" + Path(x.transform)).EndsWith("/" + path));
		if (t == null)
		{
			o.WriteLine("error: no active toggle " + path);
		}
		else if (!Locked() && !Refused(t, path))
		{
			t.isOn = true;
		}
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	void Event(string name, string data)
	{
		if (AndroidOnly.Contains(name))
		{
			o.WriteLine("refused: " + name + " comes only from the Android side (its stand-in: never pro, purchases unpaid)");
			return;
		}
		LiveWallpaper.SendCustomEvent(name, data ?? string.Empty);
	}

	// The active objects (all, or under the active object NAME) as an indented tree with their values.
	void Show(string name)
	{
		List<Transform> tops = name == null
			? Player.Roots.Where(r => r.activeInHierarchy).Select(r => r.transform).ToList()
			: All<Transform>(true).Where(t => t.name == name).Take(1).ToList();
		if (tops.Count == 0)
		{
			o.WriteLine("error: no active object " + name);
		}
		foreach (Transform top in tops)
		{
			foreach (Transform t in top.GetComponentsInChildren<Transform>(false))
			{
				int depth = 0;
				for (Transform p = t; p != top; p = p.parent)
				{
					depth++;
				}
				o.WriteLine(new string(' ', 2 * depth) + Describe(t));
			}
		}
	}

	static string Describe(Transform t)
	{
		StringBuilder s = new StringBuilder(t.name);
		Text text = t.GetComponent<Text>();
		Button button = t.GetComponent<Button>();
		Toggle toggle = t.GetComponent<Toggle>();
		Slider slider = t.GetComponent<Slider>();
		Image image = t.GetComponent<Image>();
		SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
		if (text != null)
		{
			s.Append(" \"" + text.text + "\"");
		}
		if (button != null)
		{
			s.Append(button.interactable ? " button" : " button(off)");
		}
		if (toggle != null)
		{
			s.Append(toggle.isOn ? " on" : " off").Append(toggle.interactable ? "" : "(locked)");
		}
		if (slider != null)
		{
			s.Append(" value=" + N(slider.value, "0.###"));
		}
		if (image != null)
		{
			s.Append(" " + Hex(image.color) + (image.sprite != null ? " sprite=" + Name(image.sprite) : ""));
		}
		if (sr != null)
		{
			s.Append(" " + Hex(sr.color) + " sprite=" + (sr.sprite != null ? Name(sr.sprite) : "none"));
			s.Append(sr.material != null ? " mat=" + sr.material.name : "");
		}
		RectTransform rt = t as RectTransform;
		Vector2 pos = rt != null ? rt.anchoredPosition : new Vector2(t.localPosition.x, t.localPosition.y);
		if (Math.Round(pos.x) != 0 || Math.Round(pos.y) != 0)
		{
			s.Append(" pos=(" + N(pos.x, "0") + "," + N(pos.y, "0") + ")");
		}
		float z = t.localRotation.eulerAngles.z;
		if (Math.Round(z, 1) % 360 != 0)
		{
			s.Append(" rot=" + N(z, "0.0"));
		}
		Vector3 k = t.localScale;
		if (Math.Round(k.x, 2) != 1 || Math.Round(k.y, 2) != 1)
		{
			s.Append(" scale=" + N(k.x, "0.##") + (Math.Abs(k.x - k.y) > 0.005f ? "," + N(k.y, "0.##") : ""));
		}
		return s.ToString();
	}

	// A sprite's name, or its size and pixels to a world unit when it has none (sprites the scripts make from images).
	static string Name(Sprite s)
	{
		return s.name.Length > 0 ? s.name : s.rect.width + "x" + s.rect.height + " ppu=" + s.pixelsPerUnit;
	}

	static string N(float v, string format)
	{
		string r = v.ToString(format, Inv);
		return r.Trim('-', '0', '.').Length == 0 ? r.TrimStart('-') : r;
	}

	static string Hex(Color c)
	{
		Func<float, string> b = v => ((int)Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2");
		return "#" + b(c.r) + b(c.g) + b(c.b) + (c.a < 0.998f ? b(c.a) : "");
	}
}
