/*
 * Static bridge to Java: each call builds an AndroidJavaObject for the bridge class and invokes a
 * named static method with no or one string argument. Any exception is swallowed, so a failed call
 * does nothing visible.
 */
using UnityEngine;

public class AndroidRelay : MonoBehaviour
{

    public static AndroidRelay Coms;

    public SettingsActivityListenner SAC;

    void Awake()
    {
        // The first instance becomes Coms and is disabled; any later one destroys its GameObject.
        if(Coms == null)
        {
            Coms = this;
            this.enabled = false;
        }
        else
        {
            Destroy(this.gameObject);
        }

    }


    public static void CallAndroidFunction(string CaseSensitiveName)
    {
        try
        {
            AndroidJavaObject jo = new AndroidJavaObject("com.rensara.lwp.clockstudio.AndroidUnityBridge");
            // The name must match the Java static method exactly, including case.
            jo.CallStatic(CaseSensitiveName);
        }
        catch (System.Exception) { }
    }

    public static void CallAndroidFunction(string CaseSensitiveName, string Message)
    {
        try
        {
            AndroidJavaObject jo = new AndroidJavaObject("com.rensara.lwp.clockstudio.AndroidUnityBridge");
            jo.CallStatic(CaseSensitiveName, Message);
        }
        catch (System.Exception) { }
    }

    public static void PostToast(string Message)
    {
        try
        {
            AndroidJavaObject jo = new AndroidJavaObject("com.rensara.lwp.clockstudio.AndroidUnityBridge");
            jo.CallStatic("RequestToast", Message);
        }
        catch (System.Exception) { }
    }
}
