/*
 * Base component for pooled list items, each set up with its placement index and the full data
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.UIExtensions
{

    public abstract class PooledScrollRectElement <T> : MonoBehaviour
    {
        public abstract void Setup(int placement, List <T> allData);
    }
}
