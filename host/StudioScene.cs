using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GiraffeUtilities;
using LostPolygon.uLiveWallpaper;

// The scene, built in code as Unity would load it from the project's scene file: every manager and menu on its
// GameObject with its inspector fields set. The host and the tests load it.
public class StudioScene
{
	static readonly Color CSel = new Color(1f, 0.75f, 0.2f), CUnsel = new Color(0.35f, 0.35f, 0.35f), CPart = new Color(0.45f, 0.65f, 1f);

	readonly List<ViewSelector> views = new List<ViewSelector>();
	readonly List<TScaler> scalers = new List<TScaler>();
	readonly List<RectTransformCenterer> centerers = new List<RectTransformCenterer>();
	readonly List<ScrollViewStretcher> stretchers = new List<ScrollViewStretcher>();
	RectTransform ui;

	public static void Load(string dataFolder, bool dev)
	{
		Application.persistentDataPath = dataFolder;
		Player.LoadScene(() => new StudioScene().Build(dev));
	}

	void Build(bool dev)
	{
		ClockPrefabs.Register();

		// World: time, the clock (laid out, scaled for the orientation under the layout so that the layout's world
		// offsets don't follow the scale's animation, focused) and the background.
		Obj("TimeManager").AddComponent<TimeManager>();
		DefaultWallpaperOffsetEmulator scrolling = Obj("Main Camera").AddComponent<DefaultWallpaperOffsetEmulator>();
		Transform container = Obj("ClockContainer", Obj("Clock").transform).transform;
		ClockScaleRegulator csr = Obj("ClockScaler", container).AddComponent<ClockScaleRegulator>();
		csr.AnimationDuration = 0.2f;
		Transform holder = Obj("ClockHolder", csr.transform).transform;
		SettingsManager_Scene sms = Obj("SettingsManager_Scene").AddComponent<SettingsManager_Scene>();
		sms.Background = Obj("Background", sms.transform).AddComponent<SpriteRenderer>();
		SettingsManager_Layout sml = Obj("SettingsManager_Layout").AddComponent<SettingsManager_Layout>();
		sml.ScrollingModule = scrolling;
		sml.ClockContainer = container;
		sml.OffsetMax = new Vector2(300f, 500f);
		sml.ScaleMin = 0.5f;
		sml.ScaleMax = 2f;
		ClockManager cm = Obj("ClockManager").AddComponent<ClockManager>();
		cm.ClockHolder = holder;

		// Managers.
		PersistenceManager pm = Obj("PersistenceManager").AddComponent<PersistenceManager>();
		PerformanceManager perfm = Obj("PerformanceManager").AddComponent<PerformanceManager>();
		Obj("ThemeManager").AddComponent<ThemeManager>();
		Obj("SceneThemeManager").AddComponent<SceneThemeManager>();
		BillingManager bm = Obj("BillingManager").AddComponent<BillingManager>();
		AdManager am = Obj("AdManager").AddComponent<AdManager>();
		GameObject relay = Obj("AndroidRelay");
		SettingsActivityListenner sal = relay.AddComponent<SettingsActivityListenner>();
		relay.AddComponent<AndroidRelay>().SAC = sal;
		sal.AM = am;
		sal.PM = pm;
		OrientationManager om = Obj("OrientationManager").AddComponent<OrientationManager>();
		GiraffeUIManager gui = Obj("GiraffeUIManager").AddComponent<GiraffeUIManager>();
		gui.S_UITransition = gui.gameObject.AddComponent<UITransition>();
		gui.AM = am;

		// The canvas: the menus under UI (all inactive), the load lock and the house ad over them.
		RectTransform canvas = UI("Canvas", null);
		canvas.gameObject.AddComponent<CanvasScaler>();
		canvas.gameObject.AddComponent<MenuScaleRegulator>();
		ui = UI("UI", canvas);
		gui.GOUI = ui.gameObject;

		RectTransform main = Menu("MenuMain", true);
		MenuMain mm = main.gameObject.AddComponent<MenuMain>();
		Button adOrPreview = Btn(main, "AdOrPreview", mm.ClickAdOrPreview);
		mm.T_AdAndPreview = Txt(adOrPreview, "Text", "Full version");
		mm.GOAdText = Txt(adOrPreview, "AdText", "Ads keep this app free").gameObject;
		mm.GOEye = Img(adOrPreview, "Eye", false).gameObject;
		Btn(main, "Gallery", mm.ClickClockGallery);
		Btn(main, "Studio", mm.ClickClockStudio);
		Btn(main, "Layout", mm.ClickLayout);
		Btn(main, "Scene", mm.ClickSceneStudio);
		Btn(main, "Performance", mm.ClickPerformance);
		Btn(main, "Exit", mm.ClickExit);

		RectTransform perf = Menu("MenuPerformance", true);
		MenuPerformance mp = perf.gameObject.AddComponent<MenuPerformance>();
		mp.SQuality = Sld(perf, "Quality", mp.OnValueChangedQuality);
		mp.SAA = Sld(perf, "AntiAliasing", mp.OnValueChangedAA);
		mp.PM = perfm;
		mp.RTMenuMain = main;
		mm.RTPerformance = perf;
		Btn(perf, "Apply", mp.ClickApply);
		Btn(perf, "Revert", mp.ClickRevert);

		// Clock gallery: clock pane and theme pane on a pane that flips, apply/revert, preview.
		RectTransform gal = Menu("MenuClockGallery", true);
		MenuClockGallery g = gal.gameObject.AddComponent<MenuClockGallery>();
		g.AnimTime = 0.2f;
		g.CSelected = CSel;
		g.CUnselected = CUnsel;
		g.RegularPane = UI("RegularPane", gal);
		g.RTRotateablePane = UI("RotateablePane", g.RegularPane);
		RectTransform cp = g.RTClockPane = UI("ClockPane", g.RTRotateablePane);
		g.ClockImage = Img(cp, "ClockImage");
		g.ClockTitle = Txt(cp, "ClockTitle", "");
		g.B_Prev = Btn(cp, "Prev", g.ClickPrevious);
		g.B_Next = Btn(cp, "Next", g.ClickNext);
		g.B_Owned = Btn(cp, "Owned", g.ClickOwned);
		g.B_Shop = Btn(cp, "Shop", g.ClickShop);
		g.GOTheme = Btn(cp, "Themes", g.ClickThemeIndicator).gameObject;
		g.GOBuy = UI("BuyGroup", cp).gameObject;
		g.TBuy = Txt(g.GOBuy.transform, "Price", "");
		Btn(g.GOBuy.transform, "Buy", g.ClickBuy);
		g.GOStore = Btn(cp, "Store", bm.ClickBuyProVersion).gameObject;
		RectTransform tp = g.RTThemePane = UI("ThemePane", g.RTRotateablePane, false);
		g.ThemeTitle = Txt(tp, "ThemeTitle", "");
		g.B_ThemeCat_Stock = Btn(tp, "StockThemes", g.ClickThemeCatStock);
		g.B_ThemeCat_Import = Btn(tp, "CustomThemes", g.ClickThemeCatCustom);
		g.B_DeleteMode = Btn(tp, "DeleteMode", g.ClickDeleteMode, false);
		g.IDeleteMode = g.B_DeleteMode.image;
		Toggle[] tl, ts;
		g.TGLayout = Group(tp, "TGLayout", out tl, "Default", "Current", "Theme");
		g.TGScene = Group(tp, "TGScene", out ts, "Default", "Current", "Theme");
		g.TLayoutDefault = tl[0];
		g.TLayoutCurrent = tl[1];
		g.TLayoutTheme = tl[2];
		g.TSceneDefault = ts[0];
		g.TSceneCurrent = ts[1];
		g.TSceneTheme = ts[2];
		g.RTListParentPort = UI("List", Stretch(UI("Scroll", tp)));
		g.BPrototype = Proto(gal, "ThemePrototype", false, true);
		g.RTFreeBlocker = UI("FreeBlocker", tp, false);
		g.RT_B_BackToClocks = RT(Btn(tp, "BackToClocks", g.BackToClocks));
		RectTransform std = g.RTApplyRevertStandard = UI("ApplyRevert", g.RegularPane);
		g.B_Apply = Btn(std, "Apply", g.ClickApply);
		Btn(std, "Revert", g.ClickRevert);
		Btn(std, "Preview", g.ClickPreview);
		g.RTApplyRevertThemeOnly = UI("ApplyRevertThemeOnly", g.RegularPane, false);
		Btn(g.RTApplyRevertThemeOnly, "Apply", g.ClickApplyThemeOnly);
		Btn(g.RTApplyRevertThemeOnly, "Revert", g.ClickRevertThemeOnly);
		g.PreviewPane = UI("PreviewPane", gal, false);
		Btn(g.PreviewPane, "PreviewWindow", g.ClickPreviewWindow);
		Adapter(gal, g);

		RectTransform studio = Menu("MenuClockStudio", true);
		MenuClockStudio mcs = studio.gameObject.AddComponent<MenuClockStudio>();
		Btn(studio, "Painter", mcs.ClickPainter);
		Btn(studio, "Styler", mcs.ClickStyler);
		Btn(studio, "Save", mcs.ClickSave);
		Btn(studio, "Load", mcs.ClickLoad);
		Btn(studio, "Back", mcs.ClickBack);

		// Painter: list, cover and tools for portrait and landscape, the colour picker.
		RectTransform paint = Menu("MenuStudioPainter", false);
		MenuStudioPainter p = paint.gameObject.AddComponent<MenuStudioPainter>();
		GiraffeSimpleColorReceiver receiver = paint.gameObject.AddComponent<GiraffeSimpleColorReceiver>();
		p.CNotSelected = CUnsel;
		p.CPartialSelected = CPart;
		p.CTotalSelected = CSel;
		p.RegularPane = UI("RegularPane", paint);
		p.PreviewPane = UI("PreviewPane", paint, false);
		Btn(p.PreviewPane, "PreviewWindow", p.ClickPreviewWindow);
		RectTransform[] pd = Dual(paint, p.RegularPane);
		Side pp = MakeSide(pd[0], p.ClickBrush, p.ClickBolt, p.ClickEyeDrop, null);
		Side pl = MakeSide(pd[1], p.ClickBrush, p.ClickBolt, p.ClickEyeDrop, null);
		p.RTListParentPort = pp.List;
		p.RTListParentLand = pl.List;
		p.RTCoverPort = pp.Cover;
		p.RTCoverLand = pl.Cover;
		p.BBrushP = pp.Brush;
		p.BBoltP = pp.Bolt;
		p.BEyedropP = pp.Eyedrop;
		p.BBrushL = pl.Brush;
		p.BBoltL = pl.Bolt;
		p.BEyedropL = pl.Eyedrop;
		p.BPrototypeA = Proto(paint, "FaceItem", true, false);
		p.BPrototypeB = Proto(p.BPrototypeA.transform.parent, "GroupItem", true, false);
		p.BPrototypeC = Proto(p.BPrototypeA.transform.parent, "PartItem", true, false);
		GiraffeSimpleColorPickerController picker = UI("ColorPicker", p.RegularPane).gameObject.AddComponent<GiraffeSimpleColorPickerController>();
		picker.Receiver = receiver;
		picker.IPreview = Img(picker, "Preview");
		p.PainterController = picker;
		Btn(p.RegularPane, "Apply", p.ClickApply);
		Btn(p.RegularPane, "Revert", p.ClickRevert);
		Btn(p.RegularPane, "Preview", p.ClickPreview);
		Adapter(paint, p);

		// Styler: as the painter, with style buttons, glow levels and shadows for each side.
		RectTransform style = Menu("MenuStudioStyler", false);
		MenuStudioStyler st = style.gameObject.AddComponent<MenuStudioStyler>();
		st.CNotSelected = CUnsel;
		st.CPartialSelected = CPart;
		st.CTotalSelected = CSel;
		st.RegularPane = UI("RegularPane", style);
		st.PreviewPane = UI("PreviewPane", style, false);
		Btn(st.PreviewPane, "PreviewWindow", st.ClickPreviewWindow);
		RectTransform[] sd = Dual(style, st.RegularPane);
		Side sp = MakeSide(sd[0], st.ClickBrush, st.ClickBolt, st.ClickEyeDrop, st);
		Side sl = MakeSide(sd[1], st.ClickBrush, st.ClickBolt, st.ClickEyeDrop, st);
		st.RTListParentPort = sp.List;
		st.RTListParentLand = sl.List;
		st.RTCoverPort = sp.Cover;
		st.RTCoverLand = sl.Cover;
		st.BBrushP = sp.Brush;
		st.BBoltP = sp.Bolt;
		st.BEyedropP = sp.Eyedrop;
		st.BBrushL = sl.Brush;
		st.BBoltL = sl.Bolt;
		st.BEyedropL = sl.Eyedrop;
		st.BStyleSolidP = sp.Solid;
		st.BStyleShadeP = sp.Shade;
		st.BStyleGhostP = sp.Ghost;
		st.BStyleSolidL = sl.Solid;
		st.BStyleShadeL = sl.Shade;
		st.BStyleGhostL = sl.Ghost;
		st.RTStyleContentP = sp.Style;
		st.RTStyleContentL = sl.Style;
		st.RTShadowsP = sp.Shadows;
		st.RTShadowsL = sl.Shadows;
		st.ToShadowP = sp.Shadow;
		st.ToShadowL = sl.Shadow;
		st.ToGrGlowP = sp.Glow;
		st.ToGrGlowL = sl.Glow;
		st.ToGlowBrightP = sp.Glows[0];
		st.ToGlowBrighterP = sp.Glows[1];
		st.ToGlowNeonP = sp.Glows[2];
		st.ToGlowBrightL = sl.Glows[0];
		st.ToGlowBrighterL = sl.Glows[1];
		st.ToGlowNeonL = sl.Glows[2];
		st.BPrototypeA = Proto(style, "FaceItem", false, false);
		st.BPrototypeB = Proto(st.BPrototypeA.transform.parent, "GroupItem", false, false);
		st.BPrototypeC = Proto(st.BPrototypeA.transform.parent, "PartItem", false, false);
		Btn(st.RegularPane, "Apply", st.ClickApply);
		Btn(st.RegularPane, "Revert", st.ClickRevert);
		Btn(st.RegularPane, "Preview", st.ClickPreview);
		Adapter(style, st);

		RectTransform save = Menu("MenuSave", false);
		MenuSave ms = save.gameObject.AddComponent<MenuSave>();
		ms.AnimTime = 0.2f;
		ms.CSelected = CSel;
		ms.CUnselected = CUnsel;
		RectTransform[] sv = SaveParts(save, ms.ClickSave, ms.ClickCancel, ms.ClickConfirm, ms.HideSaveConfirmationMenu, out ms.BPrototype, out ms.TConfimrationName);
		ms.RTMainGroup = sv[0];
		ms.RTListParentPort = sv[1];
		ms.RTListParentLand = sv[2];
		ms.RTConfirmationPrompt = sv[3];

		// Layout: offset, zoom and rotation sliders (0..1) with their reset buttons.
		RectTransform lay = Menu("MenuSettingsLayout", true);
		MenuSettingsLayout ml = lay.gameObject.AddComponent<MenuSettingsLayout>();
		ml.AnimTime = 0.2f;
		ml.PersMan = pm;
		ml.S_OffsetX = Sld(lay, "OffsetX", ml.ChangeOffsetX);
		ml.S_OffsetY = Sld(lay, "OffsetY", ml.ChangeOffsetY);
		ml.S_Zoom = Sld(lay, "Zoom", ml.ChangeZoom);
		ml.S_Rotation = Sld(lay, "Rotation", ml.ChangeRotation);
		ml.RT_OffsetX = RT(ml.S_OffsetX);
		ml.RT_OffsetY = RT(ml.S_OffsetY);
		ml.RT_OffsetX.anchoredPosition = new Vector2(0f, 100f);
		ml.RT_OffsetY.anchoredPosition = new Vector2(0f, 0f);
		ml.T_OffsetX = Txt(ml.S_OffsetX, "Label", "Offset X");
		ml.T_OffsetY = Txt(ml.S_OffsetY, "Label", "Offset Y");
		Btn(lay, "CenterX", ml.SetOffsetXToZero);
		Btn(lay, "CenterY", ml.SetOffsetYToZero);
		Btn(lay, "ResetZoom", ml.SetZoomToZero);
		Btn(lay, "ResetRotation", ml.SetRotationToZero);
		Btn(lay, "Apply", ml.ClickApply);
		Btn(lay, "Revert", ml.ClickRevert);
		sml.Menu = ml;

		RectTransform full = Menu("MenuFullscreenPreview", false);
		Btn(full, "Back", full.gameObject.AddComponent<MenuFullscreenPreview>().ClickBack);

		RectTransform scene = Menu("MenuSceneStudio", true);
		MenuSceneStudio mss = scene.gameObject.AddComponent<MenuSceneStudio>();
		mss.PersMan = pm;
		mss.CSelected = CSel;
		mss.CUnselected = CUnsel;
		mss.BBgNone = Btn(scene, "BgNone", () => mss.ClickBackground(0));
		mss.BBgImage = Btn(scene, "BgImage", () => mss.ClickBackground(1));
		Btn(scene, "Ambient", mss.ClickAmbient);
		Btn(scene, "SaveScene", mss.ClickSave);
		Btn(scene, "LoadScene", mss.ClickLoad);
		Btn(scene, "Back", mss.ClickBack);

		// Background: stock packs, imported images (six a page), placement and rotation for each orientation, brightness.
		RectTransform bgm = Menu("MenuSceneBackground", true);
		MenuSceneBackground b = bgm.gameObject.AddComponent<MenuSceneBackground>();
		b.PersMan = pm;
		b.CSelected = CSel;
		b.CUnselected = CUnsel;
		RectTransform r = b.RegularPane = UI("RegularPane", bgm);
		b.PreviewPane = UI("PreviewPane", bgm, false);
		Btn(b.PreviewPane, "PreviewWindow", b.ClickPreviewWindow);
		b.BNavStock = Btn(r, "Stock", () => b.ClickMainNavKey(0));
		b.BNavImported = Btn(r, "Imported", () => b.ClickMainNavKey(1));
		b.BNavSpecial = Btn(r, "Special", () => b.ClickMainNavKey(2));
		b.BStockUp = Btn(r, "StockUp", b.ClickBStockUp, false);
		b.RTGroupStock = UI("GroupStock", r);
		b.BMainFeature = Btn(b.RTGroupStock, "Feature", b.ClickStockGroup);
		b.TMainFeature = Txt(b.RTGroupStock, "FeatureTitle", "");
		b.RTGroupImported = UI("GroupImported", r, false);
		Btn(b.RTGroupImported, "Import", b.ClickImportNewImage);
		b.B_DeleteMode = Btn(b.RTGroupImported, "DeleteMode", b.ClickDeleteMode);
		b.I_DeleteMode = b.B_DeleteMode.image;
		b.RTGroupSpecial = UI("GroupSpecial", r, false);
		b.RTGroupSelectable = UI("GroupSelectable", r, false);
		b.BSelectableItems = new Button[6];
		b.IItemImages = new Image[6];
		b.I_DeleteImages = new Image[6];
		for (int i = 0; i < 6; i++)
		{
			b.BSelectableItems[i] = Btn(b.RTGroupSelectable, "Item" + i, null, false);
			b.IItemImages[i] = Img(b.BSelectableItems[i], "Thumb");
			b.I_DeleteImages[i] = Img(b.BSelectableItems[i], "Delete", false);
		}
		b.TNoItemsAvailable = Txt(r, "NoItems", "No images yet", false);
		b.BPrev = Btn(r, "Prev", b.ClickPreviousPage);
		b.BNext = Btn(r, "Next", b.ClickNextPage);
		b.RTDynaStock = UI("DynaStock", r);
		b.GOBuy = UI("BuyGroup", b.RTDynaStock).gameObject;
		b.T_Buy = Txt(b.GOBuy.transform, "Price", "");
		Btn(b.GOBuy.transform, "Buy", b.ClickBuy);
		b.GOStore = Btn(b.RTDynaStock, "Store", bm.ClickBuyProVersion).gameObject;
		b.RTDynaImported = UI("DynaImported", r, false);
		b.RTDynaSpecial = UI("DynaSpecial", r, false);
		RectTransform place = UI("Placement", r), turn = UI("Rotation", r);
		Toggle[] a, c, e, f;
		b.ToGrPlacement_P = Group(place, "P", out a, "Clip", "Fit", "Stretch", "Raw");
		b.ToGrPlacement_L = Group(place, "L", out c, "Clip", "Fit", "Stretch", "Raw");
		b.ToGrRotation_P = Group(turn, "P", out e, "CW0", "CW90", "CW180", "CW270");
		b.ToGrRotation_L = Group(turn, "L", out f, "CW0", "CW90", "CW180", "CW270");
		b.ToPlacement_P_Clip = a[0]; b.ToPlacement_P_Fit = a[1]; b.ToPlacement_P_Stretch = a[2]; b.ToPlacement_P_Raw = a[3];
		b.ToPlacement_L_Clip = c[0]; b.ToPlacement_L_Fit = c[1]; b.ToPlacement_L_Stretch = c[2]; b.ToPlacement_L_Raw = c[3];
		b.ToRotation_P_CW0 = e[0]; b.ToRotation_P_CW90 = e[1]; b.ToRotation_P_CW180 = e[2]; b.ToRotation_P_CW270 = e[3];
		b.ToRotation_L_CW0 = f[0]; b.ToRotation_L_CW90 = f[1]; b.ToRotation_L_CW180 = f[2]; b.ToRotation_L_CW270 = f[3];
		b.Sl_Brightness = Sld(r, "Brightness", b.OnBrightnessValueChanged);
		b.GOApply = UI("ApplyGroup", r).gameObject;
		Btn(b.GOApply.transform, "Apply", b.ClickApply);
		Btn(r, "Revert", b.ClickRevert);
		Btn(r, "Preview", b.ClickPreview);
		Adapter(bgm, b);
		sms.Menu = b;

		RectTransform ssave = Menu("MenuSceneSave", false);
		MenuSceneSave mss2 = ssave.gameObject.AddComponent<MenuSceneSave>();
		mss2.AnimTime = 0.2f;
		mss2.CSelected = CSel;
		mss2.CUnselected = CUnsel;
		sv = SaveParts(ssave, mss2.ClickSave, mss2.ClickCancel, mss2.ClickConfirm, mss2.HideSaveConfirmationMenu, out mss2.BPrototype, out mss2.TConfimrationName);
		mss2.RTMainGroup = sv[0];
		mss2.RTListParentPort = sv[1];
		mss2.RTListParentLand = sv[2];
		mss2.RTConfirmationPrompt = sv[3];

		RectTransform load = Menu("MenuSceneLoad", true);
		MenuSceneLoad msl = load.gameObject.AddComponent<MenuSceneLoad>();
		msl.CSelected = CSel;
		msl.CUnselected = CUnsel;
		msl.RTListParent = UI("List", Stretch(UI("Scroll", load)));
		msl.BPrototype = Proto(load, "ScenePrototype", false, false);
		msl.RTEmptyNotice = RT(Txt(load, "EmptyNotice", "No scene themes yet", false));
		msl.RTFreeBlocker = UI("FreeBlocker", load, false);
		Btn(load, "Apply", msl.ClickApply);
		Btn(load, "Revert", msl.ClickRevert);
		Adapter(load, msl);
		mss.MSceneLoad = msl;

		Menu("MenuSceneAmbient", false).gameObject.AddComponent<MenuSceneAmbient>();
		RectTransform empty = Menu("MenuEmpty", false);

		gui.RTLoadLock = UI("LoadLock", canvas);
		RectTransform ad = UI("HouseAd", canvas, false);
		am.GOHouseAd = ad.gameObject;
		am.GOCountText = UI("Count", ad).gameObject;
		am.TAdTimer = Txt(am.GOCountText.transform, "Timer", "3");
		am.GOEnd = Btn(ad, "EndAd", am.ClickEndHouseAd, false).gameObject;

		gui.MMain = main;
		gui.MClockGallery = gal;
		gui.MClockStudio = studio;
		gui.MStudioPaint = paint;
		gui.MSave = save;
		gui.MLayout = lay;
		gui.MFullscreenPreview = full;
		gui.MSceneStudio = scene;
		gui.MSceneStudioBackground = bgm;
		gui.MSceneSave = ssave;
		gui.MSceneLoad = load;
		gui.MEmpty = empty;
		mcs.MenuPainter = p;
		mcs.MenuStyler = st;
		cm.Studio = mcs;
		cm.Styler = st;
		cm.Painter = p;
		sal.MSave = ms;
		sal.MSceneSave = mss2;
		om.ClockScaleR = csr;
		om.GearR = new GearRotator[0];
		om.RotCorrectors = new LocalRotationCorrector[0];
		om.DualLayoutMenus = views.ToArray();
		om.FineScalers = scalers.ToArray();
		om.rt_centerers = centerers.ToArray();
		om.SVStretchers = stretchers.ToArray();

		if (dev)
		{
			Obj("BitmapSaver").AddComponent<BitmapSaver>();
			Obj("InventoryManager").AddComponent<InventoryManager>();
			DevDebugUtility ddu = Obj("DevDebugUtility").AddComponent<DevDebugUtility>();
			ddu.DebugText = Txt(canvas, "DebugText", "");
			ddu.ClockHolder = holder;
		}
	}

