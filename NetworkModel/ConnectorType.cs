/*
 * Connector direction; Undefined marks a connector that belongs to no node.
 */
using Utils;

namespace NetworkModel
{
    public enum ConnectorType
    {
        Undefined,
        Input,
        Output
    }
}
