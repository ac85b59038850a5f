/*
 * Tracks achievement unlock state by id. The abstract base's TryUnlock and TryLock check
 * IsAlreadyUnlocked first, so Unlock and Lock only run when the state would change.
 * EditorAchievement implements the three primitives with an in-memory dictionary and logs each
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Achievement
{
    public abstract bool IsAlreadyUnlocked(string id);

    public abstract void Unlock(string id);

    public abstract void Lock(string id);

    /// <summary>
    /// Unlock is skipped when the id is already unlocked, so calling this twice runs Unlock once.
    /// </summary>
    public void TryUnlock(string id)
    {
        if (IsAlreadyUnlocked(id))
        {
            return;
        }

        Unlock(id);
    }

    public void TryLock(string id)
    {
        if (!IsAlreadyUnlocked(id))
        {
            return;
        }

        Lock(id);
    }
}

public class EditorAchievement : Achievement
{
    /// <summary>
    /// A missing id and an id mapped to false both count as locked. Entries are never removed, only
    /// flipped, so TryLock on an unknown id does nothing.
    /// </summary>
    private Dictionary<string, bool> info;

    public EditorAchievement()
    {
        info = new Dictionary<string, bool>();
    }

    public override bool IsAlreadyUnlocked(string id)
    {
        return info.ContainsKey(id) && info[id];
    }

    public override void Lock(string id)
    {
        if (info.ContainsKey(id))
        {
            info[id] = false;
        }
        else
        {
            info.Add(id, false);
        }

        Debug.Log($"Lock = {id}");
    }

    public override void Unlock(string id)
    {
        if (info.ContainsKey(id))
        {
            info[id] = true;
        }
        else
        {
            info.Add(id, true);
        }

        Debug.Log($"Unlock = {id}");
    }
}
