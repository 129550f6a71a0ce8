/*
 * Binds the server class "AssetCategory" to ParseObject, adding no typed fields.
 */
using UnityEngine;
using System.Collections;
using Parse;

[ParseClassName("AssetCategory")]
public class ObjectAssetCategory : ParseObject
{
}
