/*
 * Wraps a stored Parse object of class "Asset" as a typed C# class. Each property reads and writes
 * one named server field through the base Get and SetProperty calls, so a change stays local until
 * the object is saved. Three file properties hold serialized assets, one per platform, and a
 * helper method returns one of them.
 */
using UnityEngine;
using System.Collections;
using Parse;
using System.Collections.Generic;

[ParseClassName("Asset")]
public class ObjectAsset : ParseObject
{	
	/// <summary>
	/// The key passed to Get and SetProperty must match the attribute's field name, or the property
	/// will read one field and write another.
	/// </summary>
	[ParseFieldName("name")]
	public string name
	{
		get { return Get<string>("name");  }
		set { SetProperty<string>(value, "name"); }
	}
	
	[ParseFieldName("description")]
	public string description
	{
		get { return Get<string>("description");  }
		set { SetProperty<string>(value, "description"); }
	}
	
	[ParseFieldName("category")]
	public ObjectAssetCategory category
	{
		get { return Get<ObjectAssetCategory>("category"); }
		set { SetProperty<ObjectAssetCategory>(value, "category"); }
	}
	
	[ParseFieldName("enabled")]
	public bool enabled
	{
		get { return Get<bool>("enabled"); }
		set { SetProperty<bool>(value, "enabled"); }
	}
	
	[ParseFieldName("tags")]
	public IList<string> tags
	{
		get { return Get<IList<string>>("tags"); }
		set { SetProperty<IList<string>>(value, "tags"); }
	}
	
	
	[ParseFieldName("userId")]
	public ParseUser userId
	{
		get { return Get<ParseUser>("userId"); }
		set { SetProperty<ParseUser>(value, "userId"); }
	}
	
	
	// Files
	[ParseFieldName("serializedAssetOSX")]
	public ParseFile serializedAssetOSX
	{
		get { return Get<ParseFile>("serializedAssetOSX"); }
		set { SetProperty<ParseFile>(value, "serializedAssetOSX"); }
	}
	
	[ParseFieldName("serializedAssetWIN")]
	public ParseFile serializedAssetWIN
	{
		get { return Get<ParseFile>("serializedAssetWIN"); }
		set { SetProperty<ParseFile>(value, "serializedAssetWIN"); }
	}
	
	[ParseFieldName("serializedAssetANDROID")]
	public ParseFile serializedAssetANDROID
	{
		get { return Get<ParseFile>("serializedAssetANDROID"); }
		set { SetProperty<ParseFile>(value, "serializedAssetANDROID"); }
	}
	
	/// <summary>
	/// Always returns the Windows file, the same value as serializedAssetWIN, whatever platform the
	/// game runs on.
	/// </summary>
	public ParseFile GetAssetBundleParseFile()
	{
		return Get<ParseFile>("serializedAssetWIN");
	}

}
