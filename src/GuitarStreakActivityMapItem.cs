/*
 * Map object of the guitar streak activity that holds a serialized guitar NPC and forwards
 * level-success notifications to it; Instance holds the last awakened copy and is cleared on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

using QuabeRex;



public class GuitarStreakActivityMapItem : ActivityMapBaseController
{
    [SerializeField]
    private GuitarNPCController guitarNPC;

    public static GuitarStreakActivityMapItem Instance { get; private set; }

    #region Monobehaviour Life


    protected override void Awake ()
    {
        base.Awake ();
        Instance = this;
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instance = null;
    }

    #endregion Monobehaviour Life
    
    
    public void PlayLevelSucceedAnim() {
        if (guitarNPC != null) {
            guitarNPC.PlayLevelSucceedAnim();
        }
    }
}
