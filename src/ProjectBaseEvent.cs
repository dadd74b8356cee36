/*
 * Base for scripted project events; Execute does nothing unless overridden.
 */
using UnityEngine;

public class ProjectBaseEvent : MonoBehaviour
{

    public virtual void Execute()
    {

    }
}
