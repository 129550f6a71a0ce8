/*
 * Stores screens by string id in two parallel serialized lists, Keys and Values, kept in step by
 * index so Unity can serialize them. Add appends to both lists, SetValue overwrites the slot at
 * the key's index and writes the key into the screen's ui_id, and Remove drops that index from
 * both. Lookup finds a screen by matching its ui_id, not by its position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.UISystem
{
[System.Serializable]
public sealed class CanvasInterfaces
{
    [SerializeField]
    public List<string> Keys = new List<string>();
    [SerializeField] private List<CanvasInterface> Values = new List<CanvasInterface>();

    public bool ContainsKey(string key)
    {
        return Keys.Contains(key);
    }

    public bool ContainsValue(CanvasInterface value)
    {
        return Values.Contains(value);
    }

    /// <summary>
    /// The key must be in Keys, but the result is the first non-null value whose ui_id equals the
    /// key, whatever slot it sits in.
    /// </summary>
    public CanvasInterface GetValueByKey(string key)
    {
        if (Keys.Contains(key))
        {
            foreach (var canvasInterface in Values)
            {
                if (canvasInterface == null || canvasInterface.ui_id != key)
                    continue;
                return canvasInterface;
            }
        }

        return null;
    }

    /// <summary>
    /// A duplicate key is refused with an error log. ui_id is not set here, so GetValueByKey finds
    /// the value only if its ui_id already equals the key.
    /// </summary>
    public void Add(string key, CanvasInterface value)
    {
        if (!Keys.Contains(key))
        {
            Keys.Add(key);
            Values.Add(value);
        }
        else
        {
            Debug.LogError("KEY ALREADY IN DICCTIONARY");
        }
    }

    public void SetValue(string key, CanvasInterface value)
    {
        if (Keys.Contains(key))
        {
            int index = 0;
            foreach (var s in Keys)
            {
                if (s == key)
                    break;
                index++;
            }

            Values[index] = value;
            if (value != null)
            {
                Values[index].ui_id = key;
            }
        }
        else
        {
            Debug.LogError("KEY NOT IN DICCTIONARY");
        }
    }

    public void Remove(string key)
    {
        if (Keys.Contains(key))
        {
            // The value in the key's slot goes with the key, so Values stays in step with Keys.
            int index = Keys.IndexOf(key);
            var canvasInterface = Values[index];
            if (canvasInterface != null && canvasInterface.ui_id == key)
                canvasInterface.ui_id = string.Empty;
            Values.RemoveAt(index);

            Keys.RemoveAt(index);
        }
    }
}
}
