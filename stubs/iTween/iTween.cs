// Stand-in for the iTween animation library: ValueTo tweens a number across frames and reports
// each value and the end by message, as iTween does.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutQuad,
		easeOutExpo,
		easeOutBack
	}

	private Hashtable args;
	private float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>
	/// Moves from "from" to "to" over "time" seconds, calling "onupdate" with each value on
	/// "onupdatetarget" (else the object), then "oncomplete" on "oncompletetarget" (else the object).
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.components.OfType<iTween>().ToList())
		{
			Destroy(tween);
		}
	}

	private void Update()
	{
		float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		elapsed += Time.deltaTime;
		float percent = time <= 0f ? 1f : Mathf.Clamp(elapsed / time, 0f, 1f);
		float from = Convert.ToSingle(args["from"]);
		float to = Convert.ToSingle(args["to"]);
		EaseType ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		if (args.ContainsKey("onupdate"))
		{
			Target("onupdatetarget").SendMessage((string)args["onupdate"], Ease(ease, from, to, percent));
		}
		if (percent >= 1f)
		{
			Destroy(this);
			if (args.ContainsKey("oncomplete"))
			{
				Target("oncompletetarget").SendMessage((string)args["oncomplete"]);
			}
		}
	}

	private GameObject Target(string key)
	{
		return args.ContainsKey(key) ? (GameObject)args[key] : gameObject;
	}

	private static float Ease(EaseType ease, float start, float end, float value)
	{
		end -= start;
		switch (ease)
		{
			case EaseType.easeOutQuad:
				return -end * value * (value - 2f) + start;
			case EaseType.easeOutBack:
				value -= 1f;
				const float overshoot = 1.70158f;
				return end * (value * value * ((overshoot + 1f) * value + overshoot) + 1f) + start;
			case EaseType.easeOutExpo:
				return end * (-(float)Math.Pow(2, -10 * value) + 1f) + start;
			default:
				return end * value + start;
		}
	}
}
