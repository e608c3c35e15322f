// Stand-in for the Advanced Inspector editor plugin: its attributes and types are inspector metadata only.
using System;

namespace AdvancedInspector
{
	public enum InspectorLevel { Basic = 0, Advanced = 1 }
	public enum HelpType { Info = 1, Error = 3 }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class AdvancedInspectorAttribute : Attribute
	{
		/// <summary>
		/// Each attribute constructor in this stub drops its arguments, so reflection reads no
		/// level, group name, message or range back from them, unlike the plugin's attributes,
		/// which keep them.
		/// </summary>
		public AdvancedInspectorAttribute() { }
		public AdvancedInspectorAttribute(bool inspectDefaultItems) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
	public class InspectAttribute : Attribute
	{
		public InspectAttribute() { }
		public InspectAttribute(string methodName) { }
		public InspectAttribute(InspectorLevel level) { }
	}

	public class ExpandableAttribute : Attribute
	{
		public ExpandableAttribute() { }
		public ExpandableAttribute(bool expandable) { }
		public ExpandableAttribute(bool expanded, bool expandable) { }
		public bool AlwaysExpanded { get; set; }
	}

	public class GroupAttribute : Attribute
	{
		public GroupAttribute(string name) { }
		public GroupAttribute(string name, int priority) { }
		public string Description { get; set; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HelpAttribute : Attribute { public HelpAttribute(HelpType type, string message) { } }
	public class ReadOnlyAttribute : Attribute { }
	public class DisplayAsParentAttribute : Attribute { public DisplayAsParentAttribute(bool displayAsParent) { } }
	public class RangeValueAttribute : Attribute { public RangeValueAttribute(float min, float max) { } }
	public class CollectionAttribute : Attribute { public CollectionAttribute(Type enumType) { } }

	[Serializable]
	public struct RangeFloat
	{
		public float min, max;
		public RangeFloat(float min, float max) { this.min = min; this.max = max; }
	}
}
