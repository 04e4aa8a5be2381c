using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NetworkModel;

using Utils;

namespace DownloadTool
{
    public static partial class BinaryUIConfig
    {
        private static ushort[] SerializeScreen(DisplayPanel dev, int screenId)
        {
            List<ushort> config = new List<ushort>();

            config.Add((ushort)screenId);                           // Screen ID (used for selecting it in the download utility .exe and in the device response message)
            config.Add(0);                                          // Placeholder for the count of widgets

            int alertsLengthPosition = config.Count;
            config.Add(0);                                          // Placeholder for the count of optional screen properties.
            int alertsStartingPosition = config.Count;

            config.Add(0);										    // Placeholder for the length of the alerts field.
            config.Add(dev.ScreenPassword);                 	    // Screen password
            config.Add(0);                                          // No more alerts.

            config[alertsStartingPosition] = (ushort)(config.Count - alertsStartingPosition - 1);   // Calculate number of reg in the 'alerts' section and update the size.

            ushort count_props = 0;
            if (!String.IsNullOrEmpty(dev.Text_1)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_0, Common.SerializeParameter(dev.Text_1))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_2)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_1, Common.SerializeParameter(dev.Text_2))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_3)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_2, Common.SerializeParameter(dev.Text_3))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_4)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_3, Common.SerializeParameter(dev.Text_4))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_5)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_4, Common.SerializeParameter(dev.Text_5))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_6)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_5, Common.SerializeParameter(dev.Text_6))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_7)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_6, Common.SerializeParameter(dev.Text_7))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_8)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_7, Common.SerializeParameter(dev.Text_8))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_9)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_8, Common.SerializeParameter(dev.Text_9))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_10)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_9, Common.SerializeParameter(dev.Text_10))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_11)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_10, Common.SerializeParameter(dev.Text_11))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_12)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_11, Common.SerializeParameter(dev.Text_12))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_13)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_12, Common.SerializeParameter(dev.Text_13))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_14)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_13, Common.SerializeParameter(dev.Text_14))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_15)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_14, Common.SerializeParameter(dev.Text_15))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_16)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_15, Common.SerializeParameter(dev.Text_16))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_17)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_16, Common.SerializeParameter(dev.Text_17))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_18)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_17, Common.SerializeParameter(dev.Text_18))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_19)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_18, Common.SerializeParameter(dev.Text_19))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_20)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_19, Common.SerializeParameter(dev.Text_20))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_21)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_20, Common.SerializeParameter(dev.Text_21))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_22)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_21, Common.SerializeParameter(dev.Text_22))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_23)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_22, Common.SerializeParameter(dev.Text_23))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_24)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_23, Common.SerializeParameter(dev.Text_24))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_25)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_24, Common.SerializeParameter(dev.Text_25))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_26)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_25, Common.SerializeParameter(dev.Text_26))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_27)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_26, Common.SerializeParameter(dev.Text_27))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_28)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_27, Common.SerializeParameter(dev.Text_28))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_29)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_28, Common.SerializeParameter(dev.Text_29))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_30)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_29, Common.SerializeParameter(dev.Text_30))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_31)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_30, Common.SerializeParameter(dev.Text_31))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_32)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_31, Common.SerializeParameter(dev.Text_32))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_33)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_32, Common.SerializeParameter(dev.Text_33))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_34)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_33, Common.SerializeParameter(dev.Text_34))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_35)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_34, Common.SerializeParameter(dev.Text_35))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_36)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_35, Common.SerializeParameter(dev.Text_36))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_37)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_36, Common.SerializeParameter(dev.Text_37))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_38)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_37, Common.SerializeParameter(dev.Text_38))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_39)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_38, Common.SerializeParameter(dev.Text_39))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_40)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_39, Common.SerializeParameter(dev.Text_40))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_41)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_40, Common.SerializeParameter(dev.Text_41))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_42)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_41, Common.SerializeParameter(dev.Text_42))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_43)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_42, Common.SerializeParameter(dev.Text_43))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_44)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_43, Common.SerializeParameter(dev.Text_44))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_45)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_44, Common.SerializeParameter(dev.Text_45))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_46)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_45, Common.SerializeParameter(dev.Text_46))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_47)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_46, Common.SerializeParameter(dev.Text_47))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_48)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_47, Common.SerializeParameter(dev.Text_48))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_49)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_48, Common.SerializeParameter(dev.Text_49))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_50)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_49, Common.SerializeParameter(dev.Text_50))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_51)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_50, Common.SerializeParameter(dev.Text_51))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_52)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_51, Common.SerializeParameter(dev.Text_52))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_53)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_52, Common.SerializeParameter(dev.Text_53))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_54)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_53, Common.SerializeParameter(dev.Text_54))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_55)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_54, Common.SerializeParameter(dev.Text_55))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_56)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_55, Common.SerializeParameter(dev.Text_56))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_57)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_56, Common.SerializeParameter(dev.Text_57))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_58)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_57, Common.SerializeParameter(dev.Text_58))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_59)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_58, Common.SerializeParameter(dev.Text_59))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_60)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_59, Common.SerializeParameter(dev.Text_60))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_61)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_60, Common.SerializeParameter(dev.Text_61))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_62)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_61, Common.SerializeParameter(dev.Text_62))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_63)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_62, Common.SerializeParameter(dev.Text_63))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_64)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_63, Common.SerializeParameter(dev.Text_64))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_65)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_64, Common.SerializeParameter(dev.Text_65))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_66)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_65, Common.SerializeParameter(dev.Text_66))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_67)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_66, Common.SerializeParameter(dev.Text_67))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_68)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_67, Common.SerializeParameter(dev.Text_68))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_69)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_68, Common.SerializeParameter(dev.Text_69))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_70)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_69, Common.SerializeParameter(dev.Text_70))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_71)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_70, Common.SerializeParameter(dev.Text_71))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_72)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_71, Common.SerializeParameter(dev.Text_72))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_73)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_72, Common.SerializeParameter(dev.Text_73))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_74)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_73, Common.SerializeParameter(dev.Text_74))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_75)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_74, Common.SerializeParameter(dev.Text_75))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_76)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_75, Common.SerializeParameter(dev.Text_76))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_77)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_76, Common.SerializeParameter(dev.Text_77))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_78)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_77, Common.SerializeParameter(dev.Text_78))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_79)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_78, Common.SerializeParameter(dev.Text_79))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_80)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_79, Common.SerializeParameter(dev.Text_80))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_81)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_80, Common.SerializeParameter(dev.Text_81))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_82)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_81, Common.SerializeParameter(dev.Text_82))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_83)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_82, Common.SerializeParameter(dev.Text_83))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_84)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_83, Common.SerializeParameter(dev.Text_84))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_85)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_84, Common.SerializeParameter(dev.Text_85))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_86)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_85, Common.SerializeParameter(dev.Text_86))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_87)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_86, Common.SerializeParameter(dev.Text_87))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_88)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_87, Common.SerializeParameter(dev.Text_88))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_89)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_88, Common.SerializeParameter(dev.Text_89))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_90)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_89, Common.SerializeParameter(dev.Text_90))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_91)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_90, Common.SerializeParameter(dev.Text_91))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_92)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_91, Common.SerializeParameter(dev.Text_92))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_93)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_92, Common.SerializeParameter(dev.Text_93))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_94)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_93, Common.SerializeParameter(dev.Text_94))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_95)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_94, Common.SerializeParameter(dev.Text_95))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_96)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_95, Common.SerializeParameter(dev.Text_96))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_97)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_96, Common.SerializeParameter(dev.Text_97))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_98)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_97, Common.SerializeParameter(dev.Text_98))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_99)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_98, Common.SerializeParameter(dev.Text_99))); ++count_props; }
            if (!String.IsNullOrEmpty(dev.Text_100)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_SCREEN_STRING_99, Common.SerializeParameter(dev.Text_100))); ++count_props; }
            config[alertsLengthPosition] = count_props;

            ushort widg_count = 0;
            foreach (Control widget in dev.Widgets)
            {
                if ((widget as ViewIcon) != null)
                {
                    ViewIcon w = (widget as ViewIcon);
                    config.Add((ushort)WidgetType.Icon);                // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add((ushort)w.IconType);                     // Predefined icons collection used as first picture of the Indexed animation.
                    config.Add(0);										// Obsolete parameter.
                    config.Add(w.Picture_Id_1);                         // ID of the picture associated to indexed value 0.
                    if (w.IconType == eIconType.Indexed)
                    {
                        config.Add(w.Picture_Id_2);                     // ID of the picture associated to indexed value 1.
                        config.Add(w.Picture_Id_3);                     // ID of the picture associated to indexed value 2.
                        config.Add(w.Picture_Id_4);                     // ID of the picture associated to indexed value 3.
                        config.Add(w.Picture_Id_5);                     // ID of the picture associated to indexed value 4.
                        config.Add(w.Picture_Id_6);                     // ID of the picture associated to indexed value 5.
                        config.Add(w.Picture_Id_7);                     // ID of the picture associated to indexed value 6.
                        config.Add(w.Picture_Id_8);                     // ID of the picture associated to indexed value 7.
                        config.Add(w.Picture_Id_9);                     // ID of the picture associated to indexed value 8.
                        config.Add(w.Picture_Id_10);                    // ID of the picture associated to indexed value 9.
                    }
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                }
                if ((widget as ViewText) != null)
                {
                    ViewText w = (widget as ViewText);
                    config.Add((ushort)WidgetType.Text);                // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add((ushort)w.TextType);                     // Predefined string collection used as first string of the Indexed Text mode.
                    config.Add((ushort)w.Divider);                      // Current measure unit divider.
                    config.Add((ushort)w.TextFormat);                   // Format for values shown into fixed text.
                    config.Add((ushort)w.DataFormat);                   // Format for dynamic values shown into fixed text.
                    config.Add((ushort)w.FontSize);                     // Font size coefficient (relative to default).
                    config.Add(w.Active);                               // Widget active (1) or not (0).
                    config.Add(0);										// Obsolete parameter.
                    config.Add(w.Predefined_1);						    // ID of predefined string 0.
                    if (w.TextType == eTextType.Indexed_Text)
                    {
                        config.Add(w.Predefined_2);                     // ID of predefined string 1.
                        config.Add(w.Predefined_3);                     // ID of predefined string 2.
                        config.Add(w.Predefined_4);                     // ID of predefined string 3.
                        config.Add(w.Predefined_5);                     // ID of predefined string 4.
                        config.Add(w.Predefined_6);                     // ID of predefined string 5.
                        config.Add(w.Predefined_7);                     // ID of predefined string 6.
                        config.Add(w.Predefined_8);                     // ID of predefined string 7.
                        config.Add(w.Predefined_9);                     // ID of predefined string 8.
                        config.Add(w.Predefined_10);                    // ID of predefined string 9.
                    }
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.BackTextColor, Color.Transparent)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackTextColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.TextColor, (dev.Parent as Device3).UIDefaultTextColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565, MainVar.Color_to_RGB565(w.TextColor))); ++properties_count; }
                    if (w.Alignment != eAlignment.Left) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_TEXT_ALIGNMENT, (ushort)w.Alignment)); ++properties_count; }
                    if (!String.IsNullOrEmpty(w.TextBefore)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_TEXT_STRING_BEFORE, Common.SerializeParameter((AddDblProc(w.TextBefore))))); ++properties_count; }
                    if (!String.IsNullOrEmpty(w.TextAfter)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_TEXT_STRING_AFTER, Common.SerializeParameter((AddDblProc(w.TextAfter))))); ++properties_count; }
                    if (!String.IsNullOrEmpty(w.TextCustomFormat)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_TEXT_STRING_CUSTOM_FORMAT, Common.SerializeParameter(w.TextCustomFormat))); ++properties_count; }
                    if (w.TextType == eTextType.Fixed_Text) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_TEXT_STRING_FIXED_TEXT, Common.SerializeParameter(w.Text))); ++properties_count; }
                    if (w.FontSize != eFontSize.F16) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_FONT_SIZE, Common.SerializeParameter((int)w.FontSize))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewSlider) != null)
                {
                    ViewSlider w = (widget as ViewSlider);
                    config.Add((ushort)WidgetType.Slider);              // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add((ushort)w.SliderType);                   // Type: unsigned (0) or signed (1).
                    config.Add((ushort)w.MinValue);                     // Minimum value of the variable (referred to...see further details).
                    config.Add((ushort)w.MaxValue);                     // Maximum value of the variable (referred to...see further details).
                    config.Add(w.StepSize);                             // Increment/decrement step, used to shift the variable value by a fixed quantity.
                    ushort flags0 = 0;                                  // Bit0 = vertical mode enabled (0 = standard, 1 = vertical mode). 
                    if (w.VerticalMode) flags0 = MainVar.SetBit(flags0, 0);
                    config.Add(flags0);
                    config.Add(0);										// Obsolete parameter.
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.BackColor, MainVar.DefSliderColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.IndicatorColor, MainVar.DefSliderIndColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565, MainVar.Color_to_RGB565(w.IndicatorColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.KnobColor, MainVar.DefSliderKnobColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_KNOB_COLOR_RGB565, MainVar.Color_to_RGB565(w.KnobColor))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewButton) != null)
                {
                    ViewButton w = (widget as ViewButton);
                    config.Add((ushort)WidgetType.Button);              // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add((ushort)w.ButtonType);                   // Type: standard (0) or indexed(1).
                    config.Add((ushort)w.MinValue);                     // Minimum shifted value of the variable.
                    config.Add((ushort)w.MaxValue);                     // Maximum shifted value of the variable.
                    config.Add(w.StepSize);                             // Used to shift the variable value by a fixed quantity.
                    ushort flags0 = 0;                                  // Bit0 = virtual mode enabled (0 = standard, 1 = virtual mode).
                    if (w.VirtualMode) flags0 = MainVar.SetBit(flags0, 0);
                    if (w.ToggleMode) flags0 = MainVar.SetBit(flags0, 1);
                    config.Add(flags0);
                    config.Add(0xFFFF);
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.ButtonColor, MainVar.DefButtonColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.ButtonColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.ButtonColorPressed, MainVar.DefButtonColorPressed)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BUTTON_BACK_COLOR_RGB565_PRESSED, MainVar.Color_to_RGB565(w.ButtonColorPressed))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.TextColor, MainVar.DefButtonTextColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565, MainVar.Color_to_RGB565(w.TextColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.TextColorPressed, MainVar.DefButtonTextColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BUTTON_TEXT_COLOR_RGB565_PRESSED, MainVar.Color_to_RGB565(w.TextColorPressed))); ++properties_count; }
                    if (!String.IsNullOrEmpty(w.Text)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_BUTTON_STRING_RELEASED_TEXT, Common.SerializeParameter(w.Text))); ++properties_count; }
                    if (!String.IsNullOrEmpty(w.TextPressed)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_BUTTON_STRING_PRESSED_TEXT, Common.SerializeParameter(w.TextPressed))); ++properties_count; }
                    if (w.FontSize != eFontSize.F16) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_FONT_SIZE, Common.SerializeParameter((int)w.FontSize))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewSwitch) != null)
                {
                    ViewSwitch w = (widget as ViewSwitch);
                    config.Add((ushort)WidgetType.Switch);              // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add(0);                                      // Type: standard (0).
                    config.Add((ushort)w.ValueOff);                     // Value to be used when switch is off.
                    config.Add((ushort)w.ValueOn);                      // Value to be used when switch is on.
                    config.Add(0);										// Obsolete parameter.
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.BackColorOn, MainVar.DefSwitchColorOn)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackColorOn))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.BackColorOff, MainVar.DefSwitchColorOff)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackColorOff))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.KnobColor, MainVar.DefSwitchKnobColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_KNOB_COLOR_RGB565, MainVar.Color_to_RGB565(w.KnobColor))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewBar) != null)
                {
                    ViewBar w = (widget as ViewBar);
                    config.Add((ushort)WidgetType.Bar);                 // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.                    
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add(0);                                      // Type: unsigned (0) or signed (1).
                    config.Add((ushort)w.MinValue);                     // Minimum value of the variable (referred to...see further details).
                    config.Add((ushort)w.MaxValue);                     // Maximum value of the variable (referred to...see further details).
                    config.Add(w.StepSize);                             // Increment/decrement step, used to shift the variable value by a fixed quantity.
                    ushort flags0 = 0;                                  // Bit0 = vertical mode enabled (0 = standard, 1 = vertical mode). 
                    if (w.VerticalMode) flags0 = MainVar.SetBit(flags0, 0);
                    config.Add(flags0);
                    config.Add(0);										// Obsolete parameter.
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.BackColor, MainVar.DefSliderColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.IndicatorColor, MainVar.DefSliderIndColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565, MainVar.Color_to_RGB565(w.IndicatorColor))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewImageButton) != null)
                {
                    ViewImageButton w = (widget as ViewImageButton);
                    config.Add((ushort)WidgetType.ImageButton);         // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add(0);                                      // Type: standard (0).
                    config.Add((ushort)w.MinValue);                     // Minimum shifted value of the variable.
                    config.Add((ushort)w.MaxValue);                     // Maximum shifted value of the variable.
                    config.Add(w.StepSize);                             // Used to shift the variable value by a fixed quantity.
                    config.Add(0);										// Obsolete parameter.
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.ButtonColor, MainVar.DefButtonColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.ButtonColor))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewInput) != null)
                {
                    ViewInput w = (widget as ViewInput);
                    config.Add((ushort)WidgetType.Input);               // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add((ushort)w.InputType);                    // Type of the input widget.
                    config.Add((ushort)w.FontSize);                     // Font size coefficient (relative to default).
                    ushort flags2 = 0;                                  // Bit0 = hidden edit mode enabled (0 = standard, 1 = hidden edit).
                    if (w.HiddenValueMode) flags2 = MainVar.SetBit(flags2, 0);
                    config.Add(flags2);
                    config.Add(0);										// Obsolete parameter.
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.BackColor, MainVar.DefWidgetBackgroundColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.TextColor, (dev.Parent as Device3).UIDefaultTextColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565, MainVar.Color_to_RGB565(w.TextColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.BorderColor, MainVar.DefWidgetBorderColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BORDER_COLOR_RGB565, MainVar.Color_to_RGB565(w.BorderColor))); ++properties_count; }
                    if (w.BorderPadding != MainVar.DefWidgetBorderPadding) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BORDER_PADDING, (ushort)w.BorderPadding)); ++properties_count; }
                    if (w.FontSize != eFontSize.F16) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_FONT_SIZE, Common.SerializeParameter((int)w.FontSize))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
                if ((widget as ViewButtonArray) != null)
                {
                    ViewButtonArray w = (widget as ViewButtonArray);
                    config.Add((ushort)WidgetType.ButtonArray);         // Widget type id.
                    config.Add(widg_count++);                           // Widget ID.
                    config.Add(0);                                      // Placeholder for number of optional properties.
                    int propertiesCountPosition = config.Count - 1;     // Position in the array of the optional properties count.
                    config.Add(0);                                      // Placeholder for Number of registers following in the widget configuration list.
                    int paramsStartingPosition = config.Count - 1;      // Position in the array where widget-specific properties list begins.
                    config.Add((ushort)w.PositionX);                    // Initial widget X position in pixels
                    config.Add((ushort)w.PositionY);                    // Initial widget Y position in pixels
                    config.Add((ushort)w.Width);                        // Width of widget in pixels
                    config.Add((ushort)w.Height);                       // Height of widget in pixels
                    // Parameters relative to generic variables.
                    config.Add((ushort)w.UserVariableID);               // ID of the menu variable shown/modified through the widget
                    config.Add(0);                                      // Obsolete parameter.
                    config.Add(0);                                      // Obsolete parameter.
                    // Parameters relative to widget-specific settings.
                    config.Add((ushort)w.ButtonArrayType);              // Type: standard (0) or indexed(1).
                    ushort flags1 = 0;                                  // Bit0 = n/a (not used).
                    if (w.ToggleMode) flags1 = MainVar.SetBit(flags1, 1);
                    if (w.SingleToggleMode) flags1 = MainVar.SetBit(flags1, 2);
                    if (w.SingleToggleModeOutputType == eSingleButtonModeOutputType.BitPosition) flags1 = MainVar.SetBit(flags1, 3);
                    config.Add(flags1);
                    config.Add(0);										// Obsolete parameter.
                    config[paramsStartingPosition] = (ushort)(config.Count - paramsStartingPosition - 1);   // Calculate number of reg in the 'params' section and update the size.
                    // Check optional properties and add the relative registers.
                    ushort properties_count = 0;
                    if (!MainVar.ColorsEqual(w.BackColor, MainVar.DefWidgetBackgroundColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565, MainVar.Color_to_RGB565(w.BackColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.ButtonColor, MainVar.DefButtonColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BUTTON_ARRAY_BUTTON_COLOR_RGB565_RELEASED, MainVar.Color_to_RGB565(w.ButtonColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.ButtonColorPressed, MainVar.DefButtonColorPressed)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BUTTON_ARRAY_BUTTON_COLOR_RGB565_PRESSED, MainVar.Color_to_RGB565(w.ButtonColorPressed))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.TextColor, MainVar.DefButtonTextColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565, MainVar.Color_to_RGB565(w.TextColor))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.TextColorPressed, MainVar.DefButtonTextColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BUTTON_TEXT_COLOR_RGB565_PRESSED, MainVar.Color_to_RGB565(w.TextColorPressed))); ++properties_count; }
                    if (!MainVar.ColorsEqual(w.BorderColor, MainVar.DefWidgetBorderColor)) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BORDER_COLOR_RGB565, MainVar.Color_to_RGB565(w.BorderColor))); ++properties_count; }
                    if (w.BorderPadding != MainVar.DefButtonArrayBorderPadding) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_BORDER_PADDING, (ushort)w.BorderPadding)); ++properties_count; }
                    if (w.Gap != MainVar.DefButtonArrayGap) { config.AddRange(EncodeOptionalPropertySingleReg(PropertyType.PROPERTY_TYPE_GAP, (ushort)w.Gap)); ++properties_count; }
                    if (!String.IsNullOrEmpty(w.ButtonArrayText)) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_BUTTON_STRING_RELEASED_TEXT, Common.SerializeParameter(w.ButtonArrayText))); ++properties_count; }
                    if (w.FontSize != eFontSize.F16) { config.AddRange(EncodeOptionalPropertyMultiReg(PropertyType.PROPERTY_TYPE_FONT_SIZE, Common.SerializeParameter((int)w.FontSize))); ++properties_count; }
                    config[propertiesCountPosition] = properties_count;
                }
            }
            config[1] = widg_count;
            return config.ToArray();
        }
    }
}
