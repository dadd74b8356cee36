/// <summary>
/// View of an obstacle over a cell; it shows the obstacle's hp as its animation stage.
/// </summary>
public class Obstacle : ItemView
{
    public ObstacleModel obstacleModel
    {
        get { return model as ObstacleModel; }
    }

    public override void UpdateView()
    {
        ObstacleModel obstacle = obstacleModel;
        if (obstacle != null)
        {
            ShowAnim("hp" + obstacle.hp, true, 0f, false);
        }
    }
}
