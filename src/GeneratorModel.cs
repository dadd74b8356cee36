/*
 * Holds one generator's weighted element types, each with its own color weights copied from a
 * GeneratorConfig, and builds new ElementModels from them. GenerateElement first applies the
 * loop-round rule and then zeroes the weight of any type the AI singleton refuses. It then picks a
 * type by weight, copies that type's color weights and picks a color that resists repeating the
 * previous one. Last, it records the creation with the AI. AverageJellyColor and AddExtraCorlor
 * rewrite the stored color weight arrays in place, so every later GenerateElement call sees the
 * changed weights.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using System;
using UnityEngine.UI;

public class GeneratorModel
{
    public int generatorId = -1;                                       // 当生成器是独立配置时 配置的那个generatorId
    public static int[] DefaultColorWeight;
    public int loopRound;
    public int loopStart;
    private bool loopRoundCreatedOnRound;
    private int loopRoundCreatedStep = -1;
    public List<GenerateElementModel> elementModels;
    public GeneratorConfig conf;
    public GeneratorModel()
    {
        generatorId = -1;
        loopRound = 0;
        loopStart = 0;
        loopRoundCreatedOnRound = false;
    }

    public GeneratorModel(GeneratorConfig conf)
    {
        this.conf = conf;
        this.generatorId = conf.generatorId;
        this.loopRound = conf.loopRound;
        this.loopStart = conf.loopStart;
        this.loopRoundCreatedOnRound = false;
        // The list exists even when conf.elements is null, so GenerateElement then finds no types
        // and returns null.
        this.elementModels = new List<GenerateElementModel>();
        if (conf.elements != null)
        {
            this.elementModels = new List<GenerateElementModel>();
            for (int i = 0; i < conf.elements.Length; i++)
            {
                this.elementModels.Add(new GenerateElementModel(conf.elements[i]));
            }
        }
    }

    /// <summary>
    /// Turns every entry into Jelly, giving the non-Jelly ones subType 0 and weight 1000. It also
    /// flattens colors: a nonzero weight in the first six slots becomes 1000 and everything else
    /// becomes 0, so [0,300,50,0,0,0,200] becomes [0,1000,1000,0,0,0,0].
    /// </summary>
    public void AverageJellyColor()
    {
        for (int i = 0; i < this.elementModels.Count; i++)
        {
            GenerateElementModel elementModel = this.elementModels[i];
            if (elementModel.type != ElementType.Jelly)
            {
                elementModel.type = ElementType.Jelly;
                elementModel.subType = 0;
                elementModel.weight = 1000;
            }
            int[] colorWeights = elementModel.colorWeights;
            for (int j = 0; j < colorWeights.Length; j++)
            {
                if (colorWeights[j] != 0 && j < 6)
                {
                    colorWeights[j] = 1000;
                }
                else
                {
                    colorWeights[j] = 0;
                }
            }
        }
    }
    /// <summary>
    /// Enables one more color per entry: the first zero among the first six weights becomes 1000,
    /// so [500,500,0,0,0,0] gains the third color. Entries whose first six slots are all nonzero
    /// stay unchanged.
    /// </summary>
    public void AddExtraCorlor()
    {
        for (int i = 0; i < this.elementModels.Count; i++)
        {
            GenerateElementModel elementModel = this.elementModels[i];
            int[] colorWeights = elementModel.colorWeights;
            for (int j = 0; j < colorWeights.Length; j++)
            {
                if (j < 6 && colorWeights[j] == 0)
                {
                    colorWeights[j] = 1000;
                    break;
                }
            }
        }
    }

    public bool isGift()
    {
        return conf.isGift;
    }

    public ElementModel GenerateElement()
    {
        bool needGenRoundType = false;
        // With loopRound > 0, an element comes only on rounds loopStart, loopStart+loopRound and
        // so on, once per round. For loopStart 2 and loopRound 3, rounds 2, 5 and 8 produce, and a
        // second call in round 5 returns null. The round is marked before the type filter below,
        // so it counts as used even if every type is blocked.
        if (this.loopRound > 0)
        {
            needGenRoundType = true;
            int currRound = Engine.Instance.round.step;
            if (currRound >= this.loopStart && ((currRound - this.loopStart) % loopRound) == 0)
            {
                // The flag and the recorded round mark the matching round that already produced
                // an element, so each matching round gets exactly one element.
                if (!this.loopRoundCreatedOnRound || this.loopRoundCreatedStep != currRound)
                {
                    needGenRoundType = false;
                }
                this.loopRoundCreatedOnRound = true;
                this.loopRoundCreatedStep = currRound;
            }
            else
            {
                this.loopRoundCreatedOnRound = false;
            }
        }


        if (needGenRoundType)
        {
            return null;
        }


        // Types the AI refuses get weight 0, and if no type keeps a nonzero weight, nothing is
        // generated.
        bool allBlock = true;
        int[] elementWeights = new int[this.elementModels.Count];
        for (int i = 0; i < this.elementModels.Count; i++)
        {
            if (QuabeRex.Singleton<AI>.Instance.CanGenerateType(this.elementModels[i].type))
            {
                elementWeights[i] = this.elementModels[i].weight;
                if (elementWeights[i] != 0)
                    allBlock = false;
            }
            else
            {
                elementWeights[i] = 0;
            }
        }

        if (allBlock)
            return null;

        int idx = MathUtil.RandomByWeight(elementWeights);

        ElementType type = this.elementModels[idx].type;

        // Because of the copy, CanGenerateMusic and the color pick work on a private array and
        // leave the stored weights unchanged.
        int[] w = this.elementModels[idx].colorWeights;
        int count = w.Length;
        int[] colorWeights = new int[count];
        for (int i = 0; i < count; i++)
        {
            colorWeights[i] = w[i];
        }

        if (type == ElementType.MusicNote)
        {
            QuabeRex.Singleton<AI>.Instance.CanGenerateMusic(colorWeights);
        }

        // Passing the previous index makes an immediate repeat of the last color less likely; this
        // history is shared by all types of this generator.
        int colorNum = GenRandomColor(colorWeights, _lastColorIndex);
        _lastColorIndex = colorNum;
        // Color indexes start at 0 and each color is the index plus one, so index 2 becomes
        // (ElementColor)3.
        ElementColor color = (ElementColor)(colorNum + 1);

        ElementConfig ec = new ElementConfig();
        ec.type = type;
        ec.color = color;
        ec.subType = this.elementModels[idx].subType;

        // Square bombs and fireworks start with hp 2.
        if (ec.type == ElementType.Bomb && ec.subType == (int)BombType.Square)
        {
            ec.hp = 2;
        }

        if (ec.type == ElementType.FireWork)
        {
            ec.hp = 2;
        }

        QuabeRex.Singleton<AI>.Instance.RecodeCreate(ec.type, Engine.Instance.round.step);

        return new ElementModel(ec);
    }

    public ElementModel GenerateCommonElement(ElementColor color)
    {
        return new ElementModel(new ElementConfig { type = ElementType.Jelly, color = color });
    }


    /// <summary>
    /// Starts at -1, which matches no color index, so the first pick has no forbidden color.
    /// </summary>
    private int _lastColorIndex = -1;
    private int MAX_RECURSION = 3;
    /// <summary>
    /// 从颜色种类中随机选择一种颜色
    /// </summary>
    /// <returns>返回颜色索引</returns>
    private int GenRandomColor(int[] colorWeightList, int forbidNum, int curRecursion = 0)
    {
        int idx = MathUtil.RandomByWeight(colorWeightList);
        // A draw equal to forbidNum is still kept when Random.Range(-10, 10), which yields -10 to
        // 9, lands on 6 to 9 (4 of 20, or 20%), or once curRecursion exceeds MAX_RECURSION. So at
        // most five draws happen, and the last one is kept whatever it is.
        if (idx != forbidNum || UnityEngine.Random.Range(-10, 10) > 5 || curRecursion > MAX_RECURSION)
        {
            return idx;
        }
        return GenRandomColor(colorWeightList, forbidNum, curRecursion + 1);
    }

    public static ElementModel GenerateDefaultElement()
    {
        // Integer Random.Range excludes its upper bound, so with n names in ElementColor this
        // casts a value from 1 to n-1.
        int color_num = UnityEngine.Random.Range(1, Enum.GetNames(typeof(ElementColor)).Length);
        ElementColor color = (ElementColor)color_num;
        return ElementModel.CreateJelly(color);
    }
}

public class GenerateElementModel
{
    public ElementType type;
    public int subType;
    public int weight;                                                          // 默认权重
    public bool useCustom;
    public int[] colorWeights;                                                  // 颜色权重

    public GenerateElementModel(GeneratorElementConfig conf)
    {
        type = conf.type;
        subType = conf.subType;
        weight = conf.weight;
        useCustom = conf.useCustom;
        // When the config has no color weights, the array stays null.
        if (conf.colorWeights != null)
        {
            colorWeights = new int[conf.colorWeights.Length];
            for (int i = 0; i < conf.colorWeights.Length; i++)
            {
                colorWeights[i] = conf.colorWeights[i];
            }
        }
    }

    public GenerateElementModel()
    {
        type = ElementType.Jelly;
        weight = 1;
        useCustom = false;
        // One slot per ElementColor name minus one, matching the index-plus-one mapping in
        // GenerateElement; every slot starts at 0.
        int s = Enum.GetNames(typeof(ElementColor)).Length - 1;
        colorWeights = new int[s];
        for (int i = 0; i < s; i++)
        {
            colorWeights[i] = 0;
        }
    }

}
