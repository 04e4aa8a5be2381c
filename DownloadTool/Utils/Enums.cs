/*
 * Enumerations shared by the display widgets, the binary UI config and the logic-scheme blocks.
 */
using System;

namespace Utils
{
    /// <summary>Widget kinds; the numbers are the type codes of the binary UI config.</summary>
    public enum WidgetType
    {
        /// <summary>
        /// None is the only negative member; ViewElement.wType renames a fresh element only for
        /// values of 0 and up, so None leaves the default name in place.
        /// </summary>
        None = -1,
        Icon = 0,
        Text = 1,
        Button = 2,
        Slider = 3,
        Bar = 4,
        Switch = 5,
        ImageButton = 6,
        Input = 7,
        /// <summary>
        /// The codes run from 0 to 8 with no gaps.
        /// </summary>
        ButtonArray = 8
    }

    /// <summary>Font sizes, valued at their point size.</summary>
    public enum eFontSize
    {
        /// <summary>
        /// Each member's value is its point size. ViewButton.WriteToStream writes (int)FontSize, so
        /// F16 is written as 16, while LVGL.FontSize2Lvgl receives the member itself.
        /// </summary>
        F8 = 8, F10 = 10, F12 = 12, F14 = 14, F16 = 16, F20 = 20,
        F24 = 24, F28 = 28, F32 = 32, F36 = 36, F42 = 42, F48 = 48
    }

    public enum eAlignment
    {
        /// <summary>
        /// With no explicit values the members count from 0: Left 0, Center 1, Right 2.
        /// </summary>
        Left, Center, Right
    }

    /// <summary>The user variables; the value is the index into MainVar.USER_VAR (holding register).</summary>
    public enum eUserVarId
    {
        /// <summary>
        /// Values count from 0 in declaration order, so the HR suffix equals the value and the
        /// leading number is one more. For example, UserVar_1_HR0 is 0 and UserVar_100_HR99 is 99.
        /// ViewButton writes the value as a UInt16.
        /// </summary>
        UserVar_1_HR0, UserVar_2_HR1, UserVar_3_HR2, UserVar_4_HR3, UserVar_5_HR4, UserVar_6_HR5, UserVar_7_HR6, UserVar_8_HR7, UserVar_9_HR8, UserVar_10_HR9,
        UserVar_11_HR10, UserVar_12_HR11, UserVar_13_HR12, UserVar_14_HR13, UserVar_15_HR14, UserVar_16_HR15, UserVar_17_HR16, UserVar_18_HR17, UserVar_19_HR18, UserVar_20_HR19,
        UserVar_21_HR20, UserVar_22_HR21, UserVar_23_HR22, UserVar_24_HR23, UserVar_25_HR24, UserVar_26_HR25, UserVar_27_HR26, UserVar_28_HR27, UserVar_29_HR28, UserVar_30_HR29,
        UserVar_31_HR30, UserVar_32_HR31, UserVar_33_HR32, UserVar_34_HR33, UserVar_35_HR34, UserVar_36_HR35, UserVar_37_HR36, UserVar_38_HR37, UserVar_39_HR38, UserVar_40_HR39,
        UserVar_41_HR40, UserVar_42_HR41, UserVar_43_HR42, UserVar_44_HR43, UserVar_45_HR44, UserVar_46_HR45, UserVar_47_HR46, UserVar_48_HR47, UserVar_49_HR48, UserVar_50_HR49,
        UserVar_51_HR50, UserVar_52_HR51, UserVar_53_HR52, UserVar_54_HR53, UserVar_55_HR54, UserVar_56_HR55, UserVar_57_HR56, UserVar_58_HR57, UserVar_59_HR58, UserVar_60_HR59,
        UserVar_61_HR60, UserVar_62_HR61, UserVar_63_HR62, UserVar_64_HR63, UserVar_65_HR64, UserVar_66_HR65, UserVar_67_HR66, UserVar_68_HR67, UserVar_69_HR68, UserVar_70_HR69,
        UserVar_71_HR70, UserVar_72_HR71, UserVar_73_HR72, UserVar_74_HR73, UserVar_75_HR74, UserVar_76_HR75, UserVar_77_HR76, UserVar_78_HR77, UserVar_79_HR78, UserVar_80_HR79,
        UserVar_81_HR80, UserVar_82_HR81, UserVar_83_HR82, UserVar_84_HR83, UserVar_85_HR84, UserVar_86_HR85, UserVar_87_HR86, UserVar_88_HR87, UserVar_89_HR88, UserVar_90_HR89,
        UserVar_91_HR90, UserVar_92_HR91, UserVar_93_HR92, UserVar_94_HR93, UserVar_95_HR94, UserVar_96_HR95, UserVar_97_HR96, UserVar_98_HR97, UserVar_99_HR98, UserVar_100_HR99
    }

    /// <summary>Parameter types of the logic-scheme blocks: the .NET type name with '.' written '_'.</summary>
    public enum eParameterType
    {
        /// <summary>
        /// Values follow declaration order, from System_Boolean at 0 to System_UIntPtr at 16, so
        /// inserting a member here shifts the value of every later one.
        /// </summary>
        System_Boolean, System_Byte, System_SByte, System_Char, System_Int16, System_Int32, System_Int64,
        System_UInt16, System_UInt32, System_UInt64, System_Single, System_Double, System_Decimal,
        System_Object, System_String, System_IntPtr, System_UIntPtr
    }

    /// <summary>
    /// Leonis is the only member, with value 0.
    /// </summary>
    public enum eModule { Leonis }

    /// <summary>
    /// Channel1 is 0 through Channel4 at 3. The same four names repeat in each channel enum below,
    /// but each is a separate type, so moving a value between them needs a cast.
    /// </summary>
    public enum eChannelsAnalogInputs { Channel1, Channel2, Channel3, Channel4 }

    public enum eChannelsAnalogOutputs { Channel1, Channel2, Channel3, Channel4 }

    public enum eChannelsDigitalInputs { Channel1, Channel2, Channel3, Channel4 }

    public enum eChannelsDigitalOutputs { Channel1, Channel2, Channel3, Channel4 }

    public enum eChannelsCustom4BitBus { Channel1, Channel2, Channel3, Channel4 }

    public enum eInternalSensorValue { Temp_C }

    public enum eDeviceInfoType { SecSinceLastTouch }

    /// <summary>
    /// Members carry their declaration index, from VerySlow at 0 to UltraHigh at 6.
    /// </summary>
    public enum eModbusPollingSpeed { VerySlow, Slow, Medium, Fast, VeryFast, Ultra, UltraHigh }

    public enum eModbusDataFormat { Unsigned16bit, Signed16bit, Float }

    public enum eModbus32BitDataFormat { UnsignedInt32bit, INT32bit, UINT32bit, IEEE_Float32bit }

    public enum eModbus32BitByteOrder { Normal_Order, BE_NoByteSwap, LE_ByteSwap, LE_WordSwap }

    public enum eModbusCoilWriteFunction { FC05, FC15 }

    public enum eModbusHRWriteFunction { FC06, FC16 }

    /// <summary>
    /// Flags: each day is its own bit, so days combine with |. For example, Monday | Friday is 1 +
    /// 16 = 17, all seven days give 127, and None (0) means no day.
    /// </summary>
    [Flags]
    public enum WeekDaysEnum
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
