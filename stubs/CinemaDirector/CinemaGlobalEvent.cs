// Stand-in for the Cinema Director plug-in: CinemaGlobalEvent, a timeline item that fires once,
// for the whole cutscene.
namespace CinemaDirector
{
    public abstract class CinemaGlobalEvent : TimelineItem
    {
        public abstract void Trigger();

        /// <summary>Undoes the event when the cutscene plays back past it.</summary>
        public virtual void Reverse()
        {
        }
    }
}
