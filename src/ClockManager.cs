/*
 * Holds one static Instance, set in Awake, through which every static method reaches the current
 * clock, the holder and the three menus, so Awake must run before any of them. A clock's state
 * travels as a byte[][][]: GetCurrentData writes the name, then the clock's data, then each
 * group's, then each part's in group order. LoadSettingsFromData reads that same order back by a
 * running index, so the two must change together. LoadDefaultClock and the three menu loaders
 * store a revert snapshot; Revert reloads it without replacing it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiviRo;

//Puts clocks in place under ClockHolder, and keeps the point the menus revert to.
public class ClockManager : MonoBehaviour
{
	public static ClockManager Instance;

	[HideInInspector]
	public ClockActual ClockCurrent;
	//clocks are put under it; focusing moves and zooms it
	public Transform ClockHolder;
	public MenuClockStudio Studio;
	public MenuStudioStyler Styler;
	public MenuStudioPainter Painter;

	/// <summary>
	/// The snapshot Revert loads; it is null until SafeGuardCurrentClock or a revert-point load
	/// sets it, so one of those must run before Revert.
	/// </summary>
	private byte[][][] revert_data;

	void Awake()
	{
		Instance = this;
	}

	//The clock shown before is only hidden; CleanForPerformance drops it.
	private static void PutInPlace(GameObject prefab)
	{
		if (Instance.ClockCurrent != null)
		{
			Instance.ClockCurrent.gameObject.SetActive(false);
		}

		GameObject clock = Instantiate(prefab);
		// Drops the "(Clone)" suffix Instantiate adds, so the object carries the prefab's own
		// name.
		clock.name = prefab.name;
		clock.transform.SetParent(Instance.ClockHolder, false);
		// Local values are reset explicitly so the clock sits at the holder's origin at unit
		// scale, whatever the prefab stored.
		clock.transform.localPosition = Vector3.zero;
		clock.transform.localRotation = Quaternion.identity;
		clock.transform.localScale = Vector3.one;

		Instance.ClockCurrent = clock.GetComponent<ClockActual>();
		Instance.ClockCurrent.PrepareForShow();
		OrientationManager.UpdateClockWiring(Instance.ClockCurrent);
	}

	public static void LoadDefaultClock()
	{
		foreach (GameObject prefab in Resources.LoadAll<GameObject>("Clocks"))
		{
			if (prefab.GetComponent<ClockActual>().Sku == "clock_default")
			{
				PutInPlace(prefab);
				break;
			}
		}

		// If no prefab under Resources/Clocks has that Sku, this resets the clock shown before,
		// and at start that is null.
		Instance.ClockCurrent.DefaultSettings();
		SafeGuardCurrentClock();
	}

	//Which clock, then the clock's, its groups' and its parts' data.
	public static byte[][][] GetCurrentData()
	{
		ClockActual clock = Instance.ClockCurrent;
		// Example: a clock with two groups holding three and two parts gives 1 + 1 + 2 + 5 = 9
		// entries.
		List<byte[][]> data = new List<byte[][]>();

		data.Add(new byte[][] { Encoding.UTF8.GetBytes(clock.GetName()) });
		data.Add(clock.GetData());

		foreach (ClockPartGroup cpg in clock.Groups)
		{
			data.Add(cpg.GetData());
		}

		foreach (ClockPartGroup cpg in clock.Groups)
		{
			foreach (ClockPart cp in cpg.Parts)
			{
				data.Add(cp.GetData());
			}
		}

		return data.ToArray();
	}

	public static void LoadSettingsFromData(byte[][][] data, bool isRevertPoint)
	{
		string name = Encoding.UTF8.GetString(data[0][0]);
		// A clock of the same name is reused and only overwritten; another name is instantiated
		// fresh from Resources, and the old one is just hidden.
		if (Instance.ClockCurrent == null || Instance.ClockCurrent.GetName() != name)
		{
			PutInPlace(Resources.Load<GameObject>("Clocks/" + name));
		}

		ClockActual clock = Instance.ClockCurrent;
		clock.Load(data[1]);

		// Starts past the name and the clock's data; with the two groups above, groups read
		// entries 2 and 3, and parts read 4 to 8.
		int index = 2;
		foreach (ClockPartGroup cpg in clock.Groups)
		{
			cpg.Load(data[index]);
			index++;
		}

		foreach (ClockPartGroup cpg in clock.Groups)
		{
			foreach (ClockPart cp in cpg.Parts)
			{
				cp.Load(data[index]);
				index++;
			}
		}

		if (isRevertPoint)
		{
			// Keeps a reference to the given array itself, not a copy.
			Instance.revert_data = data;
		}
	}

	public static void SafeGuardCurrentClock()
	{
		Instance.revert_data = GetCurrentData();
	}

	public static void Revert()
	{
		LoadSettingsFromData(Instance.revert_data, false);
	}

	//A preview: the revert point stays.
	public static void TryNewClock(ClockActual prefab)
	{
		// revert_data is untouched, so Revert brings back the saved clock, loading it anew if its
		// name differs.
		PutInPlace(prefab.gameObject);
		Instance.ClockCurrent.DefaultSettings();
	}

	public static void CleanForPerformance()
	{
		foreach (Transform clock in Instance.ClockHolder)
		{
			if (!clock.gameObject.activeSelf)
			{
				Destroy(clock.gameObject);
			}
		}

		Resources.UnloadUnusedAssets();
	}

	public static void LoadStudioForClock()
	{
		SafeGuardCurrentClock();
		// Passed by ref, so BuildStudio may replace the menu reference stored here.
		Instance.ClockCurrent.BuildStudio(ref Instance.Studio);
	}

	public static void LoadStylerForClock()
	{
		SafeGuardCurrentClock();
		Instance.ClockCurrent.BuildStyler(ref Instance.Styler);
	}

	public static void LoadPainterForClock()
	{
		SafeGuardCurrentClock();
		Instance.ClockCurrent.BuildPainter(ref Instance.Painter);
	}

	//Zooms the clock and moves it so the target sits where the clock's centre was.
	//The two flags are false from every menu and change nothing.
	public static void FocusOnComponent(Transform target, float zoom, bool flagA, bool flagB)
	{
		Transform holder = Instance.ClockHolder;
		holder.localScale = Vector3.one * zoom;
		// Scale is set first, so the target's position is measured at the new zoom. Example:
		// container at (0,0) and target at (1,2) move the holder by (-1,-2).
		holder.position += SettingsManager_Layout.Instance.ClockContainer.position - target.position;
	}

	public static void ResetFocusOffsetToZero()
	{
		Instance.ClockHolder.localPosition = Vector3.zero;
		Instance.ClockHolder.localScale = Vector3.one;
	}
}
