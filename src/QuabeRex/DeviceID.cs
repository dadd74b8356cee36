namespace QuabeRex
{
    /// <summary>
    /// Kind of identifier a DeviceID holds.
    /// </summary>
    public enum DeviceIDType
    {
        IDFA,
        IDFV,
        AAID,
        AndroidID
    }

    /// <summary>
    /// An identifier of this device and the kind it is.
    /// </summary>
    public class DeviceID
    {
        public string id;
        public DeviceIDType type;

        public DeviceID(string id, DeviceIDType type)
        {
            this.id = id;
            this.type = type;
        }
    }
}
