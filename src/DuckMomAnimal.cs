using UnityEngine;

/// <summary>
/// The mother duck of the find-ducks event on the home map; the ducks manager shows it while ducks
/// are still to be found.
/// </summary>
public class DuckMomAnimal : MonoBehaviour
{
}
