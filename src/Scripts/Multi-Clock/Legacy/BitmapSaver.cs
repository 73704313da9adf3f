/*
 * Loads one image asset and writes it eight times to the imported images folder under consecutive
 * numeric names, each followed by a 64x64 thumbnail with a _T suffix. Saves chain through
 * callbacks: SaveAnImage starts a full save, its callback SaveThumb saves the thumbnail, and
 * SaveEnd calls SaveAnImage again, which stops once count reaches 8.
 */
using UnityEngine;

public class BitmapSaver : MonoBehaviour {

	Texture2D ITest;
	long l_name;
	int count;

	// Use this for initialization
	void Start () 
	{
		l_name = 94753425;
		count = 0;

		ITest = new Texture2D(2,2);

		try
		{
		ITest.LoadImage(Resources.Load<TextAsset>("Images/winter_sheep").bytes);
		}catch(System.Exception)
		{
			Debug.Log("E!");
		}

		SaveAnImage();
	}

	void SaveThumb()
	{
		GiraffeUtilities.SaveJob<byte[]> j = new GiraffeUtilities.SaveJob<byte[]>();
		j.fileName = l_name.ToString()+"_T";
		j.path = Application.persistentDataPath+"/Images/Imported";
		Texture2D thumb = new Texture2D(64, 64);
		for(int y = 0; y < 64; y++)
			for(int x = 0; x < 64; x++)
				thumb.SetPixel(x, y, ITest.GetPixelBilinear(x / 64f, y / 64f));
		j.data = thumb.EncodeToPNG();
		Destroy(thumb);
		j.StartWithCallback(SaveEnd);
	}
	
	void SaveAnImage()
	{
		if(count < 8)
		{
			l_name++;
			GiraffeUtilities.SaveJob<byte[]> j = new GiraffeUtilities.SaveJob<byte[]>();
			j.fileName = l_name.ToString();
			j.path = Application.persistentDataPath+"/Images/Imported";
			j.data = ITest.EncodeToPNG();
			j.StartWithCallback(SaveThumb);
		}
		else
		{
			Debug.Log("OK DONE");
			return;
		}
		count++;
	}

	void SaveEnd()
	{
		SaveAnImage();
	}
}
