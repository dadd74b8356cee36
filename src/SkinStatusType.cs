/*
 * Serializable skin states with explicit values, from Lock at 0 through Current at 3.
 */
using System;

[Serializable]
public enum SkinStatusType
{
    Lock = 0,
    Unlock = 1,
    Own = 2,
    Current = 3
}
