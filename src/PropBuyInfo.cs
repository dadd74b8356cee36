/*
 * Holds a prop purchase's id, type and return Type; DebugLog formats all three on one bracketed
 * line.
 */
using UnityEngine;
using System;
using QuabeRex;

public class PropBuyInfo
{
    public int id;
    public int type;
    public Type backType;
    public PropBuyInfo(int id_, int type_, Type backType_)
    {
        id = id_;
        type = type_;
        backType = backType_;
    }

    public string DebugLog()
    {
        return string.Format("[PropBuyInfo][{0},{1},{2}]", id, type, backType);
    }
}
