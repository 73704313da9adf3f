/*
 * Tests of startup and of the rules the studio jobs rest on. They check that Start reaches the
 * main menu with the default clock and that clock, layout and scene settings come back after a
 * restart. They also check that Revert restores the revert point rather than later paint, and that
 * switching one placement toggle switches off the others in its group.
 */
using System.IO;
using MiviRo;
using UnityEngine;
using Xunit;

// The start, and the rules the jobs rest on: saved state, the revert point, the toggle group.
public class StartTests : HostTest
{
	[Fact]
	public void StartEndsOnTheMainMenuWithTheDefaultClock()
	{
		Start();

		// Start writes the Android start signal to the output and hides the load lock.
		Assert.Contains("android: StartSignal()", Output);
		Assert.True(GiraffeUIManager.SInstance.MMain.gameObject.activeInHierarchy);
		Assert.False(GiraffeUIManager.SInstance.RTLoadLock.gameObject.activeSelf);
		Assert.Equal("clock_default", ClockManager.Instance.ClockCurrent.GetSku());
		Assert.Contains("Hour Wheel", Run("show Classic"));
	}

	[Fact]
	public void SavedClockLayoutAndSceneComeBackAtTheNextStart()
	{
		Start();
		ClockActual clock = ClockManager.Instance.ClockCurrent;
		clock.Groups[1].Parts[0].Paint(new Color(1f, 0f, 0f));
		clock.SetGlow(2);
		clock.SetStyle(ClockPartStyle.Ghost);
		SettingsManager_Layout.SetNewRotation(0.75f);
		SettingsManager_Scene.SetNewStockImage("Free/Beach", SettingsManager_Scene.RotationStrategy.CW90, SettingsManager_Scene.PlacementStrategy.Fit, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Raw);
		// Opening and leaving the scene studio writes Scene.binary under the persistent data
		// folder.
		Run("call MenuMain.ClickSceneStudio", "call MenuSceneStudio.ClickBack", "frames 5");
		Assert.True(File.Exists(Data + "/Persistent/Scene.binary"));

		Start();

		clock = ClockManager.Instance.ClockCurrent;
		Assert.Equal(new Color(1f, 0f, 0f), clock.Groups[1].Parts[0].GetColor());
		Assert.Equal(2, clock.GetGlowLevel());
		Assert.Equal(ClockPartStyle.Ghost, clock.Groups[3].Parts[0].GetStyle());
		Assert.Equal(0.75f, SettingsManager_Layout.GetCurrentRotation());
		Assert.Equal(SettingsManager_Scene.PlacementStrategy.Fit, SettingsManager_Scene.GetPlacementStrategy(true));
		Assert.True(SettingsManager_Scene.IsUsingImageForBackground());
	}

	[Fact]
	public void RevertPutsBackTheRevertPointNotTheLaterPaint()
	{
		Start();
		ClockActual clock = ClockManager.Instance.ClockCurrent;
		clock.Paint(new Color(0f, 0f, 1f));
		// Loading the current data with true makes the blue paint the revert point, and the green
		// paint after it is not part of it.
		ClockManager.LoadSettingsFromData(ClockManager.GetCurrentData(), true);
		clock.Paint(new Color(0f, 1f, 0f));

		ClockManager.Revert();

		Assert.Equal(new Color(0f, 0f, 1f), clock.Groups[7].Parts[5].GetColor());
		Assert.Equal(new Color(0f, 0f, 1f), clock.GetColor());
	}

	[Fact]
	public void SwitchingAToggleOfAGroupTellsTheGroupAndSwitchesTheOthersOff()
	{
		Start();
		Run("call MenuMain.ClickSceneStudio", "click BgImage", "frames 2");

		// Fit becomes the strategy for the true side, the false side stays Clip, and the P Clip
		// toggle turns off.
		Run("toggle Placement/P/Fit");

		Assert.Equal(SettingsManager_Scene.PlacementStrategy.Fit, SettingsManager_Scene.GetPlacementStrategy(true));
		Assert.Equal(SettingsManager_Scene.PlacementStrategy.Clip, SettingsManager_Scene.GetPlacementStrategy(false));
		Assert.False(GiraffeUIManager.SInstance.MSceneStudioBackground.GetComponent<MenuSceneBackground>().ToPlacement_P_Clip.isOn);
	}
}