	// A menu under UI, inactive; single-layout menus are centred on the screen.
	RectTransform Menu(string name, bool centred)
	{
		RectTransform m = UI(name, ui, false);
		if (centred)
		{
			centerers.Add(m.gameObject.AddComponent<RectTransformCenterer>());
		}
		return m;
	}

	// Portrait and landscape parts of a menu, switched by its ViewSelector and scaled by TScalers.
	RectTransform[] Dual(RectTransform menu, RectTransform parent)
	{
		RectTransform port = UI("Portrait", parent), land = UI("Landscape", parent, false);
		ViewSelector vs = menu.gameObject.AddComponent<ViewSelector>();
		vs.Portrait = port.gameObject;
		vs.Landscape = land.gameObject;
		vs.TSPort = new TScaler[] { Scaler(port, true) };
		vs.TSLand = new TScaler[] { Scaler(land, false) };
		views.Add(vs);
		return new RectTransform[] { port, land };
	}

	TScaler Scaler(RectTransform t, bool useWidth)
	{
		TScaler ts = t.gameObject.AddComponent<TScaler>();
		ts.TToScale = t;
		ts.ScreenMin = 480f;
		ts.ScreenMax = 1440f;
		ts.ScaleMin = 1f;
		ts.ScaleMax = 1.5f;
		ts.UseWidth = useWidth;
		scalers.Add(ts);
		return ts;
	}

