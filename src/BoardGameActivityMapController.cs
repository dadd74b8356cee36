/*
 * The map item for the board game, exposed as the static Current while it exists. The controller
 * checks Current to see whether the map item is ready and destroys it when the activity is outside
 * its window. A click on the item goes to the entry button's OnClick.
 */
using UnityEngine;

/// <summary>
/// ボードゲームのMAPコントローラ。
/// </summary>
public class BoardGameActivityMapController : ActivityMapBaseController
{

	// -------------------------------------------------------------
	// Public method

    public static BoardGameActivityMapController Current
    {
        get
        {
            return _current;
        }
    }

	// -------------------------------------------------------------
	// Private method

	protected override void Awake()
	{
		base.Awake ();
        _current = this;

		EventTriggerListener.Get(gameObject).onClick += OnClicked;
	}

	private void OnClicked(GameObject obj)
	{
		// With no entry button present, the click does nothing.
		if (BoardGameActivityEntry.Instance != null)
		{
			BoardGameActivityEntry.Instance.OnClick();
		}
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy ();
		_current = null;
	}

	static BoardGameActivityMapController _current = null;
}
