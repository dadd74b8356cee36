using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An action that can be run on a GameObject. The action itself holds only its settings;
    /// StartAction makes the state that runs it on one target, so one action may run on many targets.
    /// </summary>
    public abstract class MTAction
    {
        protected internal abstract MTActionState StartAction(GameObject target);

        /// <summary>
        /// Runs this action on target through MTActionManager.
        /// </summary>
        public MTActionState RunAction(GameObject target)
        {
            return MTActionManager.Instance.AddAction(this, target);
        }
    }
}