	RectTransform Stretch(RectTransform scroll)
	{
		stretchers.Add(scroll.gameObject.AddComponent<ScrollViewStretcher>());
		return scroll;
	}

	// One side (portrait or landscape) of the painter or the styler.
	class Side
	{
		public RectTransform List, Cover, Style, Shadows;
		public Button Brush, Bolt, Eyedrop, Solid, Shade, Ghost;
		public BetterToggleGroup Glow;
		public Toggle[] Glows;
		public Toggle Shadow;
	}

	static Side MakeSide(RectTransform parent, UnityAction brush, UnityAction bolt, UnityAction eyedrop, MenuStudioStyler styler)
	{
		Side s = new Side();
		s.List = UI("List", parent);
		s.List.sizeDelta = new Vector2(320f, 0f);
		s.Cover = UI("Cover", parent);
		s.Brush = Btn(parent, "Brush", brush);
		s.Bolt = Btn(parent, "Bolt", bolt);
		s.Eyedrop = Btn(parent, "Eyedrop", eyedrop);
		if (styler != null)
		{
			s.Style = UI("Style", parent);
			s.Solid = Btn(s.Style, "Solid", () => styler.ClickStyle(0));
			s.Shade = Btn(s.Style, "Shade", () => styler.ClickStyle(1));
			s.Ghost = Btn(s.Style, "Ghost", () => styler.ClickStyle(2));
			s.Glow = Group(s.Style, "Glow", out s.Glows, "Bright", "Brighter", "Neon");
			s.Shadows = UI("Shadows", s.Style);
			s.Shadow = Tog(s.Shadows, "Shadow", styler.ToggleShadows);
		}
		return s;
	}

