/*
 * Layout settings menu whose offset, rotation and zoom sliders push each change straight to
 * SettingsManager_Layout. Synchronize loads the current values into the sliders and snapshots the
 * layout data, which revert restores; apply saves persistent state. FlipOffsets swaps the X and Y
 * offset sliders' positions and labels, animated when the menu is visible, and OnDisable finishes
 * a cut-off animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MenuSettingsLayout : MonoBehaviour
{
	Vector2 offset;
	float rotation;
	float scale;

	bool anim_flag, offsets_flipped, texts_swapped;
	Vector2 position_x_start, position_y_start;

	public Slider S_OffsetX;
	public Slider S_OffsetY;
	public Slider S_Rotation;
	public Slider S_Zoom;

	public RectTransform RT_OffsetX;
	public RectTransform RT_OffsetY;

	public Text T_OffsetX;
	public Text T_OffsetY;

	public float AnimTime;

	public PersistenceManager PersMan;
    
    byte[][] state_revert;

	/// <summary>
	/// Sliders are set before the snapshot, so any change handlers they trigger run before
	/// state_revert is taken.
	/// </summary>
	public void Synchronize()
	{
		offset = SettingsManager_Layout.GetCurrentOffset();
		scale = SettingsManager_Layout.GetCurrentZoom();
		rotation = SettingsManager_Layout.GetCurrentRotation();

		UpdateSettings();
        state_revert = SettingsManager_Layout.Instance.GetData();
	}

	void UpdateSettings()
	{
		S_OffsetX.value = offset.x;
		S_OffsetY.value = offset.y;

		S_Zoom.value = scale;

		S_Rotation.value = rotation;
	}

	public void ChangeOffsetX(float x)
	{
		offset.x = x;
        SettingsManager_Layout.SetNewOffset(offset);
	}

	public void ChangeOffsetY(float y)
	{
		offset.y = y;
		SettingsManager_Layout.SetNewOffset(offset);
	}

	public void SetOffsetXToZero()
	{
		// The reset value for the offset is 0.5 rather than 0; the slider is set too so it shows
		// the reset.
		offset.x = 0.5f;
		S_OffsetX.value = offset.x;
		SettingsManager_Layout.SetNewOffset(offset);
	}

	public void SetOffsetYToZero()
	{
		offset.y = 0.5f;
		S_OffsetY.value = offset.y;
		SettingsManager_Layout.SetNewOffset(offset);
	}

	public void ChangeRotation(float r)
	{
		rotation = r;

		SettingsManager_Layout.SetNewRotation(rotation);
	}

	public void SetRotationToZero()
	{
		rotation = 0.5f;
		S_Rotation.value = rotation;

		SettingsManager_Layout.SetNewRotation(rotation);
	}

	public void ChangeZoom(float s)
	{
		scale = s;

		SettingsManager_Layout.SetNewZoom(scale);
	}

	public void SetZoomToZero()
	{
		scale = SettingsManager_Layout.GetDefaultZoom();
		S_Zoom.value = scale;

		SettingsManager_Layout.SetNewZoom(scale);
	}

	public void ClickApply()
	{
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
		PersMan.SavePersistentState();
	}

	/// <summary>
	/// Restores the layout captured by the last Synchronize, undoing slider changes made since;
	/// nothing is saved persistently.
	/// </summary>
	public void ClickRevert()
	{
        SettingsManager_Layout.Instance.Load(state_revert);

		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
	}

	public void FlipOffsets(bool is_portrait)
	{
		// Acts only when is_portrait equals offsets_flipped: unflipped sliders flip on a false
		// call, flipped ones on a true call, and repeated calls with the same value do nothing.
		if(is_portrait != offsets_flipped)
			return;

		if(gameObject.activeInHierarchy)
		{
			// Coroutines only run on active objects, so a hidden menu swaps at once.
			StartCoroutine(FlipOffsetSlidersAnimation());
		}else
		{
			offsets_flipped = !offsets_flipped;
			Vector2 temp = RT_OffsetX.anchoredPosition;

			RT_OffsetX.anchoredPosition = RT_OffsetY.anchoredPosition;
			RT_OffsetY.anchoredPosition = temp;

			string label = T_OffsetX.text;

			T_OffsetX.text = T_OffsetY.text;
			T_OffsetY.text = label;
		}
	}

	IEnumerator FlipOffsetSlidersAnimation()
	{
		// Waits for an earlier flip to finish so two animations never move the sliders at once.
		while(anim_flag)
			yield return null;
		anim_flag = true;

		offsets_flipped			= !offsets_flipped;
		position_x_start			= RT_OffsetX.anchoredPosition;
		position_y_start			= RT_OffsetY.anchoredPosition;
		texts_swapped				= false;

		float time_elapsed = 0.0f;
		while(time_elapsed < AnimTime)
		{
			RT_OffsetX.anchoredPosition = Vector2.Lerp(position_x_start, position_y_start, time_elapsed / AnimTime);
			RT_OffsetY.anchoredPosition = Vector2.Lerp(position_y_start, position_x_start, time_elapsed / AnimTime);

			// Labels swap once, past the halfway mark, while the sliders cross.
			if(!texts_swapped && time_elapsed > AnimTime / 2)
			{
				texts_swapped	= true;
				string label	= T_OffsetX.text;

				T_OffsetX.text	= T_OffsetY.text;
				T_OffsetY.text	= label;
			}

			time_elapsed	+= Time.deltaTime;
			yield return null;
		}

		RT_OffsetX.anchoredPosition	= position_y_start;
		RT_OffsetY.anchoredPosition	= position_x_start;

		anim_flag = false;

		yield break;
	}

	//Leaving the menu stops the flip: it ends here at once.
	void OnDisable()
	{
		if(anim_flag)
		{
			anim_flag = false;
			RT_OffsetX.anchoredPosition	= position_y_start;
			RT_OffsetY.anchoredPosition	= position_x_start;

			// Swap the labels only if the animation had not yet reached its halfway swap, so they
			// end matched to the final positions.
			if(!texts_swapped)
			{
				string label	= T_OffsetX.text;

				T_OffsetX.text	= T_OffsetY.text;
				T_OffsetY.text	= label;
			}
		}
	}

	public void BackPressed()
	{
		ClickApply();
	}
}
