/*
 * A serializable platform choice: None at 0 or Facebook at 1.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum PlatformType
{
    None = 0,
    Facebook,          
}   
