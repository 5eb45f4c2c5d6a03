using System;
using System.Reflection;
using UnityEngine;

//sendmouseevents component makes iOS execute UIWindow mouse events which may cause some svisible delay lags and crashes inside UIWindow so we need to repalce it
public class MouseEventSupressor : MonoBehaviour
{
    private Action SetMouseMoved;
    
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Reflection throws if the engine's SendMouseEvents type, its SetMouseMoved method or
        // m_CurrentHit field cannot be found.
        Assembly assembly = typeof(MonoBehaviour).Assembly;
        Type type = assembly.GetType("UnityEngine.SendMouseEvents");
        MethodInfo methodInfo = type.GetMethod("SetMouseMoved", BindingFlags.NonPublic | BindingFlags.Static);
        SetMouseMoved = (Action) Delegate.CreateDelegate(typeof(Action), methodInfo);
        SetMouseMoved();

        FieldInfo currentHit = type.GetField("m_CurrentHit", BindingFlags.NonPublic | BindingFlags.Static);
        // The empty array is built from the field's own element type so SetValue accepts it.
        currentHit.SetValue(null, Array.CreateInstance(currentHit.FieldType.GetElementType(), 0));
    }

    private void Update()
    {
        SetMouseMoved();
    }
}
