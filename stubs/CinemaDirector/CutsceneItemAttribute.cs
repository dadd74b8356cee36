// Stand-in for the Cinema Director plug-in: the attribute that files a timeline item under a
// category and a label in the director's item menu, and the kinds of item.
using System;

namespace CinemaDirector
{
    public enum CutsceneItemGenre
    {
        GlobalItem,
        ActorItem,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CutsceneItemAttribute : Attribute
    {
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
        {
        }
    }
}
