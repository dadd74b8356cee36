/*
 * A serializable progress mode with explicit values: Speed is 0 and Step is 1.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum ProgressType
{
	Speed = 0,
	Step = 1
}
