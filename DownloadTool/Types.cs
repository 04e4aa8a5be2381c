namespace DownloadTool
{
    /// <summary>
    /// Used to differentiate the possible uservar data formats for reading in a uservar.
    /// Current options are unsigned or signed 16-bit integers and 32-bit floats in different byte orders.
    /// </summary>
    public enum eUserVarDataFormat
    {
        [LEnumDisplayName("eUint16")]
        UNSIGNED_16,
        [LEnumDisplayName("eInt16")]
        SIGNED_16,
        [LEnumDisplayName("eFloat32_BE")]
        FLOAT_32_BE,
        [LEnumDisplayName("eFloat32_LE")]
        FLOAT_32_LE,
        [LEnumDisplayName("eFloat32_BE_ByteSwap")]
        FLOAT_32_BE_ByteSwap,
        [LEnumDisplayName("eFloat32_LE_ByteSwap")]
        FLOAT_32_LE_ByteSwap,
    }

    /// <summary>
    /// Used to differentiate the possible options for formatting a uservar for display.
    /// </summary>
    public enum eUserVarFormatOptions
    {
        [LEnumDisplayName("eUseCustom")]
        USERVAR_FORMAT_CUSTOM_FORMAT_STR,
        [EnumDisplayName("%f")]
        USERVAR_FORMAT_f,
        [EnumDisplayName("%.0f")]
        USERVAR_FORMAT_0f,
        [EnumDisplayName("%.1f")]
        USERVAR_FORMAT_1f,
        [EnumDisplayName("%.2f")]
        USERVAR_FORMAT_2f,
        [EnumDisplayName("%.3f")]
        USERVAR_FORMAT_3f,
    }
}
