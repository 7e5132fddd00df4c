/*
 * Pools GameObject copies per source prefab so they can be reused instead of destroyed and created
 * again. InstantiatePrefab hands out a cached copy or a new one and records it as active.
 * ReclaimInstance hides that copy and queues it, and the ReclaimLoop coroutine later moves queued
 * copies into the per-prefab cache, or destroys them when the cache is full. A repeating
 * one-second tween ages cached copies and destroys those left idle for 20 ticks. Caches are keyed
 * by the source prefab's instance ID, and DestroyAll destroys every tracked, queued and cached
 * object.
 */
using brivario;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CacheController : DLSingleton<CacheController>
{
    private const string TAG = "CacheController";

    public const int CACHE_TAG_TEXT = 1;

    public const int CACHE_TAG_BULLET = 2;

    public const int CACHE_TAG_GOLD_ANIM = 3;

    /// <summary>
    /// A reclaimed object waiting in reclaimPending_ for ReclaimLoop to move it into the cache or
    /// destroy it.
    /// </summary>
    private class PrefabCache
    {
        public GameObject instance;
        public float wait;
    }
    
    /// <summary>
    /// Record of one object handed out by InstantiatePrefab; ReclaimInstance ignores any object
    /// that has no such record.
    /// </summary>
    private class ActiveInstance
    {
        public GameObject gameObject;
        /// <summary>
        /// Instance ID of the source prefab, not of gameObject; it is the key into prefabCaches_.
        /// </summary>
        public int instanceId;
        public int cacheTag;
    }
    
    private class CacheEntry
    {
        public GameObject gameObject;
        /// <summary>
        /// Count of one-second ticks since the object entered the cache; it starts at 0, and
        /// reaching 20 destroys the object.
        /// </summary>
        public int idleTimer;
    }

    private bool reclaimStarted_;
    /// <summary>
    /// When false, InstantiatePrefab and ReclaimInstance skip pooling and just instantiate or
    /// destroy.
    /// </summary>
    private bool enableCache_ = true;

    private Tween invalidator_;

    private NoOrderArray<PrefabCache> reclaimPending_ = new NoOrderArray<PrefabCache>();
    private NoOrderArray<ActiveInstance> instances_ = new NoOrderArray<ActiveInstance>();
    /// <summary>
    /// Idle, deactivated copies per prefab instance ID, each list capped by GetCacheLimit for the
    /// copy's tag.
    /// </summary>
    private Dictionary<int, NoOrderArray<CacheEntry>> prefabCaches_ = new Dictionary<int, NoOrderArray<CacheEntry>>();

    private void Start()
    {
        // Loops forever, once per second of scaled time because ignoreTimeScale is false, so a
        // cached copy unused for 20 ticks (about 20 seconds at normal speed) is destroyed.
        invalidator_ = DOVirtual.DelayedCall(1, () =>
        {
            foreach (KeyValuePair<int, NoOrderArray<CacheEntry>> pair in prefabCaches_)
            {
                NoOrderArray<CacheEntry> entries = pair.Value;
                int count = entries.Count;
                int i = 0;
                while (i < count)
                {
                    CacheEntry entry = entries[i];
                    entry.idleTimer += 1;
                    if (entry.idleTimer >= 20)
                    {
                        Destroy(entry.gameObject);
                        // RemoveAtIndex moves the last entry into slot i, so i stays put to check
                        // that entry next and count shrinks to match.
                        entries.RemoveAtIndex(i);
                        count--;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }, false).SetLoops(-1);
    }

    /// <summary>
    /// Retrive the prefab that loads from the path Resources/'path' 
    /// 
    /// NOTICE: The caller code should manage the lifecycle of the gameobject that returned.
    /// You need to decide where the instantiated prefab object should be put and to destroy it when
    /// it's no longer use.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public GameObject GetPrefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    /// <summary>
    /// Destroy all instances managed by Cache and empty all caches.
    /// 
    /// NOTICE: We don't manage instance creation statistics. But the creator monitors managed instances and call this func
    /// when it's decided to destroy objects internally. It's safier to let cache to do the destroy as well as the releasing
    /// of all existing caches.
    /// </summary>
    public void DestroyAll()
    {
        int count = reclaimPending_.Count;
        for (int i = 0; i < count; i++)
        {
            Destroy(reclaimPending_[i].instance);
        }
        // Replacing the queue also ends a running ReclaimLoop, which finds the new list empty at
        // its next check.
        if (count > 0)
        {
            reclaimPending_ = new NoOrderArray<PrefabCache>();
        }
        count = instances_.Count;
        for (int i = 0; i < count; i++)
        {
            Destroy(instances_[i].gameObject);
        }
        if (count > 0)
        {
            instances_ = new NoOrderArray<ActiveInstance>();
        }
        foreach (NoOrderArray<CacheEntry> entries in prefabCaches_.Values)
        {
            for (int i = 0, entryCount = entries.Count; i < entryCount; i++)
            {
                Destroy(entries[i].gameObject);
            }
        }
        prefabCaches_ = new Dictionary<int, NoOrderArray<CacheEntry>>();
    }

    public GameObject InstantiatePrefab(GameObject origin, Vector3 position, Quaternion rotation, Transform parent, int cacheTag)
    {
        if (!enableCache_)
        {
            return Object.Instantiate(origin, position, rotation, parent);
        }
        GameObject instance = null;
        // Reuses the entry at index 0; RemoveAtIndex then moves the list's last entry into that
        // slot.
        if (prefabCaches_.TryGetValue(origin.GetInstanceID(), out NoOrderArray<CacheEntry> entries) && entries.Count > 0)
        {
            instance = entries[0].gameObject;
            entries.RemoveAtIndex(0);
        }
        // Unity's null check is also true for a cached object destroyed elsewhere, so such an
        // entry falls through to a fresh Instantiate.
        if (null == instance)
        {
            instance = Instantiate(origin, position, rotation, parent);
        }
        else
        {
            instance.SetActive(true);
            // With a null parent, a reused object keeps the parent it already had. SetParent with
            // false keeps its local values, which the world position and rotation below then
            // override.
            if (null != parent)
            {
                instance.transform.SetParent(parent, false);
            }
            instance.transform.position = position;
            instance.transform.rotation = rotation;
        }
        ActiveInstance ai = new ActiveInstance();
        ai.gameObject = instance;
        ai.instanceId = origin.GetInstanceID();
        ai.cacheTag = cacheTag;
        instances_.Add(ai);
        return instance;
    }

    public void ReclaimInstance(GameObject instance)
    {
        if (!enableCache_)
        {
            Destroy(instance);
            return;
        }
        // An object that was never handed out, or that ReclaimLoop has already cached, has no
        // record and is left as it is.
        ActiveInstance ai = GetActiveInstance(instance);
        if (ai == null)
        {
            return;
        }
        // An object already waiting for ReclaimLoop is queued once only.
        for (int i = 0, count = reclaimPending_.Count; i < count; i++)
        {
            if (reclaimPending_[i].instance == instance)
            {
                return;
            }
        }
        // Cache already full: the object is untracked and destroyed at once. Copies still in the
        // queue don't count here, so ReclaimLoop checks the limit again.
        if (prefabCaches_.TryGetValue(ai.instanceId, out NoOrderArray<CacheEntry> entries) && entries.Count >= GetCacheLimit(ai.cacheTag))
        {
            RemoveInstance(instance);
            Destroy(instance);
            return;
        }
        // The object is hidden at once, although it enters the cache only when ReclaimLoop runs.
        instance.SetActive(false);
        PrefabCache pc = new PrefabCache();
        pc.instance = instance;
        reclaimPending_.Add(pc);
        // Only one ReclaimLoop runs at a time; it clears reclaimStarted_ when the queue is empty.
        if (!reclaimStarted_)
        {
            reclaimStarted_ = true;
            StartCoroutine(ReclaimLoop());
        }
    }

    private int GetCacheLimit(int cacheTag)
    {
        // Tags 1 and 3 keep up to 32 idle copies per prefab, and every other tag keeps 8. For
        // example, a ninth reclaimed bullet of one prefab is destroyed.
        if (CACHE_TAG_TEXT == cacheTag || CACHE_TAG_GOLD_ANIM == cacheTag)
        {
            return 32;
        }
        else
        {
            return 8;
        }
    }

    /// <summary>
    /// Drops the first record whose object is go; used when ReclaimInstance destroys an object
    /// instead of queuing it.
    /// </summary>
    private void RemoveInstance(GameObject go)
    {
        for (int i = 0, count = instances_.Count; i < count; i++)
        {
            if (instances_[i].gameObject == go)
            {
                instances_.RemoveAtIndex(i);
                return;
            }
        }
    }

    /// <summary>
    /// Same as the overload above, but it matches the record reference that ReclaimLoop already
    /// holds.
    /// </summary>
    private void RemoveInstance(ActiveInstance ai)
    {
        for (int i = 0, count = instances_.Count; i < count; i++)
        {
            if (instances_[i] == ai)
            {
                instances_.RemoveAtIndex(i);
                return;
            }
        }
    }

    private ActiveInstance GetActiveInstance(GameObject go)
    {
        for (int i = 0, count = instances_.Count; i < count; i++)
        {
            if (instances_[i].gameObject == go)
            {
                return instances_[i];
            }
        }
        return null;
    }

    private System.Collections.IEnumerator ReclaimLoop()
    {
        // The first pass runs 0.1 s after the loop starts, so objects reclaimed within that window
        // are handled together.
        yield return new WaitForSeconds(0.1f);
        WaitForSeconds delay = new WaitForSeconds(0.1f);
        while (reclaimPending_.Count > 0)
        {
            // i never advances: each step removes index i, and that slot then holds the former
            // last item, so one pass drains the whole queue.
            for (int i = 0; i < reclaimPending_.Count;)
            {
                PrefabCache pc = reclaimPending_[i];
                ActiveInstance ai = GetActiveInstance(pc.instance);
                bool doDestroy = false;
                NoOrderArray<CacheEntry> entries = null;
                // Without a record there is no prefab key to cache under, so the object is
                // destroyed.
                if (ai != null)
                {
                    if (prefabCaches_.TryGetValue(ai.instanceId, out entries))
                    {
                        if (entries.Count >= GetCacheLimit(ai.cacheTag))
                        {
                            doDestroy = true;
                        }
                    }
                    else
                    {
                        // The first copy reclaimed for a prefab creates that prefab's list.
                        entries = new NoOrderArray<CacheEntry>();
                        prefabCaches_.Add(ai.instanceId, entries);
                    }
                    // The record is dropped in both branches, so a cached copy is no longer active
                    // and ReclaimInstance ignores it until InstantiatePrefab hands it out again.
                    RemoveInstance(ai);
                }
                else
                {
                    doDestroy = true;
                }
                if (doDestroy)
                {
                    Destroy(pc.instance);
                }
                else
                {
                    CacheEntry entry = new CacheEntry();
                    entry.gameObject = pc.instance;
                    entry.idleTimer = 0;
                    entries.Add(entry);
                }
                reclaimPending_.RemoveAtIndex(i);
            }
            // Only objects queued during this wait keep the loop going; otherwise it ends and
            // clears the flag.
            yield return delay;
        }
        reclaimStarted_ = false;
    }
}
