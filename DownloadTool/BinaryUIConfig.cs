/*
 * Builds the binary UI configuration as a flat array of 16-bit words, and reads tagged properties
 * back from such an array. MakeBinaryUIConfig puts a leading word in front of the screen data from
 * SerializeScreens; that word holds the count of words after it. It also turns any exception into
 * a null result plus a message. SerializeScreens writes the screen count and then each screen's
 * words in index order, taken from the static Device3.Screens list. Optional properties use one
 * layout when written and when read: a header word with the property type in the high byte and the
 * payload length in the low byte, followed by that many payload words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utils;

namespace DownloadTool
{
    public static partial class BinaryUIConfig
    {
        /// <summary>
        /// On success, returns the array and sets err to the empty string. On any exception thrown
        /// while serializing, returns null and puts the exception message in err, so callers must
        /// check for null before using the result.
        /// </summary>
        public static ushort[] MakeBinaryUIConfig(Device3 dev, out string err)
        {
            try
            {
                List<ushort> list = new List<ushort>();
                // add length of the data in following ushorts
                list.Add(0);
                // The zero added above is only a placeholder, because the length is known only
                // after all screens are appended.
                list.AddRange(SerializeScreens(dev));
                // Replaces the placeholder with the number of words that follow it, not counting
                // itself. For example, if SerializeScreens returns 10 words, the list holds 11 and
                // the first word becomes 10.
                list[0] = (ushort)(list.Count - 1);

                err = "";
                return list.ToArray();
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Only AuxScreenCount is read from dev; the panels come from the static Device3.Screens
        /// list, so the result describes every screen in that list whichever Device3 is passed.
        /// </summary>
        public static ushort[] SerializeScreens(Device3 dev)
        {
            List<ushort> list = new List<ushort>();
            // add number of screens to the list
            list.Add((ushort)(dev.AuxScreenCount + 1));
            // Runs from 0 to AuxScreenCount inclusive so the main screen at index 0 is included;
            // with three screens the count word is 3 and indexes 0, 1 and 2 are written. With an
            // empty list the count word still reads 1 and Screens[0] throws, which
            // MakeBinaryUIConfig reports through err.
            for (int screenIndex = 0; screenIndex <= dev.AuxScreenCount; screenIndex++)
            {
                list.AddRange(SerializeScreen(Device3.Screens[screenIndex].DisplayPanel, screenIndex));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Encodes a property whose payload is exactly one word: the header carries the type in the
        /// high byte and a length of 1 in the low byte. For a type of 3 the header is 0x0301,
        /// followed by the value.
        /// </summary>
        private static ushort[] EncodeOptionalPropertySingleReg(Utils.PropertyType type, ushort value)
        {
            List<ushort> list = new List<ushort>();
            // The shift moves the type into the high byte, and the cast to ushort keeps only the
            // type's low 8 bits there.
            ushort item = (ushort)((ushort)type << 8);
            item += 1;
            list.Add(item);
            list.Add(value);

            return list.ToArray();
        }


        /// <summary>
        /// Uses the same layout as the single-word form, with the array length in the low byte. The
        /// payload must therefore be at most 255 words for DecodeOptionalPropertyMultiReg to read
        /// the header back as written. A type of 3 with a 4-word array gives the header 0x0304
        /// followed by the four words.
        /// </summary>
        private static ushort[] EncodeOptionalPropertyMultiReg(Utils.PropertyType type, ushort[] value)
        {
            List<ushort> list = new List<ushort>();
            ushort item = (ushort)((ushort)type << 8);
            item += (ushort)value.Length;
            list.Add(item);
            list.AddRange(value);

            return list.ToArray();
        }

        /// <summary>
        /// Reads the property whose header sits at data[start] and returns its type with the
        /// decoded value. start is passed by ref and, for each type in the switch, moves past the
        /// header and the declared payload, so a caller can decode properties one after another. A
        /// type not listed in the switch returns a null value and leaves start where it was.
        /// </summary>
        private static KeyValuePair<Utils.PropertyType, object> DecodeOptionalPropertyMultiReg(ushort[] data, ref int start)
        {
            Utils.PropertyType type = (Utils.PropertyType)(data[start] >> 8);
            // The cast to byte keeps the low 8 bits, which hold the payload length written by the
            // encoders; a header of 0x0304 gives type 3 and length 4.
            byte length = (byte)data[start];
            dynamic value = null;

            switch (type)
            {
                // string properties 
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_0:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_1:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_2:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_3:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_4:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_5:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_6:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_7:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_8:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_9:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_10:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_11:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_12:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_13:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_14:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_15:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_16:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_17:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_18:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_19:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_20:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_21:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_22:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_23:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_24:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_25:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_26:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_27:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_28:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_29:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_30:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_31:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_32:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_33:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_34:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_35:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_36:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_37:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_38:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_39:
                case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_BEFORE:
                case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_AFTER:
                case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_CUSTOM_FORMAT:
                case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_FIXED_TEXT:
                case Utils.PropertyType.PROPERTY_TYPE_BUTTON_STRING_RELEASED_TEXT:
                case Utils.PropertyType.PROPERTY_TYPE_BUTTON_STRING_PRESSED_TEXT:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_40:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_41:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_42:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_43:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_44:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_45:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_46:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_47:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_48:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_49:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_50:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_51:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_52:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_53:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_54:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_55:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_56:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_57:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_58:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_59:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_60:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_61:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_62:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_63:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_64:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_65:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_66:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_67:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_68:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_69:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_70:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_71:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_72:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_73:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_74:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_75:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_76:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_77:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_78:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_79:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_80:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_81:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_82:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_83:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_84:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_85:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_86:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_87:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_88:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_89:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_90:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_91:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_92:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_93:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_94:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_95:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_96:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_97:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_98:
                case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_99:
                    // The string is decoded starting at the first payload word, just after the
                    // header.
                    value = Common.DeserializeParameter(eParameterType.System_String, data, start + 1);
                    // Skips the header plus the declared payload, regardless of how many words the
                    // string decoder used: a header at index 10 with length 5 leaves start at 16.
                    start += (length + 1);
                    break;

                // multi-registers properties : system colors and opacity properties
                case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                case Utils.PropertyType.PROPERTY_TYPE_BACK_OPACITY:
                case Utils.PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565:
                case Utils.PropertyType.PROPERTY_TYPE_TEXT_OPACITY:
                case Utils.PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565:
                case Utils.PropertyType.PROPERTY_TYPE_INDICATOR_OPACITY:
                case Utils.PropertyType.PROPERTY_TYPE_KNOB_COLOR_RGB565:
                case Utils.PropertyType.PROPERTY_TYPE_KNOB_OPACITY:
                case Utils.PropertyType.PROPERTY_TYPE_BORDER_COLOR_RGB565:
                case Utils.PropertyType.PROPERTY_TYPE_BUTTON_BACK_COLOR_RGB565_PRESSED:
                case Utils.PropertyType.PROPERTY_TYPE_BUTTON_TEXT_COLOR_RGB565_PRESSED:
                case Utils.PropertyType.PROPERTY_TYPE_BUTTON_ARRAY_BUTTON_COLOR_RGB565_RELEASED:
                case Utils.PropertyType.PROPERTY_TYPE_BUTTON_ARRAY_BUTTON_COLOR_RGB565_PRESSED:
                    // Every type in this group is decoded from the first payload word alone, as an
                    // RGB565 colour through MainVar.RGB565_to_Color.
                    value = MainVar.RGB565_to_Color(data[start + 1]);
                    // Moves past the whole declared length, even when it is longer than the one
                    // word read.
                    start = start + (length + 1);
                    break;

                case Utils.PropertyType.PROPERTY_TYPE_TEXT_ALIGNMENT:
                    // The raw word is cast straight to the enum, with no check that it names a
                    // defined member.
                    value = (Utils.eAlignment)data[start + 1];
                    start = start + (length + 1);
                    break;

                case Utils.PropertyType.PROPERTY_TYPE_FONT_SIZE:
                    value = (Utils.eFontSize)data[start + 1];
                    start = start + (length + 1);
                    break;

                case Utils.PropertyType.PROPERTY_TYPE_BORDER_PADDING:
                    // Casting to short reads the word as signed, so 0xFFFF becomes -1.
                    value = (short)data[start + 1];
                    start = start + (length + 1);
                    break;

                case Utils.PropertyType.PROPERTY_TYPE_GAP:
                    // Decoded the same way as the border padding, as a signed word.
                    value = (short)data[start + 1];
                    start = start + (length + 1);
                    break;
            }
            // The dynamic value is boxed into the object slot of the pair; for an unhandled type
            // that slot is null.
            return new KeyValuePair<Utils.PropertyType, object>(type, value);
        }
    }
}
