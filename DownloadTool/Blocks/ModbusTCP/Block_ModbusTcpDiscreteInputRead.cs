/*
 * Defines a diagram node for reading a Modbus TCP discrete input. The constructor gives the node
 * one output connector named Value and five parameters. The properties read and write those
 * parameters by position, so the order of the Parameters.Add calls must match the indexes 0 to 4
 * used below. Each setter ignores a value outside its accepted range instead of throwing, and
 * leaves the stored parameter unchanged.
 */
using System.Net;
using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.ModbusTCP
{
  internal class Block_ModbusTcpDiscreteInputRead : NodeViewModel
  {
    

    public Block_ModbusTcpDiscreteInputRead()
    {
      // Both names start as the localized block title held in the static UIName.
      Name = UIName;
      original_UIName = UIName;

      OutputConnectors.Add(new ConnectorViewModel("Value"));

      Parameters.Add(new ParameterViewModel("SlaveIP", Properties.Resources.pSlaveIPAddr + ":", "192.168.1.33"));
      Parameters.Add(new ParameterViewModel("SlaveTcpPort", Properties.Resources.pSlaveTcpPort + ":", (ushort)502));
      Parameters.Add(new ParameterViewModel("SlaveID", Properties.Resources.pSlaveID + ":", (ushort)255));
      Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
      Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
    }



    [System.ComponentModel.Category("Element")]
    [System.ComponentModel.ReadOnly(false)]
    [LDisplayName("pSlaveIPAddr")]
    [LDescription("pSlaveIPAddrDescr")]
    public string SlaveIP
    {
      get { return Parameters[0].Value; }
      set
      {
        if (value != null && value.Length <= 15 && Common.ValidateIPv4(value))
        {
          var addr = IPAddress.Parse(value);
          var a = addr.GetAddressBytes();
          if (a[0] > 0 && a[0] <= 255 && a[1] >= 0 && a[1] <= 255 && a[2] >= 0 && a[2] <= 255 && a[3] > 0 &&
              a[3] < 255)
            Parameters[0].Value = value;
        }
      }
    }

    [System.ComponentModel.Category("Element")]
    [System.ComponentModel.ReadOnly(false)]
    [LDisplayName("pSlaveTcpPort")]
    [LDescription("pSlaveTcpPortDescr")]
    public ushort SlaveTcpPort
    {
      get { return Parameters[1].Value; }
      set
      {
        if (value < 0 || value > 65535) return;
        // The parameter is written only when the value actually changes.
        if (Parameters[1].Value != value)
          Parameters[1].Value = value;
      }
    }

    [System.ComponentModel.Category("Element")]
    [System.ComponentModel.ReadOnly(false)]
    [LDisplayName("pSlaveID")]
    [LDescription("pSlaveIDDescr")]
    public ushort SlaveID
    {
      get { return Parameters[2].Value; }
      set
      {
        // Ids above 255 are ignored, so setting 300 keeps the previous id.
        if (value < 0 || value > 255) return;
        if (Parameters[2].Value != value)
          Parameters[2].Value = value;
      }
    }

    [System.ComponentModel.Category("Element")]
    [System.ComponentModel.ReadOnly(false)]
    [LDisplayName("pRegAddr")]
    [LDescription("pRegAddrDescr")]
    public ushort RegAddr
    {
      get { return Parameters[3].Value; }
      set
      {
        if (value < 0 || value > 65535) return;
        if (Parameters[3].Value != value)
          Parameters[3].Value = value;
      }
    }

    [System.ComponentModel.Category("Element")]
    [System.ComponentModel.ReadOnly(false)]
    [LDisplayName("pPollSpeed")]
    [LDescription("pPollSpeedDescr")]
    public eModbusPollingSpeed PollSpeed
    {
      get { return Parameters[4].Value; }
      set
      {
        // Only enum values whose integer is 0 to 4 are stored.
        if ((int) value < 0 || (int) value > 4) return;
        if (Parameters[4].Value != value)
          Parameters[4].Value = value;
      }
    }

    public static string UIName = Properties.Resources.blModbusTCPDiscreteInput;
  }
}
