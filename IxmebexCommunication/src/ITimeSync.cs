namespace Ixmebex.Communication
{
    /// <summary>
    /// A device that keeps time with the PC, such as a Navigation Sensor Hub.
    /// </summary>
    public interface ITimeSync
    {
    }
}
