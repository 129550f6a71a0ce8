/*
 * Pairs an iTween call taking a GameObject and an argument Hashtable with its arguments;
 * CanvasInterface adds an oncomplete entry and invokes it on the panel.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Modules.UISystem
{
    [Serializable]
    public class ITweenAnimation
    {
        public Action <GameObject, Hashtable> itweenMethod;

        public Hashtable itweenHashTable;

        public ITweenAnimation (Action<GameObject, Hashtable> itweenMethod, Hashtable itweenHashTable)
        {
            this.itweenMethod = itweenMethod;
            this.itweenHashTable = itweenHashTable;
        }
    }
}
