/*
 * Decodes a flat array of 16-bit configuration words into display screens and widgets attached to
 * a Device3. A single cursor, ptr, walks the array: first a length word and a screen count. Each
 * screen then has a four-word header, its custom words and its tagged screen parameters. Each
 * widget follows as a four-word header, a seven-word common block, a type-specific block and
 * tagged optional properties. Tagged values come from DecodeOptionalPropertyMultiReg, which takes
 * the cursor by ref. Every branch must consume exactly the words written there, because one word
 * too many or too few shifts every later field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace DownloadTool
{
    /// <summary>
    /// Класс <b>BinaryUIConfig</b> выполняет парсинг файла прошивки, для перевода с
    /// бинарного формата в объекты представления проекта.
    /// </summary>
    public static partial class BinaryUIConfig
    {
        /// <summary>
        /// Производит декодирование UI конфигурации.
        /// </summary>
        /// <param name="cfg">Конфигурация интерфейса.</param>
        /// <param name="dev">Устройство.</param>
        /// <param name="logicScheme">Схема реализации логики UI (not used; typed object so that the loader runs where WPF is absent).</param>
        /// <param name="err">Строка ошибки.</param>
        /// <returns>Результат загрузки конфигурации.</returns>
        public static bool LoadBinaryUIConfig(ushort[] cfg, Device3 dev, object logicScheme, out string err)
        {
            // A null array returns false with the read-error text from resources, before any
            // screen is touched.
            if (cfg == null)
            {
                err = Properties.Resources.ErrUIconfReadError;
                return false;
            }

            // Word 0 holds the number of words after it, so zero means a configuration with no
            // content, and that case gets its own message. A zero-length array is not covered by
            // this check: cfg[0] throws here, outside the try block, and the exception reaches the
            // caller.
            if (cfg[0] == 0)
            {
                err = Properties.Resources.MsgUIconfEmpty;
                return false;
            }

            // Any exception raised while decoding is caught below and turned into false with the
            // exception message. Examples are a read past the end of cfg or a dynamic assignment
            // whose value does not fit its property. Screens and widgets added before that point
            // stay on dev, and nothing here removes them.
            try
            {
                // 
                // Декодирование конфигурации
                // 
                int ptr = 0;

                // Размер конфигурации
                if (cfg[ptr++] != (cfg.Length - 1))
                {
                    // Word 0 disagrees with the actual size. For a 120-word array it must be 119;
                    // otherwise decoding stops here, before any screen is built.
                    err = "Incorrect config length";
                    return false;
                }

                // Количество экранов
                ushort screenCount = cfg[ptr++];

                // Перебираем все экраны
                for (int screenIndex = 0; screenIndex < screenCount; screenIndex++)
                {
                    // Panel that receives this screen's parameters and widgets, chosen by the
                    // screen's position in cfg.
                    DisplayPanel screen = null;

                    // The first screen in cfg is loaded into the device's own panel, so no device
                    // is created for it. Each later screen gets a fresh Device3 that is
                    // initialised, given the configured theme and the same property grid as dev,
                    // and then registered through dev.AddScreen.
                    if (screenIndex == 0)
                    {
                        // Nothing in this method clears dev.DisplayPanel before parameters and
                        // widgets are written to it.
                        screen = dev.DisplayPanel;
                    }
                    else
                    {
                        Device3 screenDevice = new Device3();
                        screenDevice.Init();
                        screenDevice.SetTheme(Config.Instance.DeviceTheme);
                        // Every added screen device is given the same property grid reference that
                        // dev holds.
                        screenDevice.propertyGrid = dev.propertyGrid;

                        dev.AddScreen(screenDevice);

                        // The LVGL screen is cleared after the new device is registered and before
                        // any widget of this screen is added.
                        LVGL.ClearScreen();

                        // The panel is taken from the static Device3.Screens list at position
                        // screenIndex, not from screenDevice directly. That list must therefore
                        // hold the screens in the same order as cfg, or this screen's widgets land
                        // on another panel.
                        screen = Device3.Screens[screenIndex].DisplayPanel;
                    }

                    // Номер экрана
                    ushort screenNumber = cfg[ptr++];

                    // Количество виджетов
                    ushort widgetCount = cfg[ptr++];

                    // Количество параметров экрана
                    ushort screenParamCount = cfg[ptr++];

                    // Количество пользовательских графических элементов
                    ushort customGraphicsCount = cfg[ptr++];

                    // Парсинг пользовательских графических элементов
                    for (int i = 0; i < customGraphicsCount; ++i)
                    {
                        // Only the first custom word has a meaning here: it becomes the screen
                        // password. The reads use ptr + i and do not move the cursor; with a count
                        // of 0, the password keeps its current value.
                        if (i == 0)
                        {
                            // Пароль
                            screen.ScreenPassword = cfg[ptr + i];
                        }
                    }
                    // All custom words are skipped in one step, whatever their count. With 3 of
                    // them, the password comes from cfg[ptr], and ptr then moves on by 3 to the
                    // first screen parameter.
                    ptr += customGraphicsCount;

                    // Цикл опрашивает все параметры экрана
                    while (screenParamCount > 0)
                    {
                        // Получаем один параметр экрана
                        KeyValuePair<Utils.PropertyType, dynamic> p = DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                        // The loop itself never moves ptr; the decoder receives it by ref. Each
                        // SCREEN_STRING_n tag fills Text_(n+1), from STRING_0 into Text_1 up to
                        // STRING_99 into Text_100. Any other tag has no case, and its decoded
                        // value is dropped.
                        switch (p.Key)
                        {
                            // p.Value is dynamic, so its conversion to the type of Text_1 is bound
                            // at run time. A value of an unfitting type throws and ends the whole
                            // load through the outer catch; the same holds for every dynamic
                            // assignment below.
                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_0:
                            {
                                screen.Text_1 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_1:
                            {
                                screen.Text_2 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_2:
                            {
                                screen.Text_3 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_3:
                            {
                                screen.Text_4 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_4:
                            {
                                screen.Text_5 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_5:
                            {
                                screen.Text_6 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_6:
                            {
                                screen.Text_7 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_7:
                            {
                                screen.Text_8 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_8:
                            {
                                screen.Text_9 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_9:
                            {
                                screen.Text_10 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_10:
                            {
                                screen.Text_11 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_11:
                            {
                                screen.Text_12 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_12:
                            {
                                screen.Text_13 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_13:
                            {
                                screen.Text_14 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_14:
                            {
                                screen.Text_15 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_15:
                            {
                                screen.Text_16 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_16:
                            {
                                screen.Text_17 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_17:
                            {
                                screen.Text_18 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_18:
                            {
                                screen.Text_19 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_19:
                            {
                                screen.Text_20 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_20:
                            {
                                screen.Text_21 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_21:
                            {
                                screen.Text_22 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_22:
                            {
                                screen.Text_23 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_23:
                            {
                                screen.Text_24 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_24:
                            {
                                screen.Text_25 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_25:
                            {
                                screen.Text_26 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_26:
                            {
                                screen.Text_27 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_27:
                            {
                                screen.Text_28 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_28:
                            {
                                screen.Text_29 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_29:
                            {
                                screen.Text_30 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_30:
                            {
                                screen.Text_31 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_31:
                            {
                                screen.Text_32 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_32:
                            {
                                screen.Text_33 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_33:
                            {
                                screen.Text_34 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_34:
                            {
                                screen.Text_35 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_35:
                            {
                                screen.Text_36 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_36:
                            {
                                screen.Text_37 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_37:
                            {
                                screen.Text_38 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_38:
                            {
                                screen.Text_39 = p.Value;
                                break;
                            } 

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_39:
                            {
                                screen.Text_40 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_40:
                            {
                                screen.Text_41 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_41:
                            {
                                screen.Text_42 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_42:
                            {
                                screen.Text_43 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_43:
                            {
                                screen.Text_44 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_44:
                            {
                                screen.Text_45 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_45:
                            {
                                screen.Text_46 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_46:
                            {
                                screen.Text_47 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_47:
                            {
                                screen.Text_48 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_48:
                            {
                                screen.Text_49 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_49:
                            {
                                screen.Text_50 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_50:
                            {
                                screen.Text_51 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_51:
                            {
                                screen.Text_52 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_52:
                            {
                                screen.Text_53 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_53:
                            {
                                screen.Text_54 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_54:
                            {
                                screen.Text_55 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_55:
                            {
                                screen.Text_56 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_56:
                            {
                                screen.Text_57 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_57:
                            {
                                screen.Text_58 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_58:
                            {
                                screen.Text_59 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_59:
                            {
                                screen.Text_60 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_60:
                            {
                                screen.Text_61 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_61:
                            {
                                screen.Text_62 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_62:
                            {
                                screen.Text_63 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_63:
                            {
                                screen.Text_64 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_64:
                            {
                                screen.Text_65 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_65:
                            {
                                screen.Text_66 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_66:
                            {
                                screen.Text_67 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_67:
                            {
                                screen.Text_68 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_68:
                            {
                                screen.Text_69 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_69:
                            {
                                screen.Text_70 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_70:
                            {
                                screen.Text_71 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_71:
                            {
                                screen.Text_72 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_72:
                            {
                                screen.Text_73 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_73:
                            {
                                screen.Text_74 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_74:
                            {
                                screen.Text_75 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_75:
                            {
                                screen.Text_76 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_76:
                            {
                                screen.Text_77 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_77:
                            {
                                screen.Text_78 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_78:
                            {
                                screen.Text_79 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_79:
                            {
                                screen.Text_80 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_80:
                            {
                                screen.Text_81 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_81:
                            {
                                screen.Text_82 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_82:
                            {
                                screen.Text_83 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_83:
                            {
                                screen.Text_84 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_84:
                            {
                                screen.Text_85 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_85:
                            {
                                screen.Text_86 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_86:
                            {
                                screen.Text_87 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_87:
                            {
                                screen.Text_88 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_88:
                            {
                                screen.Text_89 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_89:
                            {
                                screen.Text_90 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_90:
                            {
                                screen.Text_91 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_91:
                            {
                                screen.Text_92 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_92:
                            {
                                screen.Text_93 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_93:
                            {
                                screen.Text_94 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_94:
                            {
                                screen.Text_95 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_95:
                            {
                                screen.Text_96 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_96:
                            {
                                screen.Text_97 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_97:
                            {
                                screen.Text_98 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_98:
                            {
                                screen.Text_99 = p.Value;
                                break;
                            }

                            case Utils.PropertyType.PROPERTY_TYPE_SCREEN_STRING_99:
                            {
                                // STRING_99 is the last mapped tag. A tag beyond it, like any
                                // other unmatched tag, leaves the screen unchanged.
                                screen.Text_100 = p.Value;
                                break;
                            }
                        } // switch

                        // The count drops for every parameter, matched or not, so the loop always
                        // takes exactly screenParamCount tagged entries.
                        screenParamCount--;
                    } // while
                    
                    // Перебираем все виджеты
                    for (int i = 0; i < widgetCount; i++)
                    {
                        // Тип виджета
                        int typeId = cfg[ptr++];
                        // Enum.IsDefined guards the cast, so any type word with no matching
                        // WidgetType member becomes None and reaches the default branch below.
                        Utils.WidgetType type = Utils.WidgetType.None;
                        if (Enum.IsDefined(typeof(Utils.WidgetType), typeId))
                            type = (Utils.WidgetType)typeId;

                        // ID виджета
                        ushort idWidget = cfg[ptr++];

                        // Количество параметров
                        ushort propCount = cfg[ptr++];

                        // Длина свойства из предопределенного набора                  
                        ushort predefinedPropertyLength = cfg[ptr++];
                                          
                        // Создаем виджет
                        ViewElement element = null;
                        // Each known type creates its view with a name numbered from how many
                        // widgets of that kind the screen already lists. If ListButton holds two
                        // entries when the element is created, the new button is named Button_3.
                        switch (type)
                        {
                            // Each case creates the view class that the second switch later casts
                            // to, so the two switches must stay in step type by type.
                            case Utils.WidgetType.Button:
                                {
                                    element = new ViewButton()
                                    {
                                        wType = type,
                                        Name = "Button_" + (screen.ListButton.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.Icon:
                                {
                                    element = new ViewIcon()
                                    {
                                        wType = type,
                                        Name = "Icon_" + (screen.ListIcon.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.Text:
                                {
                                    element = new ViewText()
                                    {
                                        wType = type,
                                        Name = "Text_" + (screen.ListText.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.Slider:
                                {
                                    element = new ViewSlider()
                                    {
                                        wType = type,
                                        Name = "Slider_" + (screen.ListSlider.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.Bar:
                                {
                                    element = new ViewBar()
                                    {
                                        wType = type,
                                        Name = "Bar_" + (screen.ListBar.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.Switch:
                                {
                                    element = new ViewSwitch()
                                    {
                                        wType = type,
                                        Name = "Switch_" + (screen.ListSwitch.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.ImageButton:
                                {
                                    element = new ViewImageButton()
                                    {
                                        wType = type,
                                        Name = "ImageButton_" + (screen.ListImageButton.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.Input:
                                {
                                    element = new ViewInput()
                                    {
                                        wType = type,
                                        Name = "Input_" + (screen.ListInput.Count() + 1)
                                    };

                                    break;
                                }

                            case Utils.WidgetType.ButtonArray:
                                {
                                    element = new ViewButtonArray()
                                    {
                                        wType = type,
                                        Name = "ButtonArray_" + (screen.ListButtonArray.Count() + 1)
                                    };

                                    break;
                                }

                            // Covers None and any type without a case of its own.
                            default:
                                {
                                    element = new ViewElement();
                                    // A widget of unknown type is passed over by skipping
                                    // predefinedPropertyLength words, counted from the end of its
                                    // four-word header. With a length of 12, ptr moves 12 words
                                    // ahead.
                                    ptr += predefinedPropertyLength;
                                    // continue skips the rest of the loop body, so this widget
                                    // gets no common fields, no optional properties and no
                                    // AddWidjet call.
                                    continue;
                                }
                        }

                        // Обязательные параметры
                        element.LoadMode = true; // Не выводить уведомления при установке свойств
                        // Common block of seven words shared by every known type: X, Y, width,
                        // height, user variable id and two words that are passed over. It sits
                        // between the four-word header and the type-specific words.
                        element.widjetID = idWidget;
                        // Positions are stored as raw words and reinterpreted as signed, so 0xFFF6
                        // becomes -10.
                        element.PositionX = (short)cfg[ptr++];
                        element.PositionY = (short)cfg[ptr++];
                        element.Width = cfg[ptr++];
                        element.Height = cfg[ptr++];
                        // The word is cast straight to eUserVarId with no range check, so an id
                        // with no matching member is kept as a plain number.
                        element.UserVariableID = (Utils.eUserVarId)cfg[ptr++];
                        // These two words of the common block are not interpreted, but both
                        // increments are needed to keep the type-specific block aligned.
                        ptr++;
                        ptr++;

                        // Конкретные параметры
                        switch (type)
                        {
                            case Utils.WidgetType.Button:
                            {
                                // The first switch created a ViewButton for this same type, so
                                // this as-cast cannot give null. The button block is six words:
                                // button type, signed minimum, signed maximum, step, a flags word
                                // and one more word passed over.
                                ViewButton button = element as ViewButton;

                                // Обязательные параметры
                                button.ButtonType = (eButtonType)cfg[ptr++];
                                // Minimum and maximum are reinterpreted as signed, so a stored
                                // 0xFFFF gives -1.
                                button.MinValue = (short)cfg[ptr++];
                                button.MaxValue = (short)cfg[ptr++];
                                button.StepSize = cfg[ptr++];
                                // The flags word is read twice through MainVar.GetBit, with index
                                // 0 for VirtualMode and index 1 for ToggleMode. Only then is ptr
                                // moved past it; the second increment skips the last word of the
                                // block.
                                button.VirtualMode = (MainVar.GetBit(cfg[ptr], 0) == 1);
                                button.ToggleMode = (MainVar.GetBit(cfg[ptr], 1) == 1);
                                ptr++;
                                ptr++;

                                // Tracks whether the stream carried text for this button. Both
                                // FIXED_TEXT and RELEASED_TEXT set it.
                                bool isTextCleared = false;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // Colour tags set the released and pressed pairs, and text
                                    // tags set the two button captions. Tags with no case here are
                                    // decoded and then ignored for buttons.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            button.ButtonColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_BACK_COLOR_RGB565_PRESSED:
                                        {
                                            button.ButtonColorPressed = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565:
                                        {
                                            button.TextColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_TEXT_COLOR_RGB565_PRESSED:
                                        {
                                            button.TextColorPressed = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_FIXED_TEXT:
                                        {
                                            // FIXED_TEXT and RELEASED_TEXT both write Text; if
                                            // both occur, the one later in the stream wins.
                                            button.Text = p.Value;
                                            isTextCleared = true;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_STRING_RELEASED_TEXT:
                                        {
                                            button.Text = p.Value;
                                            isTextCleared = true;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_STRING_PRESSED_TEXT:
                                        {
                                            // Pressed text does not set isTextCleared, so a button
                                            // that carries only pressed text still gets an empty
                                            // Text below.
                                            button.TextPressed = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_FONT_SIZE:
                                        {
                                            // Buttons have no mandatory font word, so the size
                                            // changes only when this optional tag is present.
                                            button.FontSize = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                // When no text tag arrived, Text is set to an empty string,
                                // replacing whatever the new ViewButton held. AddWidjet then
                                // receives that empty Text.
                                if (!isTextCleared)
                                    button.Text = "";
                                
                                break;
                            }

                            case Utils.WidgetType.Icon:
                            {
                                // The icon block is three words: icon type, one word passed over
                                // and the first picture id. An Indexed icon carries nine more ids,
                                // for twelve words in all.
                                ViewIcon icon = element as ViewIcon;

                                // Обязательные параметры
                                icon.IconType = (eIconType)cfg[ptr++];
                                ptr++;
                                icon.Picture_Id_1 = cfg[ptr++];
                                // Only an Indexed icon reads Picture_Id_2 to Picture_Id_10. For
                                // other types those words are absent from the stream, and the ids
                                // are left as the new element holds them.
                                if (icon.IconType == eIconType.Indexed)
                                {
                                    icon.Picture_Id_2 = cfg[ptr++];
                                    icon.Picture_Id_3 = cfg[ptr++];
                                    icon.Picture_Id_4 = cfg[ptr++];
                                    icon.Picture_Id_5 = cfg[ptr++];
                                    icon.Picture_Id_6 = cfg[ptr++];
                                    icon.Picture_Id_7 = cfg[ptr++];
                                    icon.Picture_Id_8 = cfg[ptr++];
                                    icon.Picture_Id_9 = cfg[ptr++];
                                    icon.Picture_Id_10 = cfg[ptr++];
                                }

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // Icons act on no optional tag: RESERVED has an empty case and
                                    // every other tag has none. Each entry is still decoded, so
                                    // the cursor gets past it.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_RESERVED:
                                        {
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.Text:
                            {
                                // The text block has eight words: text type, divider, output
                                // format, data format, font size, active value, one word passed
                                // over and the first predefined id. Indexed_Text adds nine more
                                // ids, for seventeen words.
                                ViewText textElement = element as ViewText;

                                // Обязательные параметры             
                                textElement.TextType = (eTextType)cfg[ptr++];
                                // Divider and the two format words are cast to their enums without
                                // range checks, like the other enum casts in this method.
                                textElement.Divider = (eDivider)cfg[ptr++];
                                textElement.TextFormat = (eUserVarFormatOptions)cfg[ptr++];
                                textElement.DataFormat = (eUserVarDataFormat)cfg[ptr++];
                                textElement.FontSize = (Utils.eFontSize)cfg[ptr++];
                                textElement.Active = cfg[ptr++];
                                ptr++;
                                textElement.Predefined_1 = cfg[ptr++];
                                // The extra ids are read only for Indexed_Text, matching the
                                // layout the stream uses for that text type.
                                if (textElement.TextType == eTextType.Indexed_Text)
                                {
                                    textElement.Predefined_2 = cfg[ptr++];
                                    textElement.Predefined_3 = cfg[ptr++];
                                    textElement.Predefined_4 = cfg[ptr++];
                                    textElement.Predefined_5 = cfg[ptr++];
                                    textElement.Predefined_6 = cfg[ptr++];
                                    textElement.Predefined_7 = cfg[ptr++];
                                    textElement.Predefined_8 = cfg[ptr++];
                                    textElement.Predefined_9 = cfg[ptr++];
                                    textElement.Predefined_10 = cfg[ptr++];
                                }

                                // Задаем значения по умолчанию для опциональных параметров
                                textElement.TextColor = dev.UIDefaultTextColor;
                                textElement.TextBefore = "";
                                textElement.TextAfter = "";

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // Background and text colour, alignment, three string forms
                                    // and font size apply to text widgets; other tags are dropped.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            textElement.BackTextColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565:
                                        {
                                            textElement.TextColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_ALIGNMENT:
                                        {
                                            textElement.Alignment = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_BEFORE:
                                        {
                                            // Before and after strings are stored with each
                                            // percent sign doubled. RemoveDblProc turns "%%" back
                                            // into "%", so "Load 50%%" is shown as "Load 50%". The
                                            // custom format and fixed text are kept exactly as
                                            // decoded.
                                            textElement.TextBefore = RemoveDblProc(p.Value);
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_AFTER:
                                        {
                                            textElement.TextAfter = RemoveDblProc(p.Value);
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_CUSTOM_FORMAT:
                                        {
                                            textElement.TextCustomFormat = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_STRING_FIXED_TEXT:
                                        {
                                            textElement.Text = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_FONT_SIZE:
                                        {
                                            // An optional FONT_SIZE replaces the size already read
                                            // from the mandatory block, since the loop runs
                                            // afterwards.
                                            textElement.FontSize = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.Slider:
                            {
                                // The slider block is six words: slider type, signed minimum,
                                // signed maximum, step, a flags word and one more word passed
                                // over.
                                ViewSlider slider = element as ViewSlider;

                                // Обязательные параметры
                                slider.SliderType = (eSliderType)cfg[ptr++];
                                slider.MinValue = (short)cfg[ptr++];
                                slider.MaxValue = (short)cfg[ptr++];
                                slider.StepSize = cfg[ptr++];
                                // GetBit index 0 of the flags word gives VerticalMode. The first
                                // increment leaves the flags word, and the second skips the last
                                // word of the block.
                                slider.VerticalMode = (MainVar.GetBit(cfg[ptr], 0) == 1);
                                ptr++;
                                ptr++;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // Background, indicator and knob colours apply to sliders;
                                    // other tags are decoded and dropped.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            slider.BackColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565:
                                        {
                                            slider.IndicatorColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_KNOB_COLOR_RGB565:
                                        {
                                            slider.KnobColor = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.Bar:
                            {
                                // The bar block is also six words, but its first word is passed
                                // over because a bar has no type field. Next come a signed
                                // minimum, a signed maximum, step, a flags word and a final word.
                                ViewBar bar = element as ViewBar;

                                // Обязательные параметры
                                ptr++;
                                bar.MinValue = (short)cfg[ptr++];
                                bar.MaxValue = (short)cfg[ptr++];
                                bar.StepSize = cfg[ptr++];
                                // As for sliders, GetBit index 0 of the flags word gives
                                // VerticalMode.
                                bar.VerticalMode = (MainVar.GetBit(cfg[ptr], 0) == 1);
                                ptr++;
                                ptr++;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // Only the background and indicator colours apply to bars.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            bar.BackColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565:
                                        {
                                            bar.IndicatorColor = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.Switch:
                            {
                                // The switch block is four words. The first and last are passed
                                // over, and the signed off and on values sit between them, so
                                // 0xFFFF as ValueOff reads -1.
                                ViewSwitch switchElement = element as ViewSwitch;

                                // Обязательные параметры
                                ptr++;
                                switchElement.ValueOff = (short)cfg[ptr++];
                                switchElement.ValueOn = (short)cfg[ptr++];
                                ptr++;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // The switch reuses generic tags: BACK_COLOR sets the on-state
                                    // background, INDICATOR_COLOR the off-state background and
                                    // KNOB_COLOR the knob.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            switchElement.BackColorOn = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_INDICATOR_COLOR_RGB565:
                                        {
                                            switchElement.BackColorOff = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_KNOB_COLOR_RGB565:
                                        {
                                            switchElement.KnobColor = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.ImageButton:
                            {
                                // Обязательные параметры
                                ViewImageButton imageButton = element as ViewImageButton;
                                // The image button block is five words: one word passed over, a
                                // signed minimum, a signed maximum, step and another word passed
                                // over.
                                ptr++;
                                imageButton.MinValue = (short)cfg[ptr++];
                                imageButton.MaxValue = (short)cfg[ptr++];
                                imageButton.StepSize = cfg[ptr++];
                                ptr++;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // RESERVED is matched but does nothing, BACK_COLOR sets the
                                    // button colour, and any other tag is dropped.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_RESERVED:
                                        {
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            imageButton.ButtonColor = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.Input:
                            {
                                // Обязательные параметры
                                ViewInput input = element as ViewInput;
                                // The input block is four words: input type, font size, a flags
                                // word and one more word passed over.
                                input.InputType = (eInputType)cfg[ptr++];
                                input.FontSize = (Utils.eFontSize)cfg[ptr++];
                                // GetBit index 0 of the flags word gives HiddenValueMode. The two
                                // increments that follow pass the flags word and the final word.
                                input.HiddenValueMode = (MainVar.GetBit(cfg[ptr], 0) == 1);
                                ptr++;
                                ptr++;

                                // The default text colour is set before the loop so that a
                                // TEXT_COLOR tag can replace it. A FONT_SIZE tag likewise
                                // overrides the mandatory size read above.
                                input.TextColor = dev.UIDefaultTextColor;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            input.BackColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565:
                                        {
                                            input.TextColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BORDER_COLOR_RGB565:
                                        {
                                            input.BorderColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BORDER_PADDING:
                                        {
                                            input.BorderPadding = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_FONT_SIZE:
                                        {
                                            input.FontSize = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }

                            case Utils.WidgetType.ButtonArray:
                            {
                                // Обязательные параметры
                                ViewButtonArray buttonArray = element as ViewButtonArray;
                                // The button array block is three words: array type, a flags word
                                // and one more word passed over. Flags index 1 gives ToggleMode,
                                // index 2 gives SingleToggleMode and index 3 gives the output
                                // form; index 0 is not read here.
                                buttonArray.ButtonArrayType = (eButtonArrayType)cfg[ptr++];
                                buttonArray.ToggleMode = (MainVar.GetBit(cfg[ptr], 1) == 1);
                                buttonArray.SingleToggleMode = (MainVar.GetBit(cfg[ptr], 2) == 1);
                                // The output type starts as Bit and becomes BitPosition only when
                                // flags index 3 is set, so a cleared index always gives Bit.
                                buttonArray.SingleToggleModeOutputType = eSingleButtonModeOutputType.Bit;
                                if (MainVar.GetBit(cfg[ptr], 3) == 1)
                                    buttonArray.SingleToggleModeOutputType = eSingleButtonModeOutputType.BitPosition;
                                ptr++;
                                ptr++;

                                // Перебираем все опциональные параметры в соответствии 
                                // с указанным количеством параметров
                                while (propCount > 0)
                                {
                                    // Получаем один параметр
                                    KeyValuePair<Utils.PropertyType, dynamic> p =
                                        DecodeOptionalPropertyMultiReg(cfg, ref ptr);

                                    // Colour, border, gap, text and font tags apply to button
                                    // arrays; other tags are decoded and dropped.
                                    switch (p.Key)
                                    {
                                        case Utils.PropertyType.PROPERTY_TYPE_BACK_COLOR_RGB565:
                                        {
                                            buttonArray.BackColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_ARRAY_BUTTON_COLOR_RGB565_RELEASED:
                                        {
                                            buttonArray.ButtonColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_ARRAY_BUTTON_COLOR_RGB565_PRESSED:
                                        {
                                            buttonArray.ButtonColorPressed = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_TEXT_COLOR_RGB565:
                                        {
                                            buttonArray.TextColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_TEXT_COLOR_RGB565_PRESSED:
                                        {
                                            buttonArray.TextColorPressed = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BORDER_COLOR_RGB565:
                                        {
                                            buttonArray.BorderColor = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BORDER_PADDING:
                                        {
                                            buttonArray.BorderPadding = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_GAP:
                                        {
                                            buttonArray.Gap = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_BUTTON_STRING_RELEASED_TEXT:
                                        {
                                            // The released-text tag carries the whole array text,
                                            // and there is no pressed-text case for arrays.
                                            buttonArray.ButtonArrayText = p.Value;
                                            break;
                                        }

                                        case Utils.PropertyType.PROPERTY_TYPE_FONT_SIZE:
                                        {
                                            buttonArray.FontSize = p.Value;
                                            break;
                                        }
                                    }

                                    propCount--;
                                }

                                break;
                            }
                        } // switch type

                        // Добавляем виджет
                        screen.AddWidjet(
                            type,
                            element.PositionX,
                            element.PositionY,
                            element.Width,
                            element.Height,
                            element.Text,
                            element,
                            true
                        );
                    } // for count
                }
                
                // Success leaves err as an empty string, not null.
                err = "";

                // The changed flag is cleared only after every screen and widget has been built,
                // because an exception jumps past this call.
                MainVar.SetChanged(false);
                return true;
            }
            catch (Exception e)
            {
                // Only the exception message reaches the caller; its type and stack trace are not
                // kept.
                err = e.Message;
                return false;
            }
        }
    }
}
