/*
 * Typed view of a "World" record: each property reads and writes the server field of the same name
 * through Get and SetProperty.
 */
using UnityEngine;
using System.Collections;
using Parse;

[ParseClassName("World")]
public class ObjectWorld : ParseObject
{
	[ParseFieldName("name")]
	public string name
	{
		get { return Get<string>("name"); }
		set { SetProperty<string>(value, "name"); }
	}

	[ParseFieldName("screenshot")]
	public ParseFile screenshot
	{
		get { return Get<ParseFile>("screenshot"); }
		set { SetProperty<ParseFile>(value, "screenshot"); }
	}

	[ParseFieldName("featured")]
	public bool featured
	{
		get { return Get<bool>("featured"); }
		set { SetProperty<bool>(value, "featured"); }
	}
}
