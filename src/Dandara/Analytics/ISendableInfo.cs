namespace Dandara.Analytics
{
    /// <summary>
    /// A piece of information for the analytics server: sent as JSON under the parameter name.
    /// </summary>
    public interface ISendableInfo
    {
        string postParameterName { get; }

        string toJSON();
    }
}
