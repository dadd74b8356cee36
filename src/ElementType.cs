/// <summary>
/// Kind of a board element; the number is stored in the level tables (Jelly, the plain coloured
/// piece, is 0).
/// </summary>
public enum ElementType
{
    Jelly = 0,
    Bomb,
    MarkedJelly,
    CupCake,
    Waffle,
    MiceBox,
    AntiqueBox,
    Stone,
    ColorCopier,
    CottonCandy,
    FireWork,
    Table,
    Lamp,
    CuckooClock,
    Door,
    Statue,
    Telephone,
    TrainCarriage,
    Lawnmower,
    HoneyJar,
    JamJar,
    PopcornBucket,
    BubbleNozzle,
    Button,
    Clock,
    FlyMob,
    MusicNote,
    Treasure,
    Umbrella,
}
