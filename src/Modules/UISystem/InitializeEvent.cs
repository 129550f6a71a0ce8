/*
 * Serializable parameterless UnityEvent raised after each CanvasInterface Initialize.
 */
using System;
using UnityEngine;

namespace Modules.UISystem
{
    [Serializable]
    public class InitializeEvent : UnityEngine.Events.UnityEvent
    {

    }	
}
