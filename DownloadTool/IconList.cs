/*
 * Keeps an ordered, scrollable list of icon items for the device and moves them between image
 * files and a packed binary icon store. Items is the one list behind everything. Every add,
 * remove, clear or move sets item Ids and then calls UpdateList, which sorts by Id, renumbers the
 * Ids to list positions from zero, stacks the controls top to bottom and refreshes the buttons and
 * the main form's storage figure. Saving writes each item to a temporary file (16-bit RGB565 BMP,
 * or raw bytes for items read from a store). It builds matching arrays of names and chroma-key
 * flags and hands all of them to Img2Bin. Loading goes the other way through Img2Bin.Bin2IconList.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using DownloadTool.Forms;
using System.Linq;

namespace DownloadTool
{
    public class IconList : UserControl
    {
        /// <summary>
        /// Holds the store version of the last file opened with the Load button; it is set only
        /// after LoadFS succeeds.
        /// </summary>
        public ushort Version = 0;
        private ToolStrip iconTools;
        private ToolStripButton btAddIcon;
        private ToolStripButton btDelIcon;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btMoveUpIcon;
        private ToolStripButton btMoveDownIcon;
        private ToolStripSeparator sep9;
        private ToolStripButton btSaveFS;
        private ToolStripButton btLoadFS;
        private Panel panItems;
        /// <summary>
        /// After each UpdateList, an item's Id equals its index in this list, and the move handlers
        /// rely on that.
        /// </summary>
        public readonly List<IconListItem> Items = new List<IconListItem>();
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btSaveIcon;
        private IContainer components = null;

        #region construct

        //Конструктор
        public IconList()
        {
            InitializeComponent();
            
            //Обновляем
            UpdateList();
        }

        #endregion


        #region Items add/delete

        //Добавление в список
        public int AddItem(IconListItem it)
        {
            // Marks the item as image-based, so CreateTmpImageFiles re-encodes its Image instead
            // of writing raw bytes. The caller sets the Id; Items.Count - 1 is this item's index
            // only when its Id sorts last, as the Count + 1 from btAddIcon_Click does.
            it.LoadedFromBfsFile = false;

            Items.Add(it);
            
            UpdateList();
            return Items.Count - 1;
        }

        //Добавление в список, load icon from BFS file
        public int AddItem(byte[] RawImageData, string original_icon_file_name, bool hasChromaKeyTransparencyFlag)
        {
            // Ids are renumbered 0..Count-1 on each UpdateList, so Count + 1 is above all of them
            // and the item sorts last. With Ids 0, 1 and 2 present, the new Id 4 becomes 3, which
            // is the index returned.
            IconListItem it = new IconListItem(RawImageData, original_icon_file_name);
            it.Id = Items.Count + 1;
            it.ChromaKeyTransparency = hasChromaKeyTransparencyFlag;
            // The raw bytes from the store are kept and written back unchanged on save, with no
            // re-encoding of the image.
            it.LoadedFromBfsFile = true;
            Items.Add(it);

            UpdateList();
            return Items.Count - 1;
        }
        
        //Удаление из списка
        public void RemoveItem(IconListItem it)
        {
            // The control leaves both the list and the panel but is not disposed here, unlike in
            // Clear; UpdateList then closes the gap in the Ids.
            Items.Remove(it);
            panItems.Controls.Remove(it);

            UpdateList();
        }

        //Полная очистка списка
        public void Clear()
        {
            // Each item control is disposed before the list and the panel drop it.
            foreach (IconListItem it in Items) it.Dispose();
            Items.Clear();
            panItems.Controls.Clear();
            
            UpdateList();
        }

        //Запросить картинку
        public Image GetImage(int idx)
        {
            // A negative index or one past the end gives null instead of throwing; the flag getter
            // below returns false in the same cases.
            if ((idx >= 0) && (Items.Count > idx)) return Items[idx].Image;
            return null;
        }
        public bool GetImageChromaKeyTransparencyFlag(int idx)
        {
            if ((idx >= 0) && (Items.Count > idx)) return Items[idx].ChromaKeyTransparency;
            return false;
        }

        // Get size of all icons with it's properties in RAM
        public long GetAllIconsSize()
        {
            long size = 0;

            foreach (IconListItem item in Items)
            {
                // The total is kept as a long, so the sum of many large icons does not overflow an
                // int.
                size += item.IconSize;
            }

            return size;
        }

        //Определить выбранный объект
        private IconListItem GetSelected()
        {
            // Returns the first selected item in list order, or null when nothing is selected; the
            // delete, move and save-icon handlers then do nothing.
            foreach (IconListItem it in Items)
            {
                if (it.Selected) return it;
            }
            return null;
        }

        #endregion


        #region update states

        //Обновить список 
        private void UpdateList()
        {
            //Сортируем по ID
            Items.Sort((x,y) => x.Id.CompareTo(y.Id));
            
            //Обновляем положение объектов в списке
            int n = 0;
            // The panel is emptied and refilled in sorted order, so the order on screen always
            // matches Items.
            panItems.Controls.Clear();

            int posY = 0;
            foreach (IconListItem it in Items)
            {
                // Ids are rewritten to zero-based positions, which removes gaps left by deletions
                // and the Count + 1 of new items; for example, Ids 0, 2 and 4 become 0, 1 and 2.
                it.Id = n++;

                it.Location = new Point(0, posY);
                // The width leaves room for the panel's vertical scrollbar so items fit beside it;
                // each item keeps its own height.
                it.Size = new Size(panItems.Width - SystemInformation.VerticalScrollBarWidth, it.Height);

                panItems.Controls.Add(it);
                // Items are stacked with no gaps, each one starting where the previous one ends.
                posY += it.Height;
            }

            //Обновить кнопки
            UpdateButtons();

            // Update used icons size
            if(MainForm.MainF != null)
                MainForm.MainF.Device_UpdateUsedIconsStorageInfo();
        }

        //Обновить состояние кнопок
        private void UpdateButtons()
        {
            // Delete, save-store and save-icon need at least one item; the move buttons need two,
            // since a single item has nothing to swap with.
            btDelIcon.Enabled = Items.Count > 0;
            btSaveFS.Enabled = Items.Count > 0;

            btMoveUpIcon.Enabled = Items.Count > 1;
            btMoveDownIcon.Enabled = Items.Count > 1;

            btSaveIcon.Enabled = Items.Count > 0;
        }

        #endregion


        #region Buttons


        /// <summary>
        /// Reports whether any pixel is less than fully opaque. Two cheap checks come first: no
        /// HasAlpha flag means opaque, and an indexed image whose palette entries all have alpha
        /// 255 is opaque. Otherwise the pixels are read as 32-bit ARGB, four bytes each in blue,
        /// green, red, alpha order, so alpha sits at bytes 3, 7, 11 and so on.
        /// </summary>
        public static bool HasTransparency(System.Drawing.Bitmap bitmap)
        {
            if ((bitmap.Flags & (int)ImageFlags.HasAlpha) == 0)
                return false;
            if (((bitmap.PixelFormat & PixelFormat.Indexed) != 0) &&
                bitmap.Palette.Entries.All(c => c.A == 255))
                return false;

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                              ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // At 32 bits per pixel each row is Width * 4 bytes, so Height * Stride covers every
            // pixel; a 2 by 1 image gives 8 bytes, with alpha at indices 3 and 7.
            int buffer = bitmap.Height * data.Stride;
            byte[] bitmapBytes = new byte[buffer];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bitmapBytes, 0, buffer);
            // The pixels are copied out first so the lock can be released before the scan.
            bitmap.UnlockBits(data);

            // Returns at the first alpha byte below 255, so false is reached only when the image
            // is opaque throughout.
            for (int i = 3; i < buffer; i += 4)
                if (bitmapBytes[i] != 255)
                    return true;

            return false;
        }

        //Добавить иконку
        private void btAddIcon_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = Properties.Resources.cImageFiles + "|*.bmp;*.jpg;*.jpeg;*.png;*.gif|" + Properties.Resources.cAllFiles + " (*.*)|*.*";
                // Several images can be chosen at once; the loop below handles each file on its
                // own.
                dlg.Multiselect = true;

                // An empty ImgDir falls back to the program folder; the folder of the chosen file
                // is then stored as the start for the next dialog.
                if (Config.Instance.ImgDir == "") dlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                else dlg.InitialDirectory = Config.Instance.ImgDir;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    //Запоминаем образец для следующих диалогов
                    Config.Instance.ImgDir = Path.GetDirectoryName(dlg.FileName);

                    foreach (string fName in dlg.FileNames)
                    {
                        // Each file has its own try, so a file that fails to open shows its
                        // message and the loop moves on to the next file.
                        try
                        {
                            using Bitmap bmp = new Bitmap(fName);
                            // An image larger than the device screen in either dimension is
                            // rejected with a message and skipped.
                            if (bmp.Width > MainVar.DevWidth || bmp.Height > MainVar.DevHeight)
                            {
                                MsgBox.Show(this, string.Format(Properties.Resources.msgErrPictureLoadSize, fName), Properties.Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                // The list holds at most 255 icons; once Items has 255, each
                                // further file gets the too-many message instead.
                                if (Items.Count < 255)
                                {
                                    // Count + 1 is above every renumbered Id, so the new item
                                    // sorts to the end in UpdateList.
                                    int idx = Items.Count + 1;
                                    using Bitmap b = new Bitmap(fName);

                                    // Only images with real transparency open the import dialog;
                                    // opaque images are added directly in the else branch.
                                    if (HasTransparency(b))
                                    {
                                        using (var imageImportF = new ImageImportF(fName))
                                        {
                                            // The dialog starts from the device UI background
                                            // colour, and its BackgroundColor is read back
                                            // afterwards for the remove-transparency option.
                                            imageImportF.BackgroundColor = MainForm.MainF.MainDevice.UIBackgroundColor;
                                            var diagRes = imageImportF.ShowDialog();
                                            // The combo box index is cast straight to the enum, so
                                            // the combo entries must stay in the same order as the
                                            // enum values.
                                            ImageImportF.eImageImportOption ImageImportOptionRes = (ImageImportF.eImageImportOption)imageImportF.cmbbxImageImportOption.SelectedIndex;

                                            // On OK, the chosen option decides what is added: the
                                            // background colour for removing transparency, or the
                                            // alpha threshold from the trackbar for chroma-key
                                            // transparency; any other option skips the file. Abort
                                            // ends the whole loop, so later files are not added,
                                            // and any other dialog result skips only this file.
                                            if (diagRes == DialogResult.OK)
                                            {
                                                if (ImageImportOptionRes == ImageImportF.eImageImportOption.Convert_to_RGB_565_Remove_Transparency)
                                                {
                                                    IconListItem it = new IconListItem(fName, idx, imageImportF.BackgroundColor);
                                                    AddItem(it);
                                                }
                                                else if (ImageImportOptionRes == ImageImportF.eImageImportOption.Convert_to_RGB_565_ChromaKey_Transparency)
                                                {
                                                    IconListItem it = new IconListItem(fName, idx, imageImportF.trackBarAlphaLevelThreshold.Value);
                                                    AddItem(it);
                                                }
                                                else
                                                    continue;
                                            }
                                            else if (diagRes == DialogResult.Abort)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An opaque image needs no import choice and is added as
                                        // it is.
                                        IconListItem it = new IconListItem(fName, idx);
                                        AddItem(it);
                                    }

                                }
                                else
                                {
                                    MsgBox.Show(this, Properties.Resources.msgErrPictureLoadTooMany, Properties.Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MsgBox.Show(this, fName + ": " + ex.Message, Properties.Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        //Удалить иконку
        private void btDelIcon_Click(object sender, EventArgs e)
        {
            // Deletion asks for confirmation with No as the default button; without a selection
            // nothing happens.
            IconListItem it = GetSelected();
            
            if (it != null)
            {
                if (MsgBox.Show(this, Properties.Resources.msgDelIcon, Properties.Resources.msgDeleteIcon, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    RemoveItem(it);
                }
            }
        }

        //Сдвинуть вверх
        private void btMoveUpIcon_Click(object sender, EventArgs e)
        {
            IconListItem it = GetSelected();

            if (it != null)
            {
                // Because Id equals the list index, the selected item and the one above it swap
                // Ids, and the next sort swaps their places; an item at Id 2 takes Id 1, and the
                // old Id 1 takes Id 2.
                int n = it.Id;
                if (n <= 0) return;

                Items[n].Id = n - 1;
                Items[n - 1].Id = n;

                UpdateList();
            }
        }

        //Сдвинуть вниз
        private void btMoveDownIcon_Click(object sender, EventArgs e)
        {
            IconListItem it = GetSelected();
            
            if (it != null)
            {
                int n = it.Id;
                // The last item, at index Count - 1, cannot move down; otherwise it swaps Ids with
                // the item below it, as in moving up.
                if (n >= (Items.Count - 1)) return;

                Items[n].Id = n + 1;
                Items[n + 1].Id = n;

                UpdateList();
            }
        }

        // Create array of icons chroma key transparency flags
        // If error have occured - return null
        private bool[] CreateImageChromaKeyTransparencyFlags()
        {
            try
            {
                // There is one flag per item in list order, so index i matches the i-th temporary
                // file from CreateTmpImageFiles, which returns either every file or null.
                List<bool> flags = new List<bool>();

                for (int i = 0; i < Items.Count; i++)
                {
                    flags.Add(Items[i].ChromaKeyTransparency);
                }

                return flags.ToArray();
            }
            catch
            {
                return null;
            }
        }

        // Create array of icons file names
        // If error have occured - return null
        private string[] CreateImageFileNames(bool GenerateIconsFileNames)
        {
            // When names are not wanted the converter gets null instead of an array; otherwise the
            // names follow list order, like the files and flags.
            if (!GenerateIconsFileNames) return null;
            try
            {
                List<string> names = new List<string>();

                for (int i = 0; i < Items.Count; i++)
                {
                    IconListItem it = Items[i];
                    names.Add(it.IconFileName);
                }

                return names.ToArray();
            }
            catch
            {
                return null;
            }
        }

        //Создать временные файлы
        private string[] CreateTmpImageFiles(out string err)
        {
            err = "";

            try
            {
                // MAX_SIZE caps the running total of temporary file sizes, where each file is
                // counted rounded up to whole SECTOR_SIZE blocks.
                const long MAX_SIZE = 6422528;
                const long SECTOR_SIZE = 4096;

                List<string> list = new List<string>();

                long size = 0;

                for (int i = 0; i < Items.Count; i++)
                {
                    IconListItem it = Items[i]; // it - icon item

                    string fName = Path.GetTempFileName();
                    
                    if (it.LoadedFromBfsFile)
                    {
                        // An item read from a store is written back byte for byte, with no
                        // re-encoding.
                        File.WriteAllBytes(fName, it.RawImageDataLoadedFromBfsFile);
                    }
                    else
                    {
                        //Изображение сохраняем как 16-битное
                        if (Items[i].Image.PixelFormat == PixelFormat.Format16bppRgb565)
                        {
                            // An image already in 16-bit RGB565 is saved as BMP without
                            // conversion.
                            Items[i].Image.Save(fName, ImageFormat.Bmp);
                        }
                        else
                        {
                            //Создаем копию
                            using var orig = new Bitmap(it.Image);
                            // Drawing the copy onto an RGB565 bitmap of the same size converts it
                            // to 16-bit before the BMP save.
                            using var newImg = MainVar.NewRgb565Bitmap(orig.Width, orig.Height);
                            using (var gfx = Graphics.FromImage(newImg))
                            {
                                gfx.DrawImage(orig, new Rectangle(0, 0, newImg.Width, newImg.Height));
                            }

                            //Сохраняем
                            newImg.Save(fName, ImageFormat.Bmp);
                        }
                    }

                    long dsize = new FileInfo(fName).Length;
                    // The check adds this file's exact length to the running total, which is
                    // already sector-rounded, and the sum must stay strictly below MAX_SIZE.
                    if (size + dsize < MAX_SIZE)
                    {
                        //Учитываем размеры
                        size += dsize;
                        // This rounds the total up to the next multiple of 4096: a first file of
                        // 5000 bytes counts as 8192, and a second file of 100 bytes brings the
                        // total to 8292 and then 12288.
                        if (size % SECTOR_SIZE != 0) size += SECTOR_SIZE - (size % SECTOR_SIZE);
                        list.Add(fName);
                    }
                    else
                    {
                        // When the limit would be reached, every temporary file made so far,
                        // including this one, is deleted and null is returned, with err left
                        // empty.
                        MsgBox.Show(this, Properties.Resources.msgErrLoadConfigPicturesTooBig, Properties.Resources.msgLoadErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        foreach (string tmp in list) File.Delete(tmp);
                        File.Delete(fName);
                        return null;
                    }
                }

                return list.ToArray();
            }
            catch (Exception ex)
            {
                // An I/O or image error is passed back through err, and SaveFS shows it.
                err = ex.Message;
                return null;
            }
        }

        //Записать во временные файлы
        public bool SaveFS(string fName, bool WriteIconsFileNamesToFS)
        {
            // This special name from MainVar means the store need not be written, so the method
            // reports success without touching any files.
            if (fName == MainVar.NoNeedWriteFS_Cmd)
            {
                return true;
            }

            string err = "";

            //Создаем временные файлы
            string[] files = CreateTmpImageFiles(out err);
            // Null covers both an exception and the size limit; in the size-limit case a message
            // has already been shown.
            if (files == null)
            {
                MsgBox.Show(this, string.Format(Properties.Resources.msgErrCreateImg, err), Properties.Resources.msgConvertErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string[] IconsFileNames = CreateImageFileNames(WriteIconsFileNamesToFS);

            bool[] IconsChromaKeyTransparencyFlags = CreateImageChromaKeyTransparencyFlags();

            //Конвертируем во временный файл
            err = fName;
            // err carries the target path into Img2BinConvert and comes back with the error text
            // if conversion fails; files, names and flags are parallel arrays in list order.
            bool converted = Img2Bin.Img2BinConvert(files, IconsFileNames, IconsChromaKeyTransparencyFlags, Config.Instance.FileSystemVers, ref err);
            // The temporary files are removed whether or not the conversion succeeded.
            foreach (string tmp in files) File.Delete(tmp);
            if (!converted)
            {
                MsgBox.Show(this, string.Format(Properties.Resources.msgErrConvert, err), Properties.Resources.msgConvertErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        //Кнопка сохраненения в файл
        private void btSaveFS_Click(object sender, EventArgs e)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = Properties.Resources.cBinFiles + "|*.bfs";

                // Saving and loading a store, and exporting a single icon, all share BinDir as the
                // dialog's start folder.
                if (Config.Instance.BinDir == "") dlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                else dlg.InitialDirectory = Config.Instance.BinDir;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    //Запоминаем образец для следующих диалогов
                    Config.Instance.BinDir = Path.GetDirectoryName(dlg.FileName);

                    //Сохраняем данные
                    SaveFS(dlg.FileName, true);
                }
            }
        }

        //Считать данные из файла
        public bool LoadFS(string fName, out ushort version)
        {
            string err;
            // The control passes itself so Img2Bin can fill it; version receives the store's
            // version, and err the text shown on failure.
            if (!Img2Bin.Bin2IconList(fName, this, out err, out version))
            {
                MsgBox.Show(this, string.Format(Properties.Resources.msgFSLoadErr, err), Properties.Resources.msgLoadErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        //Считать данные из файла
        private void btLoadFS_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = Properties.Resources.cBinFiles + "|*.bfs";

                if (Config.Instance.BinDir == "") dlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                else dlg.InitialDirectory = Config.Instance.BinDir;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    //Запоминаем образец для следующих диалогов
                    Config.Instance.BinDir = Path.GetDirectoryName(dlg.FileName);

                    //Считываем данные
                    ushort version;
                    if (LoadFS(dlg.FileName, out version))
                    {
                        // The version is kept in Version and posted to the main window as a
                        // WM_CH_VERS message, with the version as the first message parameter.
                        Version = version;
                        Logger.SendMessage(MainForm.MainHandle, Logger.WM_CH_VERS, version, 0);
                    }
                }
            }
        }

        #endregion

        //Изменился размер панели
        private void panItems_SizeChanged(object sender, EventArgs e)
        {

        }


        #region Localization

        private void IconList_Load(object sender, EventArgs e)
        {
            // The tooltips are taken from the localized resources when the control loads.
            btAddIcon.ToolTipText = Properties.Resources.ttAddIcon;
            btDelIcon.ToolTipText = Properties.Resources.ttDeleteIcon;
            btMoveUpIcon.ToolTipText = Properties.Resources.ttMoveUp;
            btMoveDownIcon.ToolTipText = Properties.Resources.ttMoveDown;
            btSaveFS.ToolTipText = Properties.Resources.ttSaveToFile;
            btLoadFS.ToolTipText = Properties.Resources.ttLoadFromFile;
            btSaveIcon.ToolTipText = Properties.Resources.ttSaveIcon;
        }

        #endregion

        private void btSaveIcon_Click(object sender, EventArgs e)
        {
            try
            {
                // With no selection nothing is saved; any error in the dialog, the encoding or the
                // write is shown in a single message box.
                IconListItem it = GetSelected();

                if (it != null)
                {
                    using (var dlg = new SaveFileDialog())
                    {
                        dlg.Filter = Properties.Resources.mPngFile + "|*.png|"
                            + Properties.Resources.mJpegFile + "|*.jpg|"
                            + Properties.Resources.mBitmapFile + "|*.bmp";

                        if (Config.Instance.BinDir == "") dlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                        else dlg.InitialDirectory = Config.Instance.BinDir;

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            //Запоминаем образец для следующих диалогов
                            Config.Instance.BinDir = Path.GetDirectoryName(dlg.FileName);
                            
                            //Формат
                            ImageFormat fmt = ImageFormat.Bmp;
                            // The format follows the extension of the chosen file, compared in
                            // upper case; anything other than .png or .jpg is saved as BMP.
                            switch (Path.GetExtension(dlg.FileName).ToUpper())
                            {
                                case ".BMP": fmt = ImageFormat.Bmp; break;
                                case ".JPG": fmt = ImageFormat.Jpeg; break;
                                case ".PNG": fmt = ImageFormat.Png; break;
                                default: fmt = ImageFormat.Bmp; break;
                            }

                            //Сохраняем данные
                            using (MemoryStream ms = new MemoryStream())
                            using (FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                //Сохраняем в поток
                                using (var img = new Bitmap(it.Image)) img.Save(ms, fmt);
                                // The image is copied into a new Bitmap and encoded into memory
                                // first; the bytes are then written to the file, which
                                // FileMode.Create overwrites if it already exists.
                                byte[] dat = ms.ToArray();

                                //Сохраняем в файл
                                fs.Write(dat, 0, dat.Length);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, ex.Message, Properties.Resources.eSaveIcon, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer's components container when it exists, then lets UserControl
        /// release its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a toolbar with seven buttons and three separators, and panItems
        /// docked to fill the space left below it; each button's Click event is wired to its
        /// handler here.
        /// </summary>
        private void InitializeComponent()
        {
            this.iconTools = new ToolStrip();
            this.btAddIcon = new ToolStripButton();
            this.btDelIcon = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.btMoveUpIcon = new ToolStripButton();
            this.btMoveDownIcon = new ToolStripButton();
            this.sep9 = new ToolStripSeparator();
            this.btSaveFS = new ToolStripButton();
            this.btLoadFS = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btSaveIcon = new ToolStripButton();
            this.panItems = new Panel();
            this.iconTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // iconTools
            // 
            this.iconTools.Font = new Font("Segoe UI", 9F);
            this.iconTools.Items.AddRange(new ToolStripItem[] {
            this.btAddIcon,
            this.btDelIcon,
            this.toolStripSeparator2,
            this.btMoveUpIcon,
            this.btMoveDownIcon,
            this.sep9,
            this.btSaveFS,
            this.btLoadFS,
            this.toolStripSeparator1,
            this.btSaveIcon});
            this.iconTools.Location = new Point(0, 0);
            this.iconTools.Name = "iconTools";
            this.iconTools.Size = new Size(252, 25);
            this.iconTools.TabIndex = 2;
            this.iconTools.Text = "toolStrip1";
            // 
            // btAddIcon
            // 
            this.btAddIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btAddIcon.Image = Properties.Resources.add16;
            this.btAddIcon.ImageTransparentColor = Color.Magenta;
            this.btAddIcon.Name = "btAddIcon";
            this.btAddIcon.Size = new Size(23, 22);
            this.btAddIcon.Text = "Add Icon";
            this.btAddIcon.Click += new EventHandler(this.btAddIcon_Click);
            // 
            // btDelIcon
            // 
            this.btDelIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btDelIcon.Image = Properties.Resources.delete16;
            this.btDelIcon.ImageTransparentColor = Color.Magenta;
            this.btDelIcon.Name = "btDelIcon";
            this.btDelIcon.Size = new Size(23, 22);
            this.btDelIcon.Text = "Delete Icon";
            this.btDelIcon.Click += new EventHandler(this.btDelIcon_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.AutoSize = false;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(12, 25);
            // 
            // btMoveUpIcon
            // 
            this.btMoveUpIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btMoveUpIcon.Image = Properties.Resources.up16;
            this.btMoveUpIcon.ImageTransparentColor = Color.Magenta;
            this.btMoveUpIcon.Name = "btMoveUpIcon";
            this.btMoveUpIcon.Size = new Size(23, 22);
            this.btMoveUpIcon.Text = "Move Up";
            this.btMoveUpIcon.Click += new EventHandler(this.btMoveUpIcon_Click);
            // 
            // btMoveDownIcon
            // 
            this.btMoveDownIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btMoveDownIcon.Image = Properties.Resources.down16;
            this.btMoveDownIcon.ImageTransparentColor = Color.Magenta;
            this.btMoveDownIcon.Name = "btMoveDownIcon";
            this.btMoveDownIcon.Size = new Size(23, 22);
            this.btMoveDownIcon.Text = "Move Down";
            this.btMoveDownIcon.Click += new EventHandler(this.btMoveDownIcon_Click);
            // 
            // sep9
            // 
            this.sep9.AutoSize = false;
            this.sep9.Name = "sep9";
            this.sep9.Size = new Size(12, 25);
            // 
            // btSaveFS
            // 
            this.btSaveFS.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btSaveFS.Image = Properties.Resources.export16;
            this.btSaveFS.ImageTransparentColor = Color.Magenta;
            this.btSaveFS.Name = "btSaveFS";
            this.btSaveFS.Size = new Size(23, 22);
            this.btSaveFS.Text = "Save to File";
            this.btSaveFS.Click += new EventHandler(this.btSaveFS_Click);
            // 
            // btLoadFS
            // 
            this.btLoadFS.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btLoadFS.Image = Properties.Resources.import16;
            this.btLoadFS.ImageTransparentColor = Color.Magenta;
            this.btLoadFS.Name = "btLoadFS";
            this.btLoadFS.Size = new Size(23, 22);
            this.btLoadFS.Text = "Load from File";
            this.btLoadFS.Click += new EventHandler(this.btLoadFS_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AutoSize = false;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(12, 25);
            // 
            // btSaveIcon
            // 
            this.btSaveIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btSaveIcon.Image = Properties.Resources.export16;
            this.btSaveIcon.ImageTransparentColor = Color.Magenta;
            this.btSaveIcon.Name = "btSaveIcon";
            this.btSaveIcon.Size = new Size(23, 22);
            this.btSaveIcon.Text = "Save icon to file";
            this.btSaveIcon.Click += new EventHandler(this.btSaveIcon_Click);
            // 
            // panItems
            // 
            this.panItems.AutoScroll = true;
            this.panItems.Dock = DockStyle.Fill;
            this.panItems.Location = new Point(0, 25);
            this.panItems.Name = "panItems";
            this.panItems.Size = new Size(252, 325);
            this.panItems.TabIndex = 3;
            this.panItems.SizeChanged += new EventHandler(this.panItems_SizeChanged);
            // 
            // IconList
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panItems);
            this.Controls.Add(this.iconTools);
            this.Name = "IconList";
            this.Size = new Size(252, 350);
            this.Load += new EventHandler(this.IconList_Load);
            this.iconTools.ResumeLayout(false);
            this.iconTools.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
