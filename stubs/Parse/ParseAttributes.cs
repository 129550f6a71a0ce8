// Stand-in for the Parse SDK's mapping attributes: [ParseClassName] names the server class a
// ParseObject subclass reads, [ParseFieldName] names the field a property is stored under.
using System;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ParseFieldNameAttribute : Attribute
	{
		public ParseFieldNameAttribute(string fieldName)
		{
			FieldName = fieldName;
		}

		public string FieldName { get; private set; }
	}
}
