/*
 * Pairs a roll count with the RandomGrid output that roll must give.
 */
using UnityEngine;
using QuabeRex;

/// <summary>
/// 指定回ロール設定。
/// </summary>
public class BoardGameActivityForceConfig
{
    public BoardGameActivityForceConfig(int num, string id)
    {
        RollNum = num;
        RandomId = id;
    }

    /// <summary>
    /// ロール回数。
    /// </summary>
    public int RollNum { get; private set; }

    /// <summary>
    /// RandomGridの出力値。
    /// </summary>
    public string RandomId { get; private set; }

    public override string ToString()
    {
        // Returns the concatenated text as is.
        return string.Format("RollNum = " + RollNum + ", RandomId = " + RandomId);
    }
}
