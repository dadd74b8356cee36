/*
 * Creates the path effect only once and parents it under this singleton, so repeated Init calls
 * reuse it.
 */
using QuabeRex;
using UnityEngine;

public class PathHolder : Singleton<PathHolder> {
  private GameObject _path;

  public void Init() {
    if(_path == null) {
      _path = AssetUtility.InstantiatePrefab("Effects/Path/Path", true, true, true);
      _path.transform.SetParent(transform);
    }
  }
}
