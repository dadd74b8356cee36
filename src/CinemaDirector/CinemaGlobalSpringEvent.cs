using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// A cutscene event that holds the cutscene: triggering it pauses the cutscene and runs
    /// OnTrigger; the cutscene goes on only when the event calls End (for example when the panel it
    /// opened has closed). A skip that passes a held event ends it; stopping the cutscene ends it
    /// without resuming.
    /// </summary>
    public abstract class CinemaGlobalSpringEvent : CinemaGlobalEvent
    {
        private bool _isHolding = false;

        /// <summary>
        /// Whether a trigger takes effect now.
        /// </summary>
        protected virtual bool CanTrigger
        {
            get { return Application.isPlaying; }
        }

        protected abstract void OnTrigger();

        protected abstract void OnEnd();

        protected abstract void OnReverse();

        public override void Trigger()
        {
            if (!CanTrigger)
            {
                return;
            }
            _isHolding = true;
            Cutscene.Pause();
            OnTrigger();
        }

        /// <summary>
        /// Ends the held event and lets the cutscene go on. Calls after the first do nothing.
        /// </summary>
        public void End()
        {
            if (!_isHolding)
            {
                return;
            }
            _isHolding = false;
            OnEnd();
            Cutscene cutscene = Cutscene;
            if (cutscene != null)
            {
                cutscene.Resume();
            }
        }

        public override void Reverse()
        {
            _isHolding = false;
            OnReverse();
        }

        public override void Skip()
        {
            base.Skip();
            End();
        }

        public override void Stop()
        {
            base.Stop();
            if (_isHolding)
            {
                _isHolding = false;
                OnEnd();
            }
        }
    }
}
