/*
 * Declares a node-editor block with eight inputs E1–E8, four outputs A1–A4 and one editable Lua
 * script parameter. The constructor registers the connectors and the script; the Script property,
 * shown in the property grid with a ScriptEditor, reads and writes that parameter at index 0 and
 * tidies the text it stores.
 */
using NetworkModel;
using System;
using System.ComponentModel;
using Utils;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.Script
{
    class Block_ScriptLua_8_4 : NodeViewModel
    {
        public static string UIName = Resources.blScriptLuaE8A4;

        /// <summary>
        /// Match the eight input and four output connectors the constructor adds.
        /// </summary>
        int InputsCount = 8;
        int OutputsCount = 4;

        /// <summary>
        /// The default script uses connector names as variables: onTimer100ms sets A1 to twice E1,
        /// and onCreate is empty.
        /// </summary>
        public Block_ScriptLua_8_4()
        {
            Name = UIName;
            original_UIName = UIName;

            //inputs
            InputConnectors.Add(new ConnectorViewModel("E1"));
            InputConnectors.Add(new ConnectorViewModel("E2"));
            InputConnectors.Add(new ConnectorViewModel("E3"));
            InputConnectors.Add(new ConnectorViewModel("E4"));
            InputConnectors.Add(new ConnectorViewModel("E5"));
            InputConnectors.Add(new ConnectorViewModel("E6"));
            InputConnectors.Add(new ConnectorViewModel("E7"));
            InputConnectors.Add(new ConnectorViewModel("E8"));

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("A1"));
            OutputConnectors.Add(new ConnectorViewModel("A2"));
            OutputConnectors.Add(new ConnectorViewModel("A3"));
            OutputConnectors.Add(new ConnectorViewModel("A4"));
                      
            //parameters
            Parameters.Add(new ParameterViewModel("Script", Resources.pScript + ":", "function onTimer100ms()\nA1 = E1 * 2\nend\n\nfunction onCreate()\nend"));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pScript")]
        [LDescription("pScriptDescr")]
        [Editor( typeof(ScriptEditor), typeof(System.Drawing.Design.UITypeEditor) )]
        [TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public string Script
        {
            get
            {
                return Parameters[0].Value;
            }
            set
            {
                // The limit is checked on the raw text before the replacements, so a
                // 3001-character input is rejected even if escaped \n sequences would have
                // shortened it below 3000.
                if (value.Length > 3000) //allow maximum 3000 chracters
                    return;

                // The comparison is against the stored, already converted text, so input that
                // still holds an escaped \n or a CR differs from it and is converted again.
                if ((Parameters[0].Value == value) == true) //if the new script is unchanged
                    return;
                Parameters[0].Value = value.Replace("\\n", "\n").Replace("\r", ""); //turn an escaped \n into a newline and drop CR
            }
        }
    }
}
