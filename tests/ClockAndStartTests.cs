/*
 * Starts the program through HostTest and checks, frame by frame, that the clock's gears, balance
 * wheels, hairsprings and shadows follow TimeManager.Current. It also checks that screen turns
 * reshape the orientation-dependent objects, that layout and background settings act per
 * orientation, and that saved files are written, read back and replaced by defaults when broken.
 * The static helpers recompute each expected angle or scale from the same time fields and compare
 * it within a small tolerance. Each test calls Start first, which loads a fresh scene on the
 * test's own data folder and runs ten frames; calling it again reloads from the files the earlier
 * run saved.
 */
using System;
using System.IO;
using System.Linq;
using MiviRo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The live clock, screen rotation, start and saved state, developer tools.
public class ClockAndStartTests : HostTest
{
	/// <summary>
	/// These read the singletons on each use, so after a second Start they reach the newly loaded
	/// objects and not the ones of the earlier start.
	/// </summary>
	static Transform Container { get { return SettingsManager_Layout.Instance.ClockContainer; } }
	static SpriteRenderer Bg { get { return SettingsManager_Scene.Instance.Background; } }
	static OrientationManager Om { get { return OrientationManager.SInstance; } }
	static MenuSceneBackground Menu { get { return GiraffeUIManager.SInstance.MSceneStudioBackground.GetComponent<MenuSceneBackground>(); } }

	// The swing of a balance wheel or hairspring: 0 at its min, 1 at its max, back to 0 after two half periods.
	static float Swing(double halfPeriod)
	{
		TimeManager t = TimeManager.Current;
		// The milliseconds of the day, times one over a full period of two half periods, give the
		// number of periods elapsed; taking off the floor leaves the phase p in [0, 1).
		double p = (t.Milliseconds + t.Seconds * 1000 + t.Minutes * 60000d + t.Hours * 3600000d) * (1d / (2d * halfPeriod));
		p -= Math.Floor(p);
		// A triangle wave of the phase: p = 0 gives 0, p = 0.25 gives 1 - |0.5 - 1| = 0.5, p = 0.5
		// gives 1, and p = 0.75 falls back to 0.5.
		return (float)(1 - Math.Abs(2 * p - 1));
	}

	static double GearAngle(Gear g)
	{
		TimeManager t = TimeManager.Current;
		// Minutes of the day times turns per minute times 360 degrees: at 00:01:30.000 a gear with
		// RPM 2 is at 1.5 × 2 × 360 = 1080 degrees, which Angle reduces modulo 360.
		return (float)((t.Milliseconds + t.Seconds * 1000 + t.Minutes * 60000d + t.Hours * 3600000d) * (1d / 60000d) * g.RPM * 360);
	}

	static void Angle(double expected, float z)
	{
		// Adding 720.5 keeps the sum positive for any z in [0, 360) and any remainder in (-360,
		// 360). It also centres a match on 0.5, so values on either side of 0/360 do not split,
		// and the range then allows 0.05 degrees. Example: expected 540 reduces to 180, and z =
		// 180.03 gives 720.53 % 360 = 0.53, which is inside.
		Assert.InRange((z - expected % 360 + 720.5) % 360, 0.45, 0.55);
	}

	static float BalanceAngle(BalanceWheel b)
	{
		// The expected local angle lies between the rotations at RotationMin and RotationMax,
		// weighted by Swing of the wheel's HalfTurnTime; eulerAngles.z comes back in [0, 360).
		return Quaternion.Lerp(Quaternion.Euler(0, 0, b.RotationMin), Quaternion.Euler(0, 0, b.RotationMax), Swing(b.HalfTurnTime)).eulerAngles.z;
	}

	// Each balance wheel's local angle and each hairspring's scale are those of the time, within their ranges.
	static void Swings(ClockActual clock)
	{
		foreach (BalanceWheel b in clock.GetComponentsInChildren<BalanceWheel>())
		{
			Angle(BalanceAngle(b), b.transform.localEulerAngles.z);
			// Shifting by 180 maps the stored angle into [-180, 180) so negative limits compare: a
			// local z of 350 gives 530 % 360 - 180 = -10.
			Assert.InRange((b.transform.localEulerAngles.z + 180) % 360 - 180, b.RotationMin, b.RotationMax);
		}
		foreach (Hairspring h in clock.GetComponentsInChildren<Hairspring>())
		{
			// The hairspring's x scale moves linearly from ScaleMin to ScaleMax with Swing of its
			// CompressionTime, checked to three decimals.
			Assert.Equal(h.ScaleMin + (h.ScaleMax - h.ScaleMin) * Swing(h.CompressionTime), h.transform.localScale.x, 3);
		}
	}

