/*
 * Asks an Android Java plugin class whether the app with the given bundle id is installed. The
 * class is created on the first Check and reused afterwards.
 */
using UnityEngine;

public class IsAppInstalled : MonoBehaviour {

	private static AndroidJavaClass javaClass;

	private static void Init()
	{
		javaClass = new AndroidJavaClass(javaClassPath);
	}

	private static string javaClassPath = "com.syrivex.isappinstalled.UnityPlugin";

	public static bool Check(string bundleId)
	{
		if (javaClass == null)
			Init();

		return javaClass.CallStatic<bool>("isAppInstalled", bundleId);
	}
}
