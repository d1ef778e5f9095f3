/*
 * Tracks which target indices were hit recently so a repeating hit skips them until their cool
 * time ends. AddHit records an index with a cool time, CanHit reports whether the index is absent,
 * and UpdateCoolTime subtracts the frame's Time.deltaTime and drops expired or null entries, so it
 * belongs once per frame. The list is created on first use and Clear empties it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RepeatHit
{
    private class Target
    {
        public float coolTime;
        public int index;
    }

    private List<Target> _targets = null;

    public bool CanHit(int index)
    {
        if (_targets == null)
        {
            _targets = new List<Target>();
        }

        // AddHit does not check for repeats, so an index added twice stays blocked until both
        // entries expire.
        return !_targets.Any(a => a.index == index);
    }

    public void AddHit(int index, float coolTime)
    {
        if (_targets == null)
        {
            _targets = new List<Target>();
        }

        Target target = new Target();
        target.coolTime = coolTime;
        target.index = index;
        _targets.Add(target);
    }

    public void UpdateCoolTime()
    {
        if (_targets == null)
        {
            _targets = new List<Target>();
        }

        // Walks backward so RemoveAt does not shift entries that are still to be visited.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            Target target = _targets[i];
            if (target != null)
            {
                target.coolTime -= Time.deltaTime;

                // Example: 0.5 with frames of 0.2 leaves 0.3, then 0.1, then -0.1, so it is
                // removed on the third update; a cool time of 0 lasts one update.
                if (target.coolTime <= 0)
                {
                    _targets.RemoveAt(i);
                }
            }
            else
            {
                _targets.RemoveAt(i);
            }
        }
    }

    public void Clear()
    {
        if (_targets != null)
        {
            _targets.Clear();
        }
    }
}
