/*
 * Sizes the object pools for the scene being entered. On the map, every config takes its
 * configured count unchanged. In a level, counts per pool group come from the level's first grid
 * and its targets. Level sizing first zeroes every config, then tallies cells, collections and
 * targets into per-group counts, then writes each count into all configs of that group. A count of
 * -1 means "use the configured count", so groups that can't be sized from the grid get their full
 * allotment. InitCurLevelData must run before the grid scan because it fills _gridConf and
 * _levelConf.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Pool;
using QuabeRex.Utils;

public class HopPoolsManager : GameObjectPoolManager
{
    private GridConfig _gridConf;
    private LevelConfig _levelConf;

    #region 重载部分

    /// <summary>
    /// Returns true whenever the level robot is simulating with auto next level on; otherwise it
    /// defers to the base decision.
    /// </summary>
    protected override bool ForceRefreshReloadCurScene()
    {
        if (LevelRobot.IsSimulating() && LevelRobot.Instance.simNextLevel) return true;
        return base.ForceRefreshReloadCurScene();
    }
    #endregion

    #region 配置设定


    /// <summary>
    /// Base configuration runs first; the place-specific pass then overwrites countReal on the
    /// configs for _curPlace.
    /// </summary>
    protected override void DynamicConfigPool()
    {
        base.DynamicConfigPool();

        switch (_curPlace)
        {
            case PoolPlace.Level:
                DynamicConfigLevelPool();
                break;
            case PoolPlace.Map:
                GameObjectPoolManager.PoolObjConfig[] configs = GetConfig(_curPlace);
                foreach (var config in configs)
                {
                    config.countReal = config.countConfig;
                }
                break;
        }
    }


    private void DynamicConfigLevelPool()
    {
        //1.初始化 => 清空数量
        PoolObjConfig[] cfgArray = GetConfig(_curPlace);
        // Zeroing first gives every config a defined starting value before the group counts are
        // applied.
        if (cfgArray != null && cfgArray.Length > 0)
        {
            foreach (var poolObjConfig in cfgArray)
            {
                poolObjConfig.countReal = 0;
            }
        }
        Dictionary<PoolGroup, LinkedList<PoolObjConfig>> groupList = GroupedPool();
        //2.遍历出缓存数量
        Dictionary<PoolGroup, int> groupCount = new Dictionary<PoolGroup, int>();
        // One counter per PoolGroup value, starting at 0. The Default group is then forced to -1,
        // so its pools always keep their configured size.
        foreach (PoolGroup pg in System.Enum.GetValues(typeof(PoolGroup)))
        {
            groupCount.Add(pg, 0);
        }
        //Default优先设置为最大。
        groupCount[PoolGroup.Default] = -1;
        //获得配置概况。
        InitCurLevelData();
        // Only the first grid of the chosen seed is scanned, and null cells are skipped. A cell
        // can add to several groups; for example, an ice layer under a waffle counts once for Ice
        // and once for Book.
        List<List<CellConfig>> cells = _gridConf.cells;
        for (int r = 0; r < cells.Count; r++)
        {
            for (int c = 0; c < cells[r].Count; c++)
            {
                CellConfig viewModel = cells[r][c];
                if (viewModel == null)
                {
                    continue;
                }
                if (viewModel.addition != null && viewModel.addition.type == AdditionType.IceLayer)
                {
                    groupCount[PoolGroup.Ice]++;
                }
                if (viewModel.element != null)
                {
                    switch (viewModel.element.type)
                    {
                        case ElementType.Waffle:
                            groupCount[PoolGroup.Book]++;
                            break;
                        case ElementType.MiceBox:
                            groupCount[PoolGroup.MiceBox]++;
                            break;
                        case ElementType.CupCake:
                            groupCount[PoolGroup.Cake]++;
                            break;
                        case ElementType.AntiqueBox:
                            groupCount[PoolGroup.AntiqueBox]++;
                            break;
                        case ElementType.Stone:
                            groupCount[PoolGroup.Stone]++;
                            break;
                        case ElementType.ColorCopier:
                            groupCount[PoolGroup.ColorCopier]++;
                            break;
                        case ElementType.CottonCandy:
                            groupCount[PoolGroup.CottonCandy]++;
                            break;
                        case ElementType.Jelly:
                            // Only jelly colored MagicMirror counts; other jelly adds nothing.
                            if (viewModel.element.color == ElementColor.MagicMirror)
                            {
                                groupCount[PoolGroup.MagicMirror]++;
                            }
                            break;
                        case ElementType.FireWork:
                            groupCount[PoolGroup.FireWork]++;
                            break;
                        case ElementType.Table:
                            groupCount[PoolGroup.Table]++;
                            break;
                        case ElementType.Lamp:
                            groupCount[PoolGroup.Lamp]++;
                            break;
                        case ElementType.CuckooClock:
                            groupCount[PoolGroup.CuckooClock]++;
                            break;
                        case ElementType.Door:
                            // Door, Telephone and TrainCarriage set their group to -1 instead of
                            // counting, so any such element gives that group its configured size;
                            // TrainCarriage sets the Door group.
                            groupCount[PoolGroup.Door] = -1;
                            break;
                        case ElementType.Statue:
                            groupCount[PoolGroup.Statue]++;
                            break;
                        case ElementType.Telephone:
                            groupCount[PoolGroup.Telephone] = -1;
                            break;
                        case ElementType.TrainCarriage:
                            groupCount[PoolGroup.Door] = -1;
                            break;
                    }
                }
                if (viewModel.obstacle != null && viewModel.obstacle.type == ObstacleType.Pretzel)
                {
                    if (viewModel.obstacle.type == ObstacleType.Pretzel)
                    {
                        groupCount[PoolGroup.Pretzel]++;
                    }
                }
                if (viewModel.addition != null && viewModel.addition.type == AdditionType.Tiles)
                {
                    groupCount[PoolGroup.Tile]++;
                }
            }
        }
        //collection
        for (int i = 0; i < _gridConf.collections.Count; i++)
        {
            // Each ToyUnicorn collection adds one to the Invelop group; other collection types add
            // nothing.
            if (_gridConf.collections[i].type == CollectionType.ToyUnicorn)
            {
                groupCount[PoolGroup.Invelop]++;
            }
        }
        // Targets can only raise a group to its configured size. A RedCarpet addition target or a
        // MarkedJelly element target sets that group to -1; other targets are ignored.
        if (_levelConf != null && _levelConf.targets != null && _levelConf.targets.Count > 0)
        {
            foreach (var item in _levelConf.targets)
            {
                switch (item.type)
                {
                    case ItemType.Addition:
                        if (item.subType == (int)AdditionType.RedCarpet)
                        {
                            groupCount[PoolGroup.RedCarpet] = -1;
                        }
                        break;
                    case ItemType.Element:
                        {
                            if (item.subType == (int)ElementType.MarkedJelly)
                            {
                                groupCount[PoolGroup.MarkedJelly] = -1;
                            }
                        }
                        break;
                    case ItemType.Obstacle:
                        break;
                    default:
                        break;
                }
            }
        }

        //3.更新可用数量设置
        foreach (var item in groupCount)
        {
            var list = groupList[item.Key];
            foreach (var config in list)
            {
                // Example: 3 ice layers give Ice a count of 3, so every Ice config gets countReal
                // 3. A group left at -1 gives each config its countConfig, and a group with no
                // hits gives 0.
                if (item.Value >= 0)
                {
                    config.countReal = item.Value;
                }
                else
                {
                    config.countReal = config.countConfig;
                }
            }
        }
    }

    /// <summary>
    /// Picks the level config and seed to size from. A test level set in the level editor wins and
    /// uses its test seed. Otherwise the current game level is loaded with seed 0; if its seeds are
    /// not yet set, they are read from the "seeds_" + level config entry, and an error is logged
    /// when that entry lacks "seeds".
    /// </summary>
    private void InitCurLevelData()
    {
        int lvNumber = 0;
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {
            _levelConf = LevelEditor.LevelEditorController.testLevelConf;
            lvNumber = LevelEditor.LevelEditorController.testLevelSeed;
        }
        else
        {
            var currLevel = GameManager.Instance.currLevel;
            _levelConf = GameConfig.Instance.GetLevel(currLevel);
            //1.正式关卡
            if (_levelConf.seeds == null)
            {
                string seedKey = "seeds_" + currLevel;
                Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(seedKey).dict;
                if (configDic != null && configDic.ContainsKey("seeds"))
                {
                    List<MTJSONObject> seedsList = configDic["seeds"].list;
                    _levelConf.SetSeeds(seedsList);
                }
                else
                {
                    MTDebug.LogError("LoadingScene::LoadLevelSeeds: <" + seedKey + "> is missing.");
                }
            }
            lvNumber = 0;
        }      
        // The first grid of the chosen seed is the one scanned for pool counts.
        _gridConf = _levelConf.seeds[lvNumber].grids[0];
    }
    #endregion
}
