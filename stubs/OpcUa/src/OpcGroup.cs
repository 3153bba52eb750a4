// Plain stand-in for the OPC UA client wrapper (Opc.Ua.Reference.Client) through which the scale
// controller reads and writes the PLC; the OPC UA server commands machines and is not rebuilt here.
// A group keeps its items, which hold the values written to them, and talks to no server.
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// The OPC UA connection settings handed to the manual window.
    /// </summary>
    public interface IOpcuaConfig
    {
    }

    public class OpcItem
    {
        public object Value { get; set; }
    }

    public class OpcGroup
    {
        public List<OpcItem> Items { get; } = new List<OpcItem>();

        public OpcGroup(params string[] nodeIds)
        {
            Items.AddRange(nodeIds.Select(id => new OpcItem()));
        }

        public void AsyncWrite(OpcItem[] items, int transactionId)
        {
        }
    }
}
