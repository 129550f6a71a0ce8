/*
 * A parsed XML tree stored as nested hashtables, with repeated elements held in lists and
 * addressed by paths separated with '>'.
 */
using System.Collections;

public class XMLNode : Hashtable {

	public XMLNodeList GetNodeList(string path) {
		return GetObject(path) as XMLNodeList;
	}

	public XMLNode GetNode(string path) {
		return GetObject(path) as XMLNode;
	}

	public string GetValue(string path) {
		return GetObject(path) as string;
	}

	/// <summary>
	/// Only lists descend: a segment that names a list switches to list mode, and the next segment
	/// is an index, so "item&gt;2&gt;name" reads name from the third item. Any other value is
	/// returned at once. A missing key yields null, and a non-numeric index makes int.Parse throw.
	/// </summary>
	private object GetObject(string path) {
		string[] parts = path.Split('>');
		XMLNode currentNode = this;
		XMLNodeList currentList = null;
		bool listMode = false;

		for (int i = 0; i < parts.Length; i++) {
			if (listMode) {
				currentNode = (XMLNode)currentList[int.Parse(parts[i])];
				listMode = false;
			} else {
				object value = currentNode[parts[i]];
				if (value is ArrayList) {
					currentList = (XMLNodeList)value;
					listMode = true;
				} else {
					return value;
				}
			}
		}

		if (listMode) {
			return currentList;
		}
		return currentNode;
	}
}

public class XMLNodeList : ArrayList {

	/// <summary>
	/// Takes the last item; on an empty list the index -1 throws.
	/// </summary>
	public XMLNode Pop() {
		XMLNode item = (XMLNode)this[Count - 1];
		Remove(item);
		return item;
	}

	public int Push(XMLNode item) {
		Add(item);
		return Count;
	}
}
