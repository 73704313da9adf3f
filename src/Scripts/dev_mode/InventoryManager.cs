/*
 * Singleton that builds a fixed array of two Products with Resources paths; a later instance
 * destroys its own GameObject.
 */
using UnityEngine;
using MiviRo;

public class InventoryManager : MonoBehaviour {
	[HideInInspector]
	public static InventoryManager Instance;

	Product[] Clocks;

	void Start () 
	{
		if(Instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		Instance = this;

		Clocks = new Product[]{new Product("TESTSKU0", "Clocks/Clock Alpha"), new Product("TESTSKU1", "Clocks/Clock Beta")};

		this.enabled = (Clocks.Length < 0);
	}
}
