/*
 * Produces ushort word arrays for the binary configuration: user variables yield an empty array,
 * and a logic scheme serializes itself through its own SerializeConfig.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Utils;
using NetworkModel;

namespace DownloadTool
{
    public static partial class BinaryUIConfig
    {
        public static ushort[] SerializeUserVars(Device3 dev)
        {
            return new ushort[0];
        }

        public static ushort[] SerializeLogicSchemes(UserControlLogicScheme logicScheme)
        {
            return logicScheme.SerializeConfig();
        }

        private static ushort getVal(List<KeyValuePair<eParameterType, object>> l, int idx)
        {
            // Unboxing needs Value to hold exactly a boxed ushort; a boxed int or any other type
            // throws InvalidCastException.
            return (ushort) l[idx].Value;
        }
    }
}
