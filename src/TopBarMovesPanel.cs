/*
 * A two-digit move counter built from Spine skeletons for the ones and tens digits. SetMoves jumps
 * straight to a value. StartUpdateMovesAnim queues one ones-step animation for each move gained,
 * and for each 9-to-0 wrap it queues a tens value. OnAnimStart takes one queued tens value when a
 * wrap animation actually starts and plays the tens transition, so the wraps and the queue stay in
 * the same order.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

public class TopBarMovesPanel : MonoBehaviour
{
    [SerializeField]
    SkeletonGraphic onesSpine;
    [SerializeField]
    SkeletonGraphic tensSpine;

    int currentMoves;
    /// <summary>
    /// One entry for each queued "9_0" step, taken in first-in, first-out order.
    /// </summary>
    Queue<int> savedTens;

    void Start()
    {
        onesSpine.AnimationState.Start += OnAnimStart;
        savedTens = new Queue<int>();
    }

    void OnDestroy()
    {
        onesSpine.AnimationState.Start -= OnAnimStart;
    }

    public void SetMoves(int moves)
    {
        if (moves < 0)
        {
            return;
        }

        // For example, 27 gives tens 2 and ones 7. The tens digit is hidden when it is 0.
        int tens = moves / 10;
        int ones = moves % 10;

        onesSpine.AnimationState.SetAnimation(0, ones.ToString(), false);

        tensSpine.gameObject.SetActive(tens != 0);
        tensSpine.AnimationState.SetAnimation(0, tens.ToString(), false);

        currentMoves = moves;
        // The queue is null until Start runs.
        if (savedTens != null)
        {
            savedTens.Clear();
        }
    }

    public void StartUpdateMovesAnim(int actualMoves)
    {
        // Only increases are animated. A gain of zero or less changes nothing, not even
        // currentMoves.
        int diff = actualMoves - currentMoves;
        if (diff <= 0)
        {
            return;
        }

        // check if there are other animations
        bool hasOtherAnimations = onesSpine.AnimationState.GetCurrent(0).Next != null;

        int prevOnes = currentMoves % 10;
        // For example, going from 8 to 11 queues "8_9", "9_0" and "0_1", and enqueues one tens
        // value.
        currentMoves = actualMoves;
        for (int i = 0; i < diff; i++)
        {
            int ones = (prevOnes + 1) % 10;
            string animName = prevOnes + "_" + ones;
            if (animName == "9_0")
            {
                // This enqueues the tens digit of the new total, because currentMoves already
                // holds actualMoves.
                savedTens.Enqueue(currentMoves / 10);
            }

            // The first step replaces the current animation only when nothing is queued after it.
            // Otherwise it is appended so the earlier steps finish first.
            if (i == 0 && !hasOtherAnimations)
            {
                onesSpine.AnimationState.SetAnimation(0, animName, false);
            }
            else
            {
                onesSpine.AnimationState.AddAnimation(0, animName, false, 0f);
            }

            prevOnes = ones;
        }
    }

    private void OnAnimStart(Spine.TrackEntry entry)
    {
        string animName = entry.Animation.name;
        if (animName == "9_0")
        {
            int tens = savedTens.Dequeue();
            string diffStr = tens.ToString();
            // A tens value of 1 plays "x_1", starting from no digit. A value of 3 plays "2_3".
            string prevTensStr = ((tens - 1) == 0) ? "x" : (tens - 1).ToString();
            string tensAnimName = prevTensStr + "_" + diffStr;
            tensSpine.AnimationState.SetAnimation(0, tensAnimName, false);

            // When the tens digit was hidden, the new animation is applied before the object is
            // switched on.
            if (!tensSpine.gameObject.activeSelf)
            {
                tensSpine.Update();
                tensSpine.LateUpdate();
                tensSpine.gameObject.SetActive(true);
            }
        }
    }

}
