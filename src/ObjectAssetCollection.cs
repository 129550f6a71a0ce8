/*
 * Wraps a stored Parse object of class "AssetCollection" as a typed class that groups assets. It
 * carries a price, featured and recommended flags, four thumbnail images, a category and an owning
 * user. Every property maps one server field through the base Get and SetProperty calls. Member
 * assets are kept in a relation rather than an embedded list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

[ParseClassName("AssetCollection")]
public class ObjectAssetCollection : ParseObject
{
	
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
	
	[ParseFieldName("enabled")]
	public bool enabled
	{
		get { return Get<bool>("enabled");  }
		set { SetProperty<bool>(value, "enabled"); }
	}

	/// <summary>
	/// Stored as a double, so a price such as 1.99 is held as a binary fraction and may not compare
	/// exactly after arithmetic.
	/// </summary>
	[ParseFieldName("price")]
	public double price
	{
		get { return Get<double>("price");  }
		set { SetProperty<double>(value, "price"); }
	}

	[ParseFieldName("featured")]
	public bool featured
	{
		get { return Get<bool>("featured");  }
		set { SetProperty<bool>(value, "featured"); }
	}

	[ParseFieldName("recommended")]
	public bool recommended
	{
		get { return Get<bool>("recommended");  }
		set { SetProperty<bool>(value, "recommended"); }
	}

	[ParseFieldName("tags")]
	public IList<string> tags
	{
		get { return Get<IList<string>>("tags"); }
		set { SetProperty<IList<string>>(value, "tags"); }
	}

	/// <summary>
	/// The four thumbnail fields are independent file slots numbered one to four, and none of them
	/// depends on another being set.
	/// </summary>
	[ParseFieldName("marketPlacePictureThumbnail4")]
	public ParseFile marketPlacePictureThumbnail4
	{
		get { return Get<ParseFile>("marketPlacePictureThumbnail4"); }
		set { SetProperty<ParseFile>(value, "marketPlacePictureThumbnail4"); }
	}

	[ParseFieldName("marketPlacePictureThumbnail3")]
	public ParseFile marketPlacePictureThumbnail3
	{
		get { return Get<ParseFile>("marketPlacePictureThumbnail3"); }
		set { SetProperty<ParseFile>(value, "marketPlacePictureThumbnail3"); }
	}
	
	[ParseFieldName("marketPlacePictureThumbnail2")]
	public ParseFile marketPlacePictureThumbnail2
	{
		get { return Get<ParseFile>("marketPlacePictureThumbnail2"); }
		set { SetProperty<ParseFile>(value, "marketPlacePictureThumbnail2"); }
	}

	[ParseFieldName("marketPlacePictureThumbnail1")]
	public ParseFile marketPlacePictureThumbnail1
	{
		get { return Get<ParseFile>("marketPlacePictureThumbnail1"); }
		set { SetProperty<ParseFile>(value, "marketPlacePictureThumbnail1"); }
	}
	
	/// <summary>
	/// The getter asks the base class for a relation object, which is used to add, remove or query
	/// member assets without loading them. The assets themselves live as separate Asset objects.
	/// </summary>
	[ParseFieldName("assetCollection")]
	public ParseRelation<ObjectAsset> assetCollection
	{
		get { return GetRelation<ObjectAsset>("assetCollection"); }
		set { SetProperty<ParseRelation<ObjectAsset>>(value, "assetCollection"); }
	}
	
	/// <summary>
	/// Uses the same category type and field name as ObjectAsset.category.
	/// </summary>
	[ParseFieldName("category")]
	public ObjectAssetCategory category
	{
		get { return Get<ObjectAssetCategory>("category"); }
		set { SetProperty<ObjectAssetCategory>(value, "category"); }
	}
	
	[ParseFieldName("userId")]
	public ParseUser userId
	{
		get { return Get<ParseUser>("userId"); }
		set { SetProperty<ParseUser>(value, "userId"); }
	}
	
	
	
}
