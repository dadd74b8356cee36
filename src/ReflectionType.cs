/*
 * Hand-maintained map from an interface type to its implementing types, read by
 * ReflectionUtils.GetTypesByInterface. An IDataModel implementation is returned by that lookup
 * only if it is listed in the set here.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 用于放置反射中一些无法直接从结尾类型Type获取到的信息
/// 性能考虑,手动配置,非自动轮循
/// </summary>
public static class ReflectionType
{
    public static readonly Dictionary<Type, HashSet<Type>> InterfaceTypes = new Dictionary<Type, HashSet<Type>>
    {
        //IDataModel类型
        { typeof(IDataModel) , new HashSet<Type> {
            typeof(ChristmasOverModel),                	//满减信息
            typeof(ActivityUserDataModel),				//活动数据Model
            typeof(TimeLimitedDecorHouseUserDataModel),	//限时家装
            typeof(BirdLoginUserModel),					//童话鸟登陆礼包
            typeof(CharacterInfoUserModel),				//折纸人
            typeof(DailyPassLevelCountUserModel),		//每日关卡计数
            typeof(UnlimitedStartPropModel),			//无限生命
            typeof(WishingTreeModel)					//许愿树
    } } ,
    };
}
