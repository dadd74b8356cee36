using System.Collections.Generic;

/// <summary>
/// One running map tutorial: its id and the marked objects the player is guided to. Stop ends it
/// once; the objects are told first, then the manager.
/// </summary>
public class Tutorial
{
    public readonly string id;

    private List<TutorialedObj> _targets;
    private bool _finished;

    public Tutorial(string id, List<TutorialedObj> targets)
    {
        this.id = id;
        _targets = targets;
    }

    public void Begin()
    {
        for (int i = 0; i < _targets.Count; i++)
        {
            if (_targets[i] != null)
            {
                _targets[i].Begin(this);
            }
        }
    }

    public void Stop()
    {
        if (_finished)
        {
            return;
        }
        _finished = true;
        for (int i = 0; i < _targets.Count; i++)
        {
            if (_targets[i] != null)
            {
                _targets[i].End(this);
            }
        }
        TutorialManager.Current.OnTutorialFinished(this);
    }
}
