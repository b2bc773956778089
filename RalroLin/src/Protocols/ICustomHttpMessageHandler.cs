namespace RalroLin.Protocols
{
    /// <summary>
    /// The message handler that every API client sends through.
    /// </summary>
    public interface ICustomHttpMessageHandler
    {
    }
}
