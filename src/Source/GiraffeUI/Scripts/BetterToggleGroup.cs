using UnityEngine;
using UnityEngine.UI;

namespace GiraffeUtilities
{
	//A toggle group (one of its child toggles on at a time) that also says which toggle was switched.
	public class BetterToggleGroup : MonoBehaviour
	{
		public delegate void ToggleChange(Toggle t);
		public event ToggleChange OnChange;

		private Toggle[] toggles;

		void Awake()
		{
			FindToggles();
		}

		//The group may be asked before it wakes (its menu not shown yet), so the toggles are found on first need.
		private void FindToggles()
		{
			if (toggles != null)
			{
				return;
			}

			toggles = GetComponentsInChildren<Toggle>(true);
			foreach (Toggle t in toggles)
			{
				Toggle toggle = t;
				toggle.onValueChanged.AddListener(delegate { OnToggle(toggle); });
			}
		}

		//The switched toggle is told first, so listeners that refresh their UI on the others going off see the new state.
		private void OnToggle(Toggle toggle)
		{
			if (OnChange != null)
			{
				OnChange(toggle);
			}

			//one on at a time
			if (toggle.isOn)
			{
				foreach (Toggle t in toggles)
				{
					if (t != toggle)
					{
						t.isOn = false;
					}
				}
			}
		}

		public void ToggleInteractive(bool interactive)
		{
			FindToggles();
			foreach (Toggle t in toggles)
			{
				t.interactable = interactive;
			}
		}
	}
}
