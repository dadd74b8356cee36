/*
 * Model for a nozzle cell, built from its config, storing its grid cell and facing direction.
 */
using UnityEngine;
using QuabeRex;

public class OutBubbleNozzleModel : ItemModel
{

	public Vector2 direction;

	public OutBubbleNozzleModel(OutBubbleNozzleConfig conf)
	{
		_row = conf.row;
        _col = conf.col;
		this.direction = conf.direction;
		_name = "OutBubbleNozzle:"+_row+"_"+_col;
	}


	public GridPosition targetPos
	{
		get {
			// Direction y is added to the row and x to the column; for example, row 3, col 5
			// facing (1,0) gives row 3, col 6.
			return new GridPosition(_row+(int)direction.y, _col+(int)direction.x);
		}
	}
	public override string ToString ()
	{
		return _name;
	}
}
