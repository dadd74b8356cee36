/// <summary>
/// An amount shown by the lives view: lives and seconds of unlimited lives.
/// </summary>
public struct EnergyStruct
{
    public int num;
    public int unlimitedTime;

    public EnergyStruct(int num, int unlimitedTime = 0)
    {
        this.num = num;
        this.unlimitedTime = unlimitedTime;
    }
}
