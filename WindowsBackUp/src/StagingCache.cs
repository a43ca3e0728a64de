/*
 * Limits how many task ids are active at once to eight and keeps the rest in a first-in, first-out
 * wait queue, guarding all state with one lock. A waiting set mirrors the queue so duplicate
 * checks don't scan it. Callers enqueue an id and then promote it once it reaches the head.
 * Release frees a slot and moves waiting ids straight to active, and the caller must start the ids
 * it returns. Cancel affects waiting ids only.
 */
using System;
using System.Collections.Generic;

public sealed class StagingCache
{
    private const int maximumParallel = 8;

    private readonly object gate = new object();
    private readonly HashSet<string> activeTaskIds = new HashSet<string>(StringComparer.Ordinal);
    private readonly Queue<string> waitingTaskIds = new Queue<string>();
    /// <summary>
    /// Every path that adds to or removes from waitingTaskIds updates this set too, so membership
    /// checks stay constant-time.
    /// </summary>
    private readonly HashSet<string> waitingTaskSet = new HashSet<string>(StringComparer.Ordinal);

    public int CommittedCount()
    {
        lock (gate)
        {
            return activeTaskIds.Count;
        }
    }

    public int PendingCount()
    {
        lock (gate)
        {
            return waitingTaskIds.Count;
        }
    }

    public bool TryEnqueue(string taskId)
    {
        if (string.IsNullOrWhiteSpace(taskId))
        {
            return false;
        }

        lock (gate)
        {
            // Short-circuit order matters: an active id never reaches Add, so it can't also be
            // recorded as waiting. Add returning false rejects an id that is already queued.
            if (activeTaskIds.Contains(taskId) || !waitingTaskSet.Add(taskId))
            {
                return false;
            }

            waitingTaskIds.Enqueue(taskId);
            return true;
        }
    }

    public bool TryPromote(string taskId)
    {
        if (string.IsNullOrWhiteSpace(taskId))
        {
            return false;
        }

        lock (gate)
        {
            if (activeTaskIds.Contains(taskId))
            {
                return false;
            }

            // Promotion is strictly in order: only the queue head qualifies, and only while fewer
            // than eight are active, so with eight active even the head gets false.
            if (activeTaskIds.Count >= maximumParallel
                || waitingTaskIds.Count == 0
                || !string.Equals(waitingTaskIds.Peek(), taskId, StringComparison.Ordinal))
            {
                return false;
            }

            waitingTaskIds.Dequeue();
            waitingTaskSet.Remove(taskId);
            activeTaskIds.Add(taskId);
            return true;
        }
    }

    public IEnumerable<string> Release(string taskId)
    {
        var activated = new List<string>();
        if (string.IsNullOrWhiteSpace(taskId))
        {
            return activated;
        }

        lock (gate)
        {
            // An id that isn't active returns an empty list and leaves the queue untouched.
            if (!activeTaskIds.Remove(taskId))
            {
                return activated;
            }

            // Example: eight active, three waiting; releasing one frees one slot, so only the
            // oldest waiting id moves and is returned.
            while (activeTaskIds.Count < maximumParallel && waitingTaskIds.Count > 0)
            {
                var readyId = waitingTaskIds.Dequeue();
                waitingTaskSet.Remove(readyId);
                activeTaskIds.Add(readyId);
                activated.Add(readyId);
            }
        }

        return activated;
    }

    public bool TryCancel(string taskId)
    {
        if (string.IsNullOrWhiteSpace(taskId))
        {
            return false;
        }

        lock (gate)
        {
            // Active ids can't be cancelled here and return false; they leave through Release.
            if (!waitingTaskSet.Remove(taskId))
            {
                return false;
            }

            // Queue has no remove-by-value, so it is drained and refilled with the other ids in
            // their original order.
            var retainedWaiting = new Queue<string>();
            while (waitingTaskIds.Count > 0)
            {
                var waitingId = waitingTaskIds.Dequeue();
                if (!string.Equals(waitingId, taskId, StringComparison.Ordinal))
                {
                    retainedWaiting.Enqueue(waitingId);
                }
            }

            while (retainedWaiting.Count > 0)
            {
                waitingTaskIds.Enqueue(retainedWaiting.Dequeue());
            }

            return true;
        }
    }

    public void Clear()
    {
        lock (gate)
        {
            activeTaskIds.Clear();
            waitingTaskIds.Clear();
            waitingTaskSet.Clear();
        }
    }
}
