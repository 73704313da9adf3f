/*
 * Keeps the clock's offset, zoom and rotation as normalized 0 to 1 values and applies them to
 * ClockContainer through static methods on the single instance set in Awake. Each setter maps its
 * value onto the transform and records it, so GetData can serialize the four stored floats and
 * Load can replay them through the same setters. Offsets are stored in portrait order and swapped
 * when applied on landscape screens.
 */
using UnityEngine;
using LostPolygon.uLiveWallpaper;
using GiraffeUtilities;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SettingsManager_Layout : MonoBehaviour, IByteable {
	
	public MenuSettingsLayout Menu;
	public DefaultWallpaperOffsetEmulator ScrollingModule;
	
	[HideInInspector]
	public static SettingsManager_Layout Instance;
	
	public Transform ClockContainer;
	
	public Vector2 OffsetMax;
	public float ScaleMin;
	public float ScaleMax;
	
	private Vector2 OffsetCurrent;
	private float ScaleCurrent;
	private float RotationCurrent;
	
	void Awake() {
		if(Instance != null) {
			UnityEngine.GameObject.Destroy(this.gameObject);
			return;
		}
		Instance = this;
		OffsetCurrent = new Vector2(0.5f,0.5f);
		// The slider value that gives a scale of exactly 1; with ScaleMin 0.5 and ScaleMax 2 it is
		// 0.5 / 1.5 ≈ 0.33.
		ScaleCurrent = (1f-ScaleMin)/(ScaleMax-ScaleMin);
		RotationCurrent = 0.5f;
	}
	
	public static void SetNewOffset(Vector2 Offset) {
		Instance.OffsetCurrent = Offset;

		// On a landscape or square screen the stored portrait offset is swapped before it is
		// applied.
		if (Screen.width >= Screen.height) {
			Offset = new Vector2(Offset.y,Offset.x);
		}

		// Maps 0..1 onto -OffsetMax..+OffsetMax, so 0.75 gives half of OffsetMax.
		Instance.ClockContainer.position = new Vector3((Offset.x - 0.5f)/0.5f * Instance.OffsetMax.x,
		                                               (Offset.y - 0.5f)/0.5f * Instance.OffsetMax.y,
		                                               0		                        );
	}

	/// <summary>
	/// Applies the offset as given, without storing it or checking orientation.
	/// </summary>
	public static void SetNewOffsetDirect(Vector2 Offset) {
		Instance.ClockContainer.position = new Vector3((Offset.x - 0.5f)/0.5f * Instance.OffsetMax.x,
		                                               (Offset.y - 0.5f)/0.5f * Instance.OffsetMax.y,
		                                               0		                        );
	}
	
	public static void SetNewZoom(float SliderValue) {
		Instance.ClockContainer.localScale = new Vector3(Instance.ScaleMin + ((Instance.ScaleMax-Instance.ScaleMin) * SliderValue),
		                                                 Instance.ScaleMin + ((Instance.ScaleMax-Instance.ScaleMin) * SliderValue),
		                                                 Instance.ScaleMin + ((Instance.ScaleMax-Instance.ScaleMin) * SliderValue));
		
		Instance.ScaleCurrent = SliderValue;
	}
	
	public static void SetNewRotation(float SliderValue) {
		// Maps 0..1 onto -180..180 degrees about z, so 0.75 gives 90.
		Instance.ClockContainer.rotation = Quaternion.Euler(0,0,((SliderValue-0.5f)/0.5f) * 180f);
		
		Instance.RotationCurrent = SliderValue;
	}
	
	public static void Reset() {
		SetNewOffset(new Vector2(0.5f,0.5f));
		
		SetNewZoom((1f-Instance.ScaleMin)/(Instance.ScaleMax-Instance.ScaleMin));
		
		SetNewRotation(0.5f);
	}
	
	public static Vector2 GetCurrentOffset() {
		return Instance.OffsetCurrent;
	}
	public static float GetCurrentZoom() {
		return Instance.ScaleCurrent;
	}
	public static float GetDefaultZoom() {
		return ((1f-Instance.ScaleMin)/(Instance.ScaleMax-Instance.ScaleMin));
	}
	public static float GetCurrentRotation() {
		return Instance.RotationCurrent;
	}

	/// <summary>
	/// Performs the same swap as SetNewOffset, but takes the orientation from is_portrait instead
	/// of the screen size, and leaves the stored offset untouched.
	/// </summary>
	public static void FlipOffsets(bool is_portrait) {
		if(is_portrait) {
			SetNewOffsetDirect(Instance.OffsetCurrent);
		} else {
			SetNewOffsetDirect(new Vector2(Instance.OffsetCurrent.y,Instance.OffsetCurrent.x));
		}
		Instance.Menu.FlipOffsets(is_portrait);
	}
	
	#region IByteable implementation
	/// <summary>
	/// Four entries in fixed order: offset x, offset y, scale, then rotation, each a float
	/// serialized on its own. Load reads them in the same order.
	/// </summary>
	public byte[][] GetData () {
		byte[][] ret = new byte[4][];

		BinaryFormatter bf = new BinaryFormatter ();

		MemoryStream ms = new MemoryStream ();
		bf.Serialize (ms, OffsetCurrent.x);
		ret [0] = ms.ToArray ();
		ms.Dispose ();

		ms = new MemoryStream ();
		bf.Serialize (ms, OffsetCurrent.y);
		ret [1] = ms.ToArray ();
		ms.Dispose ();

		ms = new MemoryStream ();
		bf.Serialize (ms, ScaleCurrent);
		ret [2] = ms.ToArray ();
		ms.Dispose ();

		ms = new MemoryStream ();
		bf.Serialize (ms, RotationCurrent);
		ret [3] = ms.ToArray ();
		ms.Dispose ();

		return ret;
	}

	/// <summary>
	/// Expects the four entries from GetData and applies them through the setters, so both the
	/// transform and the stored values update.
	/// </summary>
	public void Load (byte[][] data) {
		BinaryFormatter bf = new BinaryFormatter ();

		Vector2 off;

		MemoryStream ms = new MemoryStream (data [0]);
		off.x = (float)bf.Deserialize (ms);
		ms.Dispose ();

		ms = new MemoryStream (data [1]);
		off.y = (float)bf.Deserialize (ms);
		ms.Dispose ();

		SetNewOffset (off);

		ms = new MemoryStream (data [2]);
		SetNewZoom ((float)bf.Deserialize (ms));
		ms.Dispose ();

		ms = new MemoryStream (data [3]);
		SetNewRotation ((float)bf.Deserialize (ms));
		ms.Dispose ();
	}
	#endregion
}
