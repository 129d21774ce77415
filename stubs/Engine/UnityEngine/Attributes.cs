// Stand-in for the Unity engine: inspector and scripting attributes (no effect here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}

namespace UnityEngine.Scripting
{
	[AttributeUsage(AttributeTargets.All)] public class PreserveAttribute : Attribute { }
}
