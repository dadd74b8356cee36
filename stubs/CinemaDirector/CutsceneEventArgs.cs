// Stand-in for the Cinema Director plug-in: the arguments of a cutscene's events.
using System;

namespace CinemaDirector
{
    public class CutsceneEventArgs : EventArgs
    {
    }

    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);
}