	[Fact]
	public void EveryFrameTheClockPartsTakeTheSystemTimeAndShadowsFollow()
	{
		Start();

		// Thirty frames let every part update from the current time before the checks.
		Run("frames 30");

		ClockActual clock = ClockManager.Instance.ClockCurrent;
		foreach (Gear g in clock.GetComponentsInChildren<Gear>())
		{
			Angle(GearAngle(g), g.transform.localEulerAngles.z);
		}
		Swings(clock);
		foreach (PartShadow s in clock.GetComponentsInChildren<PartShadow>())
		{
			// A shadow's world position minus its parent's and minus its Offset should be almost
			// zero; the sum of the x and y gaps must stay under 0.01.
			Vector3 d = s.transform.position - s.transform.parent.position - s.Offset;
			Assert.InRange(Math.Abs(d.x) + Math.Abs(d.y), 0, 0.01);
		}
	}

	[Fact]
	public void LayoutRotationIsTakenOffGearsNotTurnedByItAndANullifiedBalanceStaysUpright()
	{
		Start();
		// A rotation slider value of 0.75 turns the clock container by 90 degrees, as
		// LayoutAndSceneTests also checks.
		Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ChangeRotation 0.75", "call MenuSettingsLayout.ClickApply", "frames 10");
		ClockActual clock = ClockManager.Instance.ClockCurrent;

		foreach (Gear g in clock.GetComponentsInChildren<Gear>())
		{
			// Gears marked AffectedByLayoutRotation keep the time angle; the others are expected
			// 90 degrees back, so that with the container's 90 their world angle is the time angle
			// alone.
			Angle(GearAngle(g) - (g.AffectedByLayoutRotation ? 0 : 90), g.transform.localEulerAngles.z);
		}
		BalanceWheel b = clock.GetComponentInChildren<BalanceWheel>();
		Angle(BalanceAngle(b), b.transform.localEulerAngles.z);

		// ClickShop then ClickNext in the gallery puts the Tourbillon on show.
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickShop", "call MenuClockGallery.ClickNext", "frames 10");

		clock = ClockManager.Instance.ClockCurrent;
		b = clock.GetComponentInChildren<BalanceWheel>();
		Assert.Equal("Tourbillon", clock.GetName());
		// Here the world angle, not the local one, must equal the swing angle, so the container's
		// 90 degrees must not reach this balance wheel.
		Angle(BalanceAngle(b), b.transform.eulerAngles.z);
	}

	void Flipped(bool portrait)
	{
		// 0.5625 is 1080 / 1920, the clock scale in portrait; landscape keeps 1.
		Assert.Equal(portrait ? 0.5625f : 1f, Om.ClockScaleR.transform.localScale.x, 4);
		Assert.All(Om.GearR, g => Assert.Equal(portrait ? 0f : 90f, g.transform.localEulerAngles.z, 3));
		Assert.All(Om.RotCorrectors, c => Assert.Equal(portrait ? 0f : 270f, c.transform.localEulerAngles.z, 3));
		Assert.All(Om.DualLayoutMenus, v => Assert.Equal(portrait, v.Portrait.activeSelf && !v.Landscape.activeSelf));
		// A scaler whose UseWidth matches the orientation (width in portrait, height in landscape)
		// gets 1.3125; the other case gets 1.5.
		Assert.All(Om.FineScalers, s => Assert.Equal(s.UseWidth == portrait ? 1.3125f : 1.5f, s.TToScale.localScale.x, 4));
		Assert.All(Om.SVStretchers, s => Assert.Equal(portrait ? 468f : 300f, s.GetComponent<RectTransform>().sizeDelta.y, 3));
		Assert.All(Om.rt_centerers, c => Assert.Equal(portrait ? -195.56f : -5f, c.GetComponent<RectTransform>().offsetMax.y, 2));
		// Both screen sizes used here have 1080 as their shorter side, and the canvas and
		// transition scales are expected at 1080 / 490 in either orientation.
		Assert.Equal(1080f / 490f, GiraffeUIManager.SInstance.GOUI.transform.parent.GetComponent<CanvasScaler>().scaleFactor, 4);
		Assert.Equal(1080f / 490f, GiraffeUIManager.SInstance.S_UITransition.scale_adjuster, 4);
	}

