using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part of the home map where birds wander. Birds are spawned from birdPrefab at random spots of
/// the area (size around this object) and kept per source, so one source's birds can be removed.
/// </summary>
public class MapAnimalArea : MonoBehaviour
{
    public GameObject birdPrefab;
    public int defaultBirdCount = 2;
    public Vector2 size = new Vector2(4f, 2f);

    private Dictionary<MapAnimalGenerateSource, List<GameObject>> _birds = new Dictionary<MapAnimalGenerateSource, List<GameObject>>();

    private void Start()
    {
        AddMapBird(MapAnimalGenerateSource.Default, defaultBirdCount);
    }

    public void AddMapBird(MapAnimalGenerateSource source, int count)
    {
        if (birdPrefab == null)
        {
            return;
        }
        List<GameObject> birds;
        if (!_birds.TryGetValue(source, out birds))
        {
            birds = new List<GameObject>();
            _birds.Add(source, birds);
        }
        for (int i = 0; i < count; i++)
        {
            GameObject bird = Instantiate(birdPrefab);
            bird.transform.SetParent(transform, false);
            bird.transform.localPosition = new Vector3(Random.Range(-size.x, size.x) * 0.5f, Random.Range(-size.y, size.y) * 0.5f, 0f);
            birds.Add(bird);
        }
    }

    public void RemoveMapBird(MapAnimalGenerateSource source)
    {
        List<GameObject> birds;
        if (!_birds.TryGetValue(source, out birds))
        {
            return;
        }
        for (int i = 0; i < birds.Count; i++)
        {
            if (birds[i] != null)
            {
                Destroy(birds[i]);
            }
        }
        _birds.Remove(source);
    }
}
