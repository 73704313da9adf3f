// Stand-in for Unity's AndroidJavaObject and for the Android side behind com.rensara.lwp.clockstudio.AndroidUnityBridge.
// Every call is printed as `android: Method(args)`. As a store and licence stand-in it never grants anything:
// StartSignal is answered, on a later frame, with power_overwhelming NO (never pro) and an empty store
// (billing_start_connecting 0, billing_end_connecting 0); BillingPurchase with billing_purchase_response 0 (unpaid);
// IsAdReady with ad_question_response no. Every other call is only printed.
using System;
using LostPolygon.uLiveWallpaper;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void CallStatic(string methodName, params object[] args)
		{
			Console.WriteLine("android: " + methodName + "(" + string.Join(", ", args) + ")");
			switch (methodName)
			{
				case "StartSignal":
					Answer("power_overwhelming", "NO");
					Answer("billing_start_connecting", "0");
					Answer("billing_end_connecting", "0");
					break;
				case "BillingPurchase":
					Answer("billing_purchase_response", "0");
					break;
				case "IsAdReady":
					Answer("ad_question_response", "no");
					break;
			}
		}

		static void Answer(string eventName, string eventData)
		{
			Player.Post(() => LiveWallpaper.SendCustomEvent(eventName, eventData));
		}
	}
}
