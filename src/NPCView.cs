/*
 * Pairs an NPC object with its text label so that both are shown or hidden together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[Serializable]
public class NPCView
{
    public GameObject npc;
    public UITextLanguage text;

    public void SetActive(bool value)
    {
        npc.SetActive(value);
        text.gameObject.SetActive(value);
    }
}
