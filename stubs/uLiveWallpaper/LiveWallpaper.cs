// Stand-in for the uLiveWallpaper asset (LostPolygon): the custom events the Android side sends to the scripts.
// The host raises them for its `event` command; the Android stand-in raises its answers.
using System;
using UnityEngine;

namespace LostPolygon.uLiveWallpaper
{
	public static class LiveWallpaper
	{
		public static event Action<string, string> CustomEventReceived;

		public static void SendCustomEvent(string eventName, string eventData)
		{
			Action<string, string> handlers = CustomEventReceived;
			if (handlers != null) handlers(eventName, eventData);
		}

		internal static void ClearHandlers()
		{
			CustomEventReceived = null;
		}
	}

	// The scroll emulation of uLiveWallpaper; SettingsManager_Layout only holds a field of this type.
	public class DefaultWallpaperOffsetEmulator : MonoBehaviour { }
}

namespace LostPolygon.uLiveWallpaper.Runtime.Android
{
	// MenuStudioPainter imports this namespace and uses nothing of it; the asset's Android glue lives here.
	public static class LiveWallpaperAndroid { }
}
