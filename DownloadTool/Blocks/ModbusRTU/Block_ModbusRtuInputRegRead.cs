/*
 * Defines a node with no inputs and one output, Value, configured by four parameters: slave
 * address (default 1), register address (default 0), poll speed (default Medium) and data format
 * (default unsigned 16-bit). Each property reads and writes a fixed slot in Parameters, indexes 0
 * to 3 in the order the constructor adds them, so that order has to be kept. Setters drop
 * unchanged or out-of-range values without raising an error.
 */
using System;
using System.ComponentModel;
using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.ModbusRTU
{
  class Block_ModbusRtuInputRegRead : NodeViewModel
  {
    public static string UIName = Properties.Resources.blModbusRTUInputRR;
    int InputsCount = 0;
    int OutputsCount = 1;

    public Block_ModbusRtuInputRegRead()
      : base()
    {
      Name = UIName;
      original_UIName = UIName;
      OutputConnectors.Add(new ConnectorViewModel("Value"));

      Parameters.Add(new ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr + ":", (ushort)1));
      Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
      Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
      Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormat + ":", eModbusDataFormat.Unsigned16bit));
    }

    #region Properties
    [Category("Element"), ReadOnly(false), LDisplayName("pSlaveAddr"), LDescription("pSlaveAddrDescr")]
    public UInt16 SlaveAddr
    {
      get { return Parameters[0].Value; }
      set
      {
        // 1 to 247 is the Modbus range for individual slave addresses; 0 and anything above 247
        // are rejected, e.g. setting 248 keeps the previous address.
        if (value < 1 || value > 247) return;
        if (Parameters[0].Value == value) return;
        Parameters[0].Value = value;
      }
    }

    [Category("Element"), ReadOnly(false), LDisplayName("pRegAddr"), LDescription("pRegAddrDescr")]
    public UInt16 RegAddr
    {
      get { return Parameters[1].Value; }
      set
      {
        if (value < 0 || value > 0xFFFF) return;
        if (Parameters[1].Value == value) return;
        Parameters[1].Value = value;
      }
    }

    [Category("Element"), ReadOnly(false), LDisplayName("pPollSpeed"), LDescription("pPollSpeedDescr")]
    public eModbusPollingSpeed PollSpeed
    {
      get { return Parameters[2].Value; }
      set
      {
        // Casting to int catches enum values outside 0 to 4 that an integer cast can produce, e.g.
        // a value cast from 7 is ignored and the old speed stays.
        if ((int)value < 0 || (int)value > 4) return;
        if (Parameters[2].Value == value) return;
        Parameters[2].Value = value;
      }
    }

    [Category("Element"), ReadOnly(false), LDisplayName("pFormat"), LDescription("pFormatDescr")]
    public eModbusDataFormat Format
    {
      get { return Parameters[3].Value; }
      set
      {
        // Only 0 and 1 are accepted; a value cast from 2 or higher is ignored and the previous
        // format stays.
        if ((int)value < 0 || (int)value > 1) return;
        if (Parameters[3].Value == value) return;
        Parameters[3].Value = value;
      }
    }
    #endregion
  }
}
