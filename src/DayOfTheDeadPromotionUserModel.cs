/*
 * Declares an activity user model that adds no members of its own.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DayOfTheDeadPromotionUserModel : ActivityUserModel
{
    
}
