/// <summary>
/// The kind of a collection item of a level grid; the number is stored in the seed tables.
/// </summary>
public enum CollectionType
{
    ToyUnicorn,
}
