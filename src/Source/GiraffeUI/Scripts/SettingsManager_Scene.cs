/*
 * Keeps one background state (image kind and name, a rotation and placement for each orientation,
 * and brightness) on the static Instance, which Awake sets, so every static call depends on Awake
 * having run. Each setter changes that state and then redraws. ShowImage reloads the sprite and
 * hands off to Place, while Place alone handles tint, rotation and scale changes for the current
 * orientation. An import runs in steps: PrepareForImport picks a name, ReceiveStringImage saves
 * each base64 part through SaveJob, and the second save callback tells the menu. GetData and Load
 * keep the state as seven entries, and Load redraws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using GiraffeUtilities;

//The background: a stock or imported image, placed and rotated for each orientation, and its brightness.
public class SettingsManager_Scene : MonoBehaviour, IByteable
{
	/// <summary>
	/// Each value's ordinal times -90 degrees becomes the z rotation in Place, so CW90 is -90 and
	/// CW270 is -270. The ordinal is also what GetData stores, so reordering these values changes
	/// how saved data loads.
	/// </summary>
	public enum RotationStrategy { CW0, CW90, CW180, CW270 }
	/// <summary>
	/// Raw has no case in Place, so its scale stays one, which is one image pixel per screen pixel.
	/// </summary>
	public enum PlacementStrategy { Clip, Fit, Stretch, Raw }

	/// <summary>
	/// Saved as its int by GetData, so its order is part of the saved format.
	/// </summary>
	private enum ImageKind { None, Stock, Imported }

	public static SettingsManager_Scene Instance;

	public MenuSceneBackground Menu;
	public SpriteRenderer Background;

	private ImageKind image_kind;
	private string image_name;
	private RotationStrategy rotation_p;
	private PlacementStrategy placement_p;
	private RotationStrategy rotation_l;
	private PlacementStrategy placement_l;
	private float brightness;

	//the image being imported and how many of its two files (image, thumb) are saved
	private string import_name;
	/// <summary>
	/// Counts SaveJob callbacks since PrepareForImport reset it to 0. Only the count reaching
	/// exactly 2 tells the menu.
	/// </summary>
	private int import_saved;

	private static string ImportedFolder
	{
		get { return Application.persistentDataPath + "/Images/Imported"; }
	}

	void Awake()
	{
		Instance = this;
		ResetScene();
	}

	//No image, and the default placement and brightness.
	public static void ResetScene()
	{
		Instance.image_kind = ImageKind.None;
		Instance.image_name = string.Empty;
		Instance.rotation_p = RotationStrategy.CW0;
		Instance.placement_p = PlacementStrategy.Clip;
		Instance.rotation_l = RotationStrategy.CW0;
		Instance.placement_l = PlacementStrategy.Clip;
		Instance.brightness = 1f;
		Instance.ShowImage();
	}

	public static bool IsUsingImageForBackground()
	{
		return Instance.image_kind != ImageKind.None;
	}

	public static float GetBrightness()
	{
		return Instance.brightness;
	}

	public static void SetNewBrightness(float brightness)
	{
		Instance.brightness = brightness;
		// Portrait is width < height, so a square screen counts as landscape.
		Instance.Place(Screen.width < Screen.height);
	}

	//The feature image of each stock pack.
	public static TextAsset[] GetStockGroups()
	{
		TextAsset[] groups = new TextAsset[MenuSceneBackground.STOCK_SKUS.Length];
		for (int i = 0; i < groups.Length; i++)
		{
			// Takes the first TextAsset of each pack's feature folder. An empty folder makes the
			// [0] index throw.
			groups[i] = Resources.LoadAll<TextAsset>("Images/Features/" + MenuSceneBackground.STOCK_SKUS[i])[0];
		}
		return groups;
	}

	public static TextAsset[] GetThumbsForStockGroup(string pack)
	{
		return Resources.LoadAll<TextAsset>("Images/Thumbs/" + pack);
	}

	//name is "Pack/image"
	public static void SetNewStockImage(string name, RotationStrategy rotationP, PlacementStrategy placementP, RotationStrategy rotationL, PlacementStrategy placementL)
	{
		Instance.SetImage(ImageKind.Stock, name, rotationP, placementP, rotationL, placementL);
	}

	public static void SetNewImportedImage(string name, RotationStrategy rotationP, PlacementStrategy placementP, RotationStrategy rotationL, PlacementStrategy placementL)
	{
		Instance.SetImage(ImageKind.Imported, name, rotationP, placementP, rotationL, placementL);
	}

	private void SetImage(ImageKind kind, string name, RotationStrategy rotationP, PlacementStrategy placementP, RotationStrategy rotationL, PlacementStrategy placementL)
	{
		image_kind = kind;
		image_name = name;
		rotation_p = rotationP;
		placement_p = placementP;
		rotation_l = rotationL;
		placement_l = placementL;
		ShowImage();
	}

	//Names of the imported images, their thumbs left out.
	public static string[] GetImportedImages()
	{
		if (!Directory.Exists(ImportedFolder))
		{
			return new string[0];
		}

		List<string> names = new List<string>();
		foreach (string file in Directory.GetFiles(ImportedFolder, "*.binary"))
		{
			string name = Path.GetFileNameWithoutExtension(file);
			// ReceiveStringImage saves each thumb as the image's name plus "_T", so dropping that
			// suffix leaves one entry for each import.
			if (!name.EndsWith("_T"))
			{
				names.Add(name);
			}
		}

		// Names are tick counts of equal length, so an ordinal sort puts them oldest first.
		names.Sort(StringComparer.Ordinal);
		return names.ToArray();
	}

	public static Sprite GetThumbSprite(string name)
	{
		return MakeSprite(ReadImported(name + "_T"));
	}

	//Android is about to send an image: wait for it under the load lock.
	public static void PrepareForImport()
	{
		GiraffeUIManager.StartLoadLock();
		// The current tick count gives each import its own file name, shared by the image and its
		// "_T" thumb.
		Instance.import_name = DateTime.Now.Ticks.ToString();
		Instance.import_saved = 0;
	}

	public static void ReceiveStringImage(string image, bool isThumb)
	{
		SaveJob<byte[]> job = new SaveJob<byte[]>();
		job.fileName = isThumb ? Instance.import_name + "_T" : Instance.import_name;
		job.path = ImportedFolder;
		// SaveJob serializes this byte[] with BinaryFormatter, which is why ReadImported
		// deserializes the file rather than reading raw PNG bytes.
		job.data = Convert.FromBase64String(image);
		// The callback is posted back to the main thread, so import_saved is only counted there.
		job.StartWithCallback(Instance.OnImportPartSaved);
	}

	private void OnImportPartSaved()
	{
		import_saved++;
		if (import_saved == 2)
		{
			NotifyImageReady();
		}
	}

	public static void NotifyImageReady()
	{
		Instance.Menu.NotifyOfNewImport();
	}

	//An imported image is being deleted: it can't stay the background.
	public static void DeletionSafetyProtocol(string name)
	{
		// Only an imported image with this exact name is cleared. A stock image with the same name
		// is left alone.
		if (Instance.image_kind == ImageKind.Imported && Instance.image_name == name)
		{
			ResetScene();
		}
	}

	public static PlacementStrategy GetPlacementStrategy(bool portrait)
	{
		return portrait ? Instance.placement_p : Instance.placement_l;
	}

	public static void SetNewPlacementStrategy(PlacementStrategy placement, bool portrait)
	{
		if (portrait)
		{
			Instance.placement_p = placement;
		}
		else
		{
			Instance.placement_l = placement;
		}
		Instance.Place(Screen.width < Screen.height);
	}

	public static RotationStrategy GetRotationStrategy(bool portrait)
	{
		return portrait ? Instance.rotation_p : Instance.rotation_l;
	}

	public static void SetNewRotationStrategy(RotationStrategy rotation, bool portrait)
	{
		if (portrait)
		{
			Instance.rotation_p = rotation;
		}
		else
		{
			Instance.rotation_l = rotation;
		}
		Instance.Place(Screen.width < Screen.height);
	}

	public static void OnOrientationChange(bool portrait)
	{
		Instance.Place(portrait);
		Instance.Menu.OnOrientationChange(portrait);
	}

	//Puts the state's image on the background and places it.
	private void ShowImage()
	{
		//an imported image deleted since it was saved: no image
		if (image_kind == ImageKind.Imported && !File.Exists(ImportedFolder + "/" + image_name + ".binary"))
		{
			image_kind = ImageKind.None;
			image_name = string.Empty;
		}

		// The old texture is destroyed before its sprite is replaced. The sprite is then nulled,
		// so kind None shows no image.
		if (Background.sprite != null)
		{
			Destroy(Background.sprite.texture);
		}

		Background.sprite = null;
		if (image_kind == ImageKind.Stock)
		{
			// image_name is "Pack/image", so this loads from Images/Stock/Pack/image.
			Background.sprite = MakeSprite(Resources.Load<TextAsset>("Images/Stock/" + image_name).bytes);
		}
		else if (image_kind == ImageKind.Imported)
		{
			Background.sprite = MakeSprite(ReadImported(image_name));
		}

		Place(Screen.width < Screen.height);
	}

	//One world unit is one screen pixel: the image, turned by its rotation, is scaled to the screen by its placement.
	private void Place(bool portrait)
	{
		// The tint is set before the null check, so brightness also applies when no sprite is
		// shown.
		Background.color = new Color(brightness, brightness, brightness, 1f);

		if (Background.sprite == null)
		{
			return;
		}

		RotationStrategy rotation = portrait ? rotation_p : rotation_l;
		PlacementStrategy placement = portrait ? placement_p : placement_l;
		Background.transform.localRotation = Quaternion.Euler(0f, 0f, -90f * (int)rotation);

		//on its side, the image's width lies along the screen's height
		bool sideways = rotation == RotationStrategy.CW90 || rotation == RotationStrategy.CW270;
		float width = Background.sprite.rect.width;
		float height = Background.sprite.rect.height;
		// For example, an unrotated 1000x1000 sprite on a 1080x1920 screen gives 1.08 and 1.92.
		// Clip takes 1.92 and crops the sides, while Fit takes 1.08 and leaves bands above and
		// below.
		float to_screen_width = Screen.width / (sideways ? height : width);
		float to_screen_height = Screen.height / (sideways ? width : height);

		Vector3 scale = Vector3.one;
		switch (placement)
		{
			case PlacementStrategy.Clip:
				scale = Vector3.one * Mathf.Max(to_screen_width, to_screen_height);
				break;
			case PlacementStrategy.Fit:
				scale = Vector3.one * Mathf.Min(to_screen_width, to_screen_height);
				break;
			case PlacementStrategy.Stretch:
				// Scale acts in the sprite's own frame before rotation, so when it lies sideways
				// its x axis spans the screen's height and the factors swap.
				scale = sideways ? new Vector3(to_screen_height, to_screen_width, 1f) : new Vector3(to_screen_width, to_screen_height, 1f);
				break;
		}
		Background.transform.localScale = scale;
	}

	private static Sprite MakeSprite(byte[] png)
	{
		// LoadImage resizes this 1x1 texture to the PNG's size.
		Texture2D texture = new Texture2D(1, 1);
		texture.LoadImage(png);
		// At one pixel per unit, the sprite rect's pixel size is its world size, which the scale
		// math in Place relies on.
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
	}

	//The PNG bytes an import saved with SaveJob.
	private static byte[] ReadImported(string name)
	{
		using (FileStream file = File.OpenRead(ImportedFolder + "/" + name + ".binary"))
		{
			return (byte[])new BinaryFormatter().Deserialize(file);
		}
	}

	public byte[][] GetData()
	{
		// The entry order must match the indices Load reads. Enums are stored as ints.
		return new byte[][]
		{
			ByteConverter.ToBytes((int)image_kind),
			ByteConverter.ToBytes(image_name),
			ByteConverter.ToBytes((int)rotation_p),
			ByteConverter.ToBytes((int)placement_p),
			ByteConverter.ToBytes((int)rotation_l),
			ByteConverter.ToBytes((int)placement_l),
			ByteConverter.ToBytes(brightness)
		};
	}

	public void Load(byte[][] data)
	{
		image_kind = (ImageKind)(int)ByteConverter.FromBytes(data[0]);
		image_name = (string)ByteConverter.FromBytes(data[1]);
		rotation_p = (RotationStrategy)(int)ByteConverter.FromBytes(data[2]);
		placement_p = (PlacementStrategy)(int)ByteConverter.FromBytes(data[3]);
		rotation_l = (RotationStrategy)(int)ByteConverter.FromBytes(data[4]);
		placement_l = (PlacementStrategy)(int)ByteConverter.FromBytes(data[5]);
		brightness = (float)ByteConverter.FromBytes(data[6]);
		// ShowImage turns a saved imported image whose file is gone into no image.
		ShowImage();
	}
}
