/*
 * Abstract base for commands that are started and then ticked with a frame time; a subclass calls
 * Done to finish one.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Actions;

// 命令
public abstract class BaseCommand
{
    public delegate void DoneDelegate(BaseCommand cmd);
    public event DoneDelegate DoneEvent;

    protected bool _isDone = false;
    public bool isDone { get { return _isDone; } }

    public virtual void Start() { }

    public virtual void Update(float deltaTime) { }

    protected virtual void Done()
    {
        // _isDone is set before the event fires, so a handler that reads isDone already sees true;
        // the null check skips notifying when nobody has subscribed.
        _isDone = true;
        if (DoneEvent != null)
            DoneEvent(this);
    }

    public override string ToString()
    {
        return "BaseCommand";
    }
}
