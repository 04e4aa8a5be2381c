/*
 * Holds a connection as plain source and destination strings, which serialize without circular
 * references.
 */
namespace NetworkModel
{
    /// <remarks>
    /// We can't serialise an NConnector well because it contains circular references to connectors
    /// so we use this instead.
    /// </remarks>
    public class PConnector
    {
        public string source { get; set; }
        public string dest { get; set; }
    }
}
