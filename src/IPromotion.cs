using System;

/// <summary>
/// A promotion (a sale or gift offer) PromotionManager runs: set up once at launch, asked at each
/// check point whether it is open and shows its popup, and known by its map button's type.
/// </summary>
public interface IPromotion
{
    Type MapButtonType { get; }

    void Init();

    PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint);
}
