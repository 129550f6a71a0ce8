/*
 * A SubCanvasInterface whose Initialize override does nothing and calls no base code.
 */
using UnityEngine;
using Modules.UISystem;

public class UserTopbarPanel : SubCanvasInterface
{
	public override void Initialize()
	{
	}
}
