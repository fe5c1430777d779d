// Stand-in for the Unity engine (UnityEngine): inspector and component attributes (metadata only, except RequireComponent).
using System;

namespace UnityEngine
{
	// Ends the widget group of the fields above it (the host lays out placeholders by it).
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	// Instantiate copies private fields marked with it; JsonUtility reads and writes them.
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	// AddComponent adds the required component first when it is missing.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
