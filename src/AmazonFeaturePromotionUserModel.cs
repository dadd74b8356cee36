/*
 * Subclass of ActivityUserModel that adds no fields or behaviour of its own.
 */
using UnityEngine;

public class AmazonFeaturePromotionUserModel : ActivityUserModel
{

}
