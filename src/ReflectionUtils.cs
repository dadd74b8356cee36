/*
 * Finds types for an interface through the ReflectionType table, and reduces a set of types to its
 * most-derived members. IsSubType decides whether a base class still belongs to the interface's
 * hierarchy, and FilterLeafNodeTypes uses it for that check.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 用于反射一些无法直接从结尾类型Type获取到的信息
/// </summary>
public static class ReflectionUtils
{
    static public HashSet<Type> GetTypesByInterface(Type interfaceType)
    {
        if(ReflectionType.InterfaceTypes.ContainsKey(interfaceType))
        {
            // Returns the table's own set rather than a copy, so changes to the result change the
            // table.
            return ReflectionType.InterfaceTypes[interfaceType];
        }
        else
        {
            // An interface not in the table gets a new empty set.
            return new HashSet<Type>();
        }
    }

    /// <summary>
    /// 去掉所有非叶子节点,interfaceType向下过滤
    /// </summary>
    static public HashSet<Type> FilterLeafNodeTypes(IEnumerable<Type> types, Type interfaceType)
    {
        var result = new HashSet<Type>(types);
        var enumerator = types.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var current = enumerator.Current;
            // For each type, the walk climbs base classes and removes each one that is still a
            // subtype of interfaceType, stopping at the first that is not. For example, with B : A
            // and both in the input, walking from B removes A, leaving {B}.
            while (current.BaseType != typeof(object))
            {
                current = current.BaseType;
                if (IsSubType(current, interfaceType))
                {
                    if (result.Contains(current))
                    {
                        result.Remove(current);
                    }
                }
                else
                {
                    break;
                }
            }
        }
        return result;
    }

    static public bool IsSubType(Type source, Type target)
    {
        // A class target needs a strict subclass, so a type compared with itself gives false. An
        // interface target accepts any implementer, and any other kind of target gives false.
        if(target.IsClass)
        {
            return source.IsSubclassOf(target);
        }
        else if (target.IsInterface)
        {
            return target.IsAssignableFrom(source);
        }
        else
        {
            return false;
        }
    }
}
