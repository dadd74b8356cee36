using UnityEngine;

/// <summary>
/// A UI object that UIManager keeps one instance of per type: the holder it lives in and whether
/// it survives scene changes (global) or is dropped with the scene's UI.
/// </summary>
public interface UICacheInfo
{
    UIHolderType HolderType();

    bool GlobalCache();

    GameObject CacheGameObject();
}