	[Fact]
	public void TurningTheScreenFlipsGearsClockScaleViewsScalersAndCorrectors()
	{
		Start();
		// Exactly one gear is registered to turn with the screen.
		Assert.Single(Om.GearR);
		Assert.NotEmpty(Om.DualLayoutMenus);

		Run("screen 1920 1080", "frames 40");

		Flipped(false);
		Run("screen 1080 1920", "frames 40");
		Flipped(true);
		// A turn to landscape undone after two frames must still settle in the portrait state
		// after forty more.
		Run("screen 1920 1080", "frames 2", "screen 1080 1920", "frames 40");
		Flipped(true);
	}

	[Fact]
	public void LayoutOffsetsAndTheirSlidersSwapInLandscapeAndComeBackInPlace()
	{
		Start();
		MenuSettingsLayout m = SettingsManager_Layout.Instance.Menu;
		// Offset X 0.8 and Offset Y 0.3 are changed but not applied before the turn.
		Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ChangeOffsetX 0.8", "call MenuSettingsLayout.ChangeOffsetY 0.3");

		Run("screen 1920 1080", "frames 40");

		// In landscape the axes swap: x comes from Offset Y, (0.3 - 0.5) × 600 = -120, and y comes
		// from Offset X, (0.8 - 0.5) × 1000 = 300, with the same scales portrait uses.
		Assert.Equal(-120f, Container.position.x, 3);
		Assert.Equal(300f, Container.position.y, 3);
		// The slider labelled through T_OffsetX now reads Offset Y, and the Y slider sits in the
		// top slot at (0, 100).
		Assert.Equal("Offset Y", m.T_OffsetX.text);
		Assert.Equal(new Vector2(0f, 100f), m.RT_OffsetY.anchoredPosition);
		Run("call MenuSettingsLayout.ClickApply", "frames 5", "screen 1080 1920", "frames 40");
		// Back in portrait after Apply, x = (0.8 - 0.5) × 600 = 180 and y = (0.3 - 0.5) × 1000 =
		// -200.
		Assert.Equal(180f, Container.position.x, 3);
		Assert.Equal(-200f, Container.position.y, 3);
		Assert.Equal("Offset X", m.T_OffsetX.text);
		Assert.Equal(new Vector2(0f, 100f), m.RT_OffsetX.anchoredPosition);

		// Here the turn happens while the layout menu is open, and the sliders must swap just the
		// same.
		Run("call MenuMain.ClickLayout", "frames 2", "screen 1920 1080", "frames 3", "call MenuSettingsLayout.ClickApply", "frames 5");
		Assert.Equal("Offset Y", m.T_OffsetX.text);
		Assert.Equal(new Vector2(0f, 100f), m.RT_OffsetY.anchoredPosition);
		// Reopening in portrait and turning back must again put the X slider in the top slot.
		Run("call MenuMain.ClickLayout", "frames 2", "screen 1080 1920", "frames 40");
		Assert.Equal(new Vector2(0f, 100f), m.RT_OffsetX.anchoredPosition);
	}

	[Fact]
	public void EachOrientationPlacesTheBackgroundByItsOwnStrategiesAndUnlocksOnlyItsToggles()
	{
		Start();
		// Portrait placement is set to Fit on the Beach image of the free pack.
		Run("call MenuMain.ClickSceneStudio", "click BgImage", "frames 2", "click Feature", "click Beach", "toggle P/Fit");
		// Landscape toggles are not interactable while the screen is in portrait, so the host
		// refuses the click.
		Assert.Contains("refused: L/Raw is not interactable", Run("toggle L/Raw"));

		Run("screen 1920 1080", "frames 40", "toggle L/Raw", "toggle Rotation/L/CW90");
		Assert.False(Menu.ToPlacement_P_Fit.interactable);
		Run("screen 1080 1920", "frames 40");

		// After the landscape choices, portrait keeps its own Fit and no rotation, and only its
		// own rotation toggles are interactable.
		Assert.Equal(1.35f, Bg.transform.localScale.x, 3);
		Assert.Equal(0f, Bg.transform.eulerAngles.z, 3);
		Assert.False(Menu.ToRotation_L_CW90.interactable);
		Assert.True(Menu.ToRotation_P_CW0.interactable);
		Run("screen 1920 1080", "frames 40");
		// Landscape Raw keeps a scale of one, and CW90 shows as 270 degrees of z, since Unity's
		// positive z turns counterclockwise.
		Assert.Equal(Vector3.one, Bg.transform.localScale);
		Assert.Equal(270f, Bg.transform.eulerAngles.z, 3);
		Assert.True(Menu.ToPlacement_L_Raw.isOn && Menu.ToPlacement_L_Raw.interactable);
	}