	// The clock and scene save menus: lists for both orientations, the confirmation prompt.
	RectTransform[] SaveParts(RectTransform menu, UnityAction save, UnityAction cancel, UnityAction confirm, UnityAction no, out GameObject proto, out Text name)
	{
		RectTransform main = UI("MainGroup", menu);
		RectTransform[] sides = Dual(menu, main);
		proto = Proto(main, "SavePrototype", false, false);
		Btn(main, "Save", save);
		Btn(main, "Cancel", cancel);
		RectTransform prompt = UI("ConfirmationPrompt", menu, false);
		name = Txt(prompt, "Name", "");
		Btn(prompt, "Confirm", confirm);
		Btn(prompt, "No", no);
		return new RectTransform[] { main, UI("List", sides[0]), UI("List", sides[1]), prompt };
	}

	// A list item prototype: Button + Image, a child Text, and the painter's swatch or the gallery's delete image. It is
	// active under an inactive "Prototypes" holder of its menu (the scripts read its copy's Text before activating it).
	static GameObject Proto(Transform menu, string name, bool swatch, bool deleteImage)
	{
		Transform holder = menu.name == "Prototypes" ? menu : UI("Prototypes", menu, false);
		Button b = Btn(holder, name, null);
		Txt(b, "Text", name);
		if (swatch)
		{
			Image s = Img(b, "Swatch");
			s.gameObject.AddComponent<ImageContainer>().Contents = s;
		}
		if (deleteImage)
		{
			b.gameObject.AddComponent<ReferenceUtility>().image = Img(b, "Delete");
		}
		return b.gameObject;
	}

