/*
 * Holds the value enumerations used by the tool: display element modes and types, Modbus function
 * codes, device type codes, value dividers, and the commands of the logic scheme debug protocol.
 * Most members carry explicit numbers and display attributes that take resource keys, so the
 * numeric value, not the declaration order, is what a cast to int yields.
 */
namespace DownloadTool
{
    public enum eSingleButtonModeOutputType
    {
        [LEnumDisplayName("eBit")]
        Bit = 0,

        [LEnumDisplayName("eBitPosition")]
        BitPosition = 1,
    }

    /// <summary>
    /// Modbus function codes
    /// </summary>
    public enum Registers
    {
        ReadCoils = 1,         // Function code 0x01
        ReadDI = 2,            // Function code 0x02
        ReadHolding = 3,       // Function code 0x03
        ReadInput = 4,         // Function code 0x04
        WriteSingleCoil = 5,   // Function code 0x05
        WriteHolding = 6,      // Function code 0x06
        WriteMultiCoils = 15,  // Function code 0x0F
        WriteMultiHolding = 16 // Function code 0x10
    }

    /// <summary>
    /// The values are assigned explicitly, so casting to int yields exactly these codes, and
    /// changing one changes anything stored or compared by value.
    /// </summary>
    public enum eDevType
    {
        Leonis = 2161,
        LeonisMaster = 2165,
    }

    /// <summary>
    /// Each member's value equals the divisor it names, so a cast gives the factor directly:
    /// (int)eDivider.d100 is 100. The display names are the digits themselves, given through
    /// EnumDisplayName rather than the key-based LEnumDisplayName.
    /// </summary>
    public enum eDivider
    {
        [EnumDisplayName("1")]
        d1 = 1,

        [EnumDisplayName("10")]
        d10 = 10,

        [EnumDisplayName("100")]
        d100 = 100,

        [EnumDisplayName("1000")]
        d1000 = 1000,
    }

    /// <summary>
    /// The numbering skips 1 and 2, so a member's position differs from its value: Time is the
    /// second member but equals 3.
    /// </summary>
    public enum eInputType
    {
        [LDescription("pInputTypeNumber")]
        [LEnumDisplayName("pInputTypeNumber")]
        Number = 0,

        [LDescription("pInputTypeTime")]
        [LEnumDisplayName("pInputTypeTime")]
        Time = 3,
    }

    /// <summary>
    /// The values are sparse, and each LDescription key ends in its member's number. For example,
    /// T_C = 16 uses pTextType16 and CO2 = 32 uses pTextType32.
    /// </summary>
    public enum eTextType
    {
        [LDescription("pTextType1")]
        [LEnumDisplayName("eFixedText")]
        Fixed_Text = 1,

        [LDescription("pTextType2")]
        [LEnumDisplayName("eIndexedText")]
        Indexed_Text = 2,

        [LDescription("pTextType3")]
        [LEnumDisplayName("eHRText")]
        HR_Text = 3,

        [LDescription("pTextType6")]
        [LEnumDisplayName("eUserVarValue")]
        UserVar_Value = 6,

        [LDescription("pTextType10")]
        [LEnumDisplayName("eTime")]
        Time = 10,

        [LDescription("pTextType11")]
        [LEnumDisplayName("eDate")]
        Date = 11,

        [LDescription("pTextType16")]
        [LEnumDisplayName("eTemperatureC")]
        T_C = 16,

        [LDescription("pTextType17")]
        [LEnumDisplayName("eTemperatureF")]
        T_F = 17,

        [LDescription("pTextType20")]
        [LEnumDisplayName("eRHumidity")]
        RH = 20,

        [LDescription("pTextType21")]
        [LEnumDisplayName("eAHumidity")]
        AH = 21,

        [LDescription("pTextType26")]
        [LEnumDisplayName("eDewpointC")]
        Dewpoint_C = 26,

        [LDescription("pTextType27")]
        [LEnumDisplayName("eDewpointF")]
        Dewpoint_F = 27,

        [LDescription("pTextType32")]
        [LEnumDisplayName("eCO2")]
        CO2 = 32
    }

    public enum eBarType
    {
        Enabled = 1,
    }

    /// <summary>
    /// The values run from 1 to 8 without gaps. Dimming = 4 here has the same number as
    /// eSliderType.Dimming, and OnOff = 1 matches eButtonArrayType.OnOff.
    /// </summary>
    public enum eButtonType
    {
        [LEnumDisplayName("eOnOff")]
        OnOff = 1,

        [LEnumDisplayName("eIncrement")]
        Increment = 2,

        [LEnumDisplayName("eDecrement")]
        Decrement = 3,

        [LEnumDisplayName("eDimming")]
        Dimming = 4,

        [LEnumDisplayName("eSingleStepInc")]
        Single_Step_Increment = 5,

        [LEnumDisplayName("eSingleStepDec")]
        Single_Step_Decrement = 6,

        [LEnumDisplayName("eScroll")]
        Scroll = 7,

        [LEnumDisplayName("eOnDuringPress")]
        OnDuringPress = 8,
    }

    public enum eSliderType
    {
        [LEnumDisplayName("eSl_Dimming")]
        Dimming = 4,
    }

    public enum eButtonArrayType
    {
        [LEnumDisplayName("eOnOff")]
        OnOff = 1,
    }

    public enum eIconType
    {
        [LEnumDisplayName("eIconFixed")]
        Fixed = 1,

        [LEnumDisplayName("eIconIndexed")]
        Indexed = 3,
    }

	/// <summary>
	/// Only NO_CMD is numbered explicitly, as 0, and the rest count upward from it:
	/// CMD_CREATE_BLOCK is 1 and CMD_CHANGE_ACTVE_SCHEME is 12. Inserting a member in the middle
	/// shifts every later value.
	/// </summary>
	public enum eLogicSchemeRTDebugCMD
    {
        NO_CMD = 0,
        CMD_CREATE_BLOCK,
        CMD_CHANGE_BLOCK_TITLE,
        CMD_CHANGE_BLOCK_XY,
        CMD_DELETE_BLOCK,
        CMD_CREATE_LINK,
        CMD_DELETE_LINK,
        CMD_CREATE_SCHEME,
        CMD_CHANGE_SCHEME_TITLE,
        CMD_DELETE_SCHEME,
        CMD_CHANGE_PARAM,
        CMD_SAVE_CONFIG,
        CMD_CHANGE_ACTVE_SCHEME,
    };
}