	[Fact]
	public void LayoutApplySavesClockLayoutAndSceneAndTheOffsetComesBackInPlace()
	{
		Start();
		// Both offsets change before Apply, so only Apply can have written them to the files.
		Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ChangeOffsetX 0.8", "call MenuSettingsLayout.ChangeOffsetY 0.3");

		Run("call MenuSettingsLayout.ClickApply", "frames 5");

		// Apply writes the Clock, Layout and Scene files under Persistent and reports with an
		// Android toast.
		Assert.Contains("android: RequestToast(State Saved!)", Output);
		Assert.All(new[] { "Clock", "Layout", "Scene" }, f => Assert.True(File.Exists(Data + "/Persistent/" + f + ".binary")));
		// A second start must restore the same 180 and -200 from the Layout file.
		Start();
		Assert.Equal(180f, Container.position.x, 3);
		Assert.Equal(-200f, Container.position.y, 3);
	}

	[Fact]
	public void AMissingOrUnreadableFileFallsBackAloneTheClockToTheDefault()
	{
		Start();
		// Red paint, a stock background and a rotation of 0.75 are all saved, so each file holds a
		// value that differs from its default.
		ClockManager.Instance.ClockCurrent.Paint(new Color(1f, 0f, 0f));
		SettingsManager_Scene.SetNewStockImage("Free/Beach", SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Fit, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Fit);
		Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ChangeRotation 0.75", "call MenuSettingsLayout.ClickApply", "frames 5");
		// The Clock file gets unreadable text and the Scene file is removed, while the Layout file
		// stays whole.
		File.WriteAllText(Data + "/Persistent/Clock.binary", "not a clock");
		File.Delete(Data + "/Persistent/Scene.binary");

		Start();

		ClockActual clock = ClockManager.Instance.ClockCurrent;
		// Only the clock falls back, to the default sku with the colour of the Classic prefab, and
		// the layout keeps its saved 0.75.
		Assert.Equal("clock_default", clock.GetSku());
		Assert.Equal(Resources.Load<GameObject>("Clocks/Classic").GetComponent<ClockActual>().color, clock.GetColor());
		Assert.Equal(0.75f, SettingsManager_Layout.GetCurrentRotation());
		Assert.False(SettingsManager_Scene.IsUsingImageForBackground());
		File.WriteAllText(Data + "/Persistent/Layout.binary", "not a layout");
		File.WriteAllText(Data + "/Persistent/Scene.binary", "not a scene");
		// With the Layout file also broken, rotation returns to its default of 0.5 and the
		// container to the origin.
		Start();
		Assert.Equal(0.5f, SettingsManager_Layout.GetCurrentRotation());
		Assert.Equal(Vector3.zero, Container.position);
		// Saving over the broken files afterwards must not print Save failed.
		Assert.DoesNotContain("Save failed", Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ClickApply", "frames 5"));
	}

	[Fact]
	public void DevModeImportsEightSheepWithThumbsListedOverTwoPages()
	{
		// The dev start imports images by itself; twenty frames let the import finish.
		Start(true);

		Run("frames 20");

		Assert.Contains("OK DONE", Output);
		Assert.DoesNotContain("Exception", Output);
		string[] names = SettingsManager_Scene.GetImportedImages();
		// Eight names, 94753426 to 94753433, in order.
		Assert.Equal(Enumerable.Range(94753426, 8).Select(i => i.ToString()), names);
		Assert.All(names, n => Assert.Equal(64f, SettingsManager_Scene.GetThumbSprite(n).rect.height));
		Assert.False(InventoryManager.Instance.enabled);
		Run("call MenuMain.ClickSceneStudio", "click BgImage", "click Imported", "frames 2");
		// Six items fit on a page, so eight images give one full page and a second page of two.
		Assert.Equal(6, Menu.BSelectableItems.Count(b => b.gameObject.activeSelf));
		Run("call MenuSceneBackground.ClickNextPage");
		Assert.Equal(new[] { "94753432", "94753433" }, Menu.BSelectableItems.Where(b => b.gameObject.activeSelf).Select(b => b.name));
		Assert.False(Menu.BNext.gameObject.activeSelf);
		Assert.True(Menu.BPrev.gameObject.activeSelf);
		Run("click 94753433");
		// The last imported image becomes the background, 480 pixels wide.
		Assert.Equal(480f, Bg.sprite.rect.width);
	}
}