	static void Adapter(RectTransform menu, MonoBehaviour m)
	{
		menu.gameObject.AddComponent<SpecialVisibilityAdapter>().Menu = m;
	}

	static BetterToggleGroup Group(Transform parent, string name, out Toggle[] toggles, params string[] names)
	{
		RectTransform g = UI(name, parent);
		toggles = names.Select(n => Tog(g, n, null)).ToArray();
		toggles[0].isOn = true;
		return g.gameObject.AddComponent<BetterToggleGroup>();
	}

	static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	static RectTransform UI(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.SetActive(active);
		return go.GetComponent<RectTransform>();
	}

	static RectTransform RT(Component c)
	{
		return c.GetComponent<RectTransform>();
	}

	static Text Txt(Component parent, string name, string text, bool active = true)
	{
		Text t = UI(name, parent.transform, active).gameObject.AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Img(Component parent, string name, bool active = true)
	{
		return UI(name, parent.transform, active).gameObject.AddComponent<Image>();
	}

	static Button Btn(Component parent, string name, UnityAction click, bool active = true)
	{
		Image image = Img(parent, name, active);
		Button b = image.gameObject.AddComponent<Button>();
		if (click != null)
		{
			b.onClick.AddListener(click);
		}
		return b;
	}

	static Toggle Tog(Component parent, string name, UnityAction<bool> change)
	{
		Toggle t = UI(name, parent.transform).gameObject.AddComponent<Toggle>();
		if (change != null)
		{
			t.onValueChanged.AddListener(change);
		}
		return t;
	}

	static Slider Sld(Component parent, string name, UnityAction<float> change)
	{
		Slider s = UI(name, parent.transform).gameObject.AddComponent<Slider>();
		s.onValueChanged.AddListener(change);
		return s;
	}
}
