// Stand-in for the Cinema Director plug-in: SendMessageEvent, an actor event that sends a message
// (the method's name) to the scripts of its actor, as GameObject.SendMessage does.
using UnityEngine;

namespace CinemaDirector
{
    public class SendMessageEvent : CinemaActorEvent
    {
        public string MethodName;

        public override void Trigger(GameObject actor)
        {
            actor.SendMessage(MethodName, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
