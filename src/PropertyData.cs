/*
 * A serializable record naming a property on a MonoBehaviour, with one override slot per
 * PropertyType. isValid checks only that the object and property name are set, not that the type
 * or override matches.
 */
using UnityEngine;

[System.Serializable]
public class PropertyData
{
	#region Public enums
	public enum PropertyType
	{
		ObjectProp,
		IntProp,
		FloatProp,
		StringProp,
		BoolProp
	}
	#endregion
	#region Public vars.
	[SerializeField]
	public MonoBehaviour serializedObject;

	[SerializeField]
	public PropertyType type;
	public string propertyName;

	[SerializeField]
	public Object overrideObject;

	public int overrideInt;
	public float overrideFloat;
	public string overrideString;
	public bool overrideBool;
	#endregion

	public bool isValid()
	{
		return (serializedObject != null && !string.IsNullOrEmpty(propertyName));
	}
}
