/*
 * Draws a debug overlay of numbers on the board cells. Init clones the prototype Text into a
 * row-by-column grid under root, and Update then rewrites each label every frame from the current
 * level's grid model. Each label shows the addition, element and obstacle values, followed by the
 * cell's column and row. Init must run before Update finds a model, because Update indexes the
 * array that Init creates. The grid must also be at least as large as any row and column in the
 * model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 绘制格子上，元素的属性数值
/// </summary>
public class CheatItemCoord : MonoBehaviour
{
    public RectTransform	root;					///< 父级
    public Text				prototype;				///< 原型

    /// <summary>
    /// Labels indexed [row, col], matching model.row and model.col in Update; null until Init runs.
    /// </summary>
    public Text[,] array;

    private void Awake()							
    {
    }

	/// <summary>
    /// 构造行列值
    /// </summary>
	public void Init(float rGap, float cGap, int rCount, int cCount)
    {
        array = new Text[rCount, cCount];

        for (int r = 0; r < rCount; r++)			//< 行
        {
            for (int c = 0; c < cCount; c++)		//< 列
            {
                Text text = Object.Instantiate<Text>(prototype).GetComponent<Text>();				//< 克隆
                text.text = c.ToString() + ":" + r.ToString();										//< 赋值
                RectTransform rectTransform = text.GetComponent<RectTransform>();					//< 设置父级
                rectTransform.SetParent(root);

                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.zero;
                // Anchors at the parent's lower-left corner put cell (r, c) at c*cGap to the right
                // and r*rGap upward; with both gaps at 80, row 2 column 3 sits at (240, 160).
                rectTransform.anchoredPosition3D = new Vector3(c * cGap, r * rGap, -10);

                array[r, c] = text;
            }
        }

        // The prototype is hidden only after the loop, since clones copy its active state and
        // would otherwise start inactive.
        prototype.gameObject.SetActive(false);
    }

	private void Update()
	{
        // A missing level, grid view or model skips the whole frame, so every label keeps its last
        // text.
        if (LevelController.Current == null)
        {
            return;
        }

        if (LevelController.Current.currGridView == null)
        {
            return;
        }

        if (LevelController.Current.currGridView.model == null)
        {
            return;
        }

        ///--- 绘制
        List<List<CellModel>> cells = LevelController.Current.currGridView.model.cells;

        foreach (var row in cells)
        {
            foreach (CellModel model in row)
            {
                // Null cells and shaft cells are skipped and keep whatever text they last had.
                if (model == null)
                {
                    continue;
                }

                if (model.isShaft)
                {
                    continue;
                }

                // For addition hp 1, element hp 2, no obstacle, column 3 and row 4 this writes
                // 1:2:0 on the first line and 3:4 on the second.
                this.array[model.row, model.col].text =
                string.Format
                (
                    "{0}:{1}:{2}\n{3}:{4}",
                    AdditionHp(model),
                    ElementHp(model),
                    ObstacleHp(model),
                    model.col,
                    model.row
                );
            }
        }
    }

    private int AdditionHp(CellModel cell)
    {
        if (cell != null && cell.addition != null)
        {
            return cell.addition.hp;
        }
        return 0;
    }

    private int ElementHp(CellModel cell)
    {
        if (cell != null && cell.element != null)
        {
            // A lawnmower shows how many counts it still needs, read from its live view object:
            // target 5 and current 2 gives 3; if the view object is not an ElementLawnmower, the
            // element's hp is used instead.
            if (cell.element.type == ElementType.Lawnmower)
            {
                Element element = LevelController.Current.currGridView.GetElement(cell.element);
                if (element is ElementLawnmower)
                {
                    ElementLawnmower lawnmower = (ElementLawnmower)element;
                    return (lawnmower.targetCount - lawnmower.currentCount);
                }
            }
            else if (cell.element.type == ElementType.Clock)
            {
                // Clocks show their subType in place of hp.
                return cell.element.subType;
            }

            return cell.element.hp;
        }

        return 0;
    }

    private int ObstacleHp(CellModel cell)
    {
        if (cell != null && cell.obstacle != null)
        {
            return cell.obstacle.hp;
        }
        return 0;
    }
}
