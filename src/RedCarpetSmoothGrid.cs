/*
 * Gives BaseSmoothGrid the red carpet holder, numbered asset paths and no animation; Init runs in
 * the constructor.
 */
using UnityEngine;

public class RedCarpetSmoothGrid : BaseSmoothGrid {
    public RedCarpetSmoothGrid() {
        Init();
    }
    
    protected override Transform Holder {
        get {
            return LevelController.Current.currGridView.GetHolder(GridHolderType.RedCarpet);
        }
    }

    /// <summary>
    /// For example, asset ID 3 gives "Level/RedCarpetSmooth/RedCarpetSmooth3".
    /// </summary>
    protected override string GetAssetPath(int assetID) {
        return string.Format("Level/RedCarpetSmooth/RedCarpetSmooth{0}", assetID);
    }

    protected override void PlayAnimation(GameObject obj) {}

}
