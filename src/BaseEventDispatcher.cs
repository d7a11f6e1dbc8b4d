/*
 * Keeps an ordered listener list, with a hash set that rejects duplicates, and defers the removal
 * of destroyed Unity components: ValidateListener queues them and RemoveInvalidListeners drops
 * them later, so a loop over ListenersList never changes the list mid-iteration.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseEventDispatcher<T>
{
    public List<T> ListenersList = new List<T>();
    private HashSet<T> listenersHashSet = new HashSet<T>();
    private List<T> removeList = new List<T>();

    public void RegisterListener(T listener)
    {
        if(!listenersHashSet.Contains(listener))
        {
            listenersHashSet.Add(listener);
            ListenersList.Add(listener);
        }
    }

    public void RemoveListener(T listener)
    {
        if(listenersHashSet.Contains(listener))
        {
            listenersHashSet.Remove(listener);
            ListenersList.Remove(listener);
        }
    }

    public bool ValidateListener(T listener)
    {
        if(listener == null) return false;
        
        // Unity's overloaded == makes a destroyed MonoBehaviour equal null even though the
        // reference is not null, which the plain null check above misses.
        if(listener is MonoBehaviour && (listener as MonoBehaviour) == null)
        {
            removeList.Add(listener);
            return false;
        }

        return true;
    }

    public void RemoveInvalidListeners()
    {
        if(removeList.Count == 0) return;
        
        foreach(T item in removeList)
        {
            listenersHashSet.Remove(item);
            ListenersList.Remove(item);
        }
        removeList.Clear();
    }
}
