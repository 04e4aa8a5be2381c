/*
 * Holds a node's name, details and position as plain values, which serialize without circular
 * references.
 */
namespace NetworkModel
{
    /// <remarks>
    /// We can't serialise an NNode well because it contains circular references to connectors
    /// so we use this instead.
    /// </remarks>
    public class PNode
    {
        public string Name { get; set; }
        public string Details { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

}
