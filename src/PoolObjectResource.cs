/// <summary>
/// Pooled object sources: Resource at 0 and AssetsBundle at 1.
/// </summary>
public enum PoolObjectResource
{
    Resource = 0,
    AssetsBundle,
}
