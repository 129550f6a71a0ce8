/*
 * A sub-screen that, on Awake, links to the nearest CanvasInterface on its parent or above it,
 * never to itself.
 */
using UnityEngine;

namespace Modules.UISystem
{
    public abstract class SubCanvasInterface : CanvasInterface
    {
        [HideInInspector]
        public CanvasInterface parentInterface;

        private void Awake()
        {
            parentInterface = transform.parent.gameObject.GetComponentInParent <CanvasInterface>();
        }
    }
}
