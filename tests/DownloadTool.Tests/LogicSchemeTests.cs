/*
 * Tests the logic-scheme editor that MainWindowViewModel drives. Every block class found by
 * reflection is created and serialized to registers, and links are dragged between connectors and
 * removed again. Parameters are packed into 16-bit registers with type names, change events must
 * fire only on real value changes, and a block is written out as text. Each scheme test opens a
 * MainForm first and keeps it open while the scheme is used.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DownloadTool;
using NetworkModel;
using Utils;
using Xunit;

namespace DownloadTool.Tests
{
    public class LogicSchemeTests
    {
        /// <summary>
        /// A do-nothing handler, passed for each of the seven event handlers that the view model's
        /// constructor takes.
        /// </summary>
        private static readonly EventHandler<EventArgs> None = (s, e) => { };

        private static MainWindowViewModel NewScheme()
        {
            return new MainWindowViewModel(None, None, None, None, None, None, None);
        }

        /// <summary>The blocks as the block tree offers them: classes of DownloadTool.Blocks.* with a UIName.</summary>
        private static Type[] BlockTypes()
        {
            Type[] all;
            try { all = typeof(MainForm).Assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException ex) { all = ex.Types.Where(t => t != null).ToArray(); } // the WPF types, where WPF is absent
            // A type counts as a block only when it is a class in a DownloadTool.Blocks
            // sub-namespace and has a public field named UIName.
            return all
                .Where(t => t.IsClass && t.Namespace != null && t.Namespace.StartsWith("DownloadTool.Blocks.") && t.GetField("UIName") != null)
                .ToArray();
        }

        private static Type Block(string name)
        {
            // Single throws when the name matches no block type or more than one.
            return BlockTypes().Single(t => t.Name == name);
        }

        [Fact]
        public void EveryBlockOfEveryCategoryIsCreatedAndSerialized()
        {
            using (new MainForm())
            {
                var scheme = NewScheme();
                Type[] types = BlockTypes();
                // The blocks are expected to come from 16 distinct sub-namespaces, one per
                // category.
                Assert.Equal(16, types.Select(t => t.Namespace).Distinct().Count());
                int id = 0;
                foreach (Type t in types)
                {
                    // Each block gets the next id, is placed at 10,20 and has an empty name.
                    NodeViewModel node = scheme.CreateNode(t, new Point(10, 20), id, "", false);
                    Assert.False(string.IsNullOrEmpty((string)t.GetField("UIName").GetValue(null)), t.Name);
                    ushort[] regs = node.SerializeBlock();
                    // Register 0 holds the id and registers 2 and 3 hold the position, so a block
                    // created with id 5 at 10,20 starts 5, type, 10, 20.
                    Assert.Equal(new ushort[] { (ushort)id, 10, 20 }, new[] { regs[0], regs[2], regs[3] });
                    NodeViewModel.eBlockType code;
                    // The enum name is the full type name without the prefix and with dots turned
                    // into underscores. For example,
                    // DownloadTool.Blocks.Script.Block_ScriptLua_8_4 becomes
                    // Script_Block_ScriptLua_8_4. Blocks with no such enum member skip the type
                    // code check.
                    if (Enum.TryParse(t.FullName.Replace("DownloadTool.Blocks.", "").Replace(".", "_"), out code))
                        Assert.Equal((ushort)code, regs[1]);
                    id++;
                }
                Assert.Equal(types.Length, scheme.Network.Nodes.Count);
            }
        }

        [Fact]
        public void LinksAreDraggedFromAnOutputToAnInputOfAnotherBlock()
        {
            using (new MainForm())
            {
                var scheme = NewScheme();
                NodeViewModel and = scheme.CreateNode(Block("Block_LogicAnd"), new Point(0, 0), 0, "", false);
                NodeViewModel invert = scheme.CreateNode(Block("Block_LogicInvert"), new Point(100, 0), 1, "", false);
                ConnectorViewModel q = and.OutputConnectors[0], input = invert.InputConnectors[0];

                object feedback;
                bool ok;
                // Linking the AND block's output to one of its own inputs is refused with the bad
                // indicator, while an input on another block is accepted.
                scheme.QueryConnnectionFeedback(q, and.InputConnectors[1], out feedback, out ok);
                Assert.False(ok);
                Assert.IsType<ConnectionBadIndicator>(feedback);
                scheme.QueryConnnectionFeedback(q, input, out feedback, out ok);
                Assert.True(ok);
                Assert.IsType<ConnectionOkIndicator>(feedback);

                ConnectionViewModel link = scheme.ConnectionDragStarted(q, new Point(5, 5));
                scheme.ConnectionDragging(new Point(50, 7), link);
                // While the link is being dragged, its loose end follows the mouse point.
                Assert.Equal(new Point(50, 7), link.DestConnectorHotspot);
                scheme.ConnectionDragCompleted(link, q, input);
                Assert.Same(input, link.DestConnector);
                Assert.True(input.IsConnectionAttached);
                // The four registers describe both ends of the link. With block ids 0 and 1 and
                // the first connector on each side, they read 0, 0, 1, 0.
                Assert.Equal(new ushort[] { 0, 0, 1, 0 }, link.SerializeConnection());

                // Moving the input connector's hotspot moves the attached link end with it.
                input.Hotspot = new Point(99, 3);
                Assert.Equal(new Point(99, 3), link.DestConnectorHotspot);

                ConnectionViewModel second = scheme.ConnectionDragStarted(q, new Point(5, 5));
                // A second drag that ends on the AND block's own input is dropped, so only the
                // first link remains.
                scheme.ConnectionDragCompleted(second, q, and.InputConnectors[0]);
                Assert.Single(scheme.Network.Connections);

                scheme.DeleteConnection(link);
                Assert.Empty(scheme.Network.Connections);
                Assert.False(input.IsConnectionAttached);
                Assert.Empty(q.AttachedConnections);

                link = scheme.ConnectionDragStarted(q, new Point(5, 5));
                scheme.ConnectionDragCompleted(link, q, input);
                invert.IsSelected = true;
                // Deleting a selected block also removes its links and detaches them from the
                // other block's output.
                scheme.DeleteSelectedNodes();
                Assert.Equal(new[] { and }, scheme.Network.Nodes);
                Assert.Empty(scheme.Network.Connections);
                Assert.Empty(q.AttachedConnections);
            }
        }

        [Fact]
        public void ParametersAreSerializedWithTheirTypeCodes()
        {
            string type;
            // A float is stored as its IEEE 754 bits, low word first. 1.5 is 0x3FC00000, which
            // gives 0 and then 0x3FC0.
            Assert.Equal(new ushort[] { 0, 0x3FC0 }, Common.SerializeParameter(1.5f, out type));
            Assert.Equal("System_Single", type);
            // A TimeSpan is expected to serialize like its length in seconds as a float, so 1.5
            // minutes and 90 seconds give the same registers.
            Assert.Equal(Common.SerializeParameter(90f, out type), Common.SerializeParameter(TimeSpan.FromMinutes(1.5), out type));
            // An enum is written as a single UInt16 register holding its numeric value.
            Assert.Equal(new ushort[] { 2 }, Common.SerializeParameter(eModbusPollingSpeed.Medium, out type));
            Assert.Equal("System_UInt16", type);
            // Text packs two characters per register with the first in the low byte, so "abc"
            // gives one register for "ab" and one for "c". For "ab", makeModbusRegsFromTxt also
            // appends a zero register.
            Assert.Equal(new ushort[] { 'a' | 'b' << 8, 'c' }, Common.SerializeParameter("abc", out type));
            Assert.Equal(new ushort[] { 'a' | 'b' << 8, 0 }, Common.makeModbusRegsFromTxt("ab"));
            // Reading starts at the given register offset, here skipping the leading 9.
            Assert.Equal("abc", Common.makeTxtFromModbusRegs(new ushort[] { 9, 'a' | 'b' << 8, 'c' }, 1));
            Assert.Equal(1.5f, (float)Common.DeserializeParameter(eParameterType.System_Single, new ushort[] { 0, 0x3FC0 }, 0));
        }

        [Fact]
        public void AParameterChangesOnlyWhenItsValueDoes()
        {
            var delay = new ParameterViewModel("Delay", "Delay:", 1.5f);
            var speed = new ParameterViewModel("PollSpeed", "Poll speed:", eModbusPollingSpeed.Medium);
            int changes = 0;
            delay.ParameterValueChanged += (s, e) => changes++;
            speed.ParameterValueChanged += (s, e) => changes++;
            // Setting a value equal to the current one raises no ParameterValueChanged event, for
            // floats and enums alike.
            delay.Value = 1.5f;
            speed.Value = eModbusPollingSpeed.Medium;
            Assert.Equal(0, changes);
            delay.Value = 2f;
            Assert.Equal(1, changes);
        }

        [Fact]
        public void BlocksAreWrittenAsTextWithTheirParameters()
        {
            using (new MainForm())
            {
                var scheme = NewScheme();
                NodeViewModel lua = scheme.CreateNode(Block("Block_ScriptLua_8_4"), new Point(12.7, 30), 3, "My script", false);
                var text = new MemoryStream();
                using (var sw = new StreamWriter(text, Encoding.UTF8))
                    Assert.True(lua.WriteToStream(sw));
                // StreamWriter with Encoding.UTF8 writes a byte order mark, which is trimmed
                // before splitting; empty lines are dropped. MemoryStream.ToArray still works
                // after the writer has closed the stream.
                string[] lines = Encoding.UTF8.GetString(text.ToArray()).TrimStart('\uFEFF').Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("$Block_3", lines[1]);
                Assert.Equal("Type=DownloadTool.Blocks.Script.Block_ScriptLua_8_4", lines[2]);
                // An X of 12.7 is written as 12, truncated rather than rounded.
                Assert.Equal(new[] { "X=12", "Y=30", "Name=My script" }, lines.Skip(3).Take(3));
                // Newlines inside the script are written as a backslash followed by n, so the
                // whole script stays on one line.
                Assert.StartsWith("Script=function onTimer100ms()\\nA1", lines[6]);
            }
        }
    }
}
