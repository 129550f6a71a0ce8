/*
 * Lets code that is not a MonoBehaviour run coroutines and queued actions on one scene object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class CoroutineManager : MonoBehaviour
{
    static CoroutineManager instance;

    /// <summary>
    /// Falls back to searching the scene when read before Awake has run; it returns null if no such
    /// object exists.
    /// </summary>
    public static CoroutineManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CoroutineManager>();
            }
            return instance;
        }
    }

    public Queue<Action> queuedActions = new Queue<Action>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Runs at most one queued action per frame, so three queued actions take three frames.
    /// </summary>
    void Update()
    {
        if (queuedActions.Count > 0)
        {
            queuedActions.Dequeue().Invoke();
        }
    }

    public void AddActions(Action action)
    {
        queuedActions.Enqueue(action);
    }

    public void StartCoroutine(IEnumerator coroutine, UnityAction CallBack)
    {
        base.StartCoroutine(StartInternalCoroutine(coroutine, CallBack));
    }

    /// <summary>
    /// Waits for the inner coroutine to complete, then calls the callback once.
    /// </summary>
    IEnumerator StartInternalCoroutine(IEnumerator coroutine, UnityAction CallBack)
    {
        yield return base.StartCoroutine(coroutine);

        CallBack.Invoke();
    }
}
