/*
 * Windows Forms front end that groups dropped image files into named books and converts them for a
 * chosen e-reader device. Pages are gathered on the Create Book tab, bundled into Book objects
 * listed on the Convert tab, and the Options tab picks the filters and the target device. Convert
 * starts Process on a background thread, which reads control state through InvokeEx, builds an
 * ordered filter chain and pushes every page through it. The selected device then writes the
 * pages, control files and a log for each book.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AForge.Imaging;
using AForge.Imaging.Filters;
using Otamangle.Filters;
using Otamangle.Interfaces;
using Otamangle.Model;
using Device = Otamangle.Model.Device;
using IFilter = Otamangle.Interfaces.IFilter;

namespace Otamangle
{
    public class MainForm : Form
    {
        private IContainer components;
        private Button cmdRun;
        private CheckBox chkGrayscale;
        private CheckBox chkBorderRemove;
        private CheckBox chkReduce;
        private CheckBox chkResize;
        private TextBox txtBookName;
        private Label lblBookName;
        private ProgressBar progRunning;
        private TabControl tabContainer;
        private TabPage tabConvert;
        private TabPage tabBook;
        private Label lblDragTarget;
        private ListBox lstDragTarget;
        private TabPage tabOptions;
        private Button cmdBookCreate;
        private Button cmdDestination;
        private TextBox txtDestination;
        private Label lblDestination;
        private ListBox lstBooks;
        private GroupBox grpBookFiles;
        private Button cmdClearFiles;
        private GroupBox grpBookData;
        private GroupBox grpBookActions;
        private GroupBox grpBooks;
        private Button cmdClearBooks;
        private GroupBox grpOutput;
        private GroupBox grpConvertActions;
        private GroupBox grpOptions;
        private GroupBox grpDeviceOptions;
        private ComboBox cmbDevices;
        private Label lblDevices;
        private RadioButton radSplit;
        private RadioButton radRotate;
        private RadioButton radNoChange;

        /// <summary>
        /// Empty until MainForm_Load sets it, so drops and runs depend on Load having run first.
        /// </summary>
        private string _tempPath = string.Empty;
        private Interfaces.IDevice _selectedDevice;
        private Thread _thread;

        public MainForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three tabs; all image checkboxes start checked and rotation starts selected,
        /// and the three landscape radio buttons share grpOptions, so exactly one is selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdRun = new Button();
            this.chkReduce = new CheckBox();
            this.chkResize = new CheckBox();
            this.chkBorderRemove = new CheckBox();
            this.chkGrayscale = new CheckBox();
            this.txtBookName = new TextBox();
            this.lblBookName = new Label();
            this.progRunning = new ProgressBar();
            this.tabContainer = new TabControl();
            this.tabBook = new TabPage();
            this.grpBookActions = new GroupBox();
            this.cmdBookCreate = new Button();
            this.cmdClearFiles = new Button();
            this.grpBookFiles = new GroupBox();
            this.lstDragTarget = new ListBox();
            this.lblDragTarget = new Label();
            this.grpBookData = new GroupBox();
            this.tabConvert = new TabPage();
            this.grpConvertActions = new GroupBox();
            this.cmdClearBooks = new Button();
            this.grpBooks = new GroupBox();
            this.lstBooks = new ListBox();
            this.grpOutput = new GroupBox();
            this.lblDestination = new Label();
            this.txtDestination = new TextBox();
            this.cmdDestination = new Button();
            this.tabOptions = new TabPage();
            this.grpDeviceOptions = new GroupBox();
            this.cmbDevices = new ComboBox();
            this.lblDevices = new Label();
            this.grpOptions = new GroupBox();
            this.radSplit = new RadioButton();
            this.radRotate = new RadioButton();
            this.radNoChange = new RadioButton();
            this.tabContainer.SuspendLayout();
            this.tabBook.SuspendLayout();
            this.grpBookActions.SuspendLayout();
            this.grpBookFiles.SuspendLayout();
            this.grpBookData.SuspendLayout();
            this.tabConvert.SuspendLayout();
            this.grpConvertActions.SuspendLayout();
            this.grpBooks.SuspendLayout();
            this.grpOutput.SuspendLayout();
            this.tabOptions.SuspendLayout();
            this.grpDeviceOptions.SuspendLayout();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdRun
            // 
            this.cmdRun.Location = new Point(12, 19);
            this.cmdRun.Name = "cmdRun";
            this.cmdRun.Size = new Size(75, 23);
            this.cmdRun.TabIndex = 4;
            this.cmdRun.Text = "Convert";
            this.cmdRun.UseVisualStyleBackColor = true;
            this.cmdRun.Click += new EventHandler(this.cmdRun_Click);
            // 
            // chkReduce
            // 
            this.chkReduce.AutoSize = true;
            this.chkReduce.Checked = true;
            this.chkReduce.CheckState = CheckState.Checked;
            this.chkReduce.Location = new Point(9, 114);
            this.chkReduce.Name = "chkReduce";
            this.chkReduce.Size = new Size(149, 17);
            this.chkReduce.TabIndex = 4;
            this.chkReduce.Text = "Reduce Number of Tones";
            this.chkReduce.UseVisualStyleBackColor = true;
            // 
            // chkResize
            // 
            this.chkResize.AutoSize = true;
            this.chkResize.Checked = true;
            this.chkResize.CheckState = CheckState.Checked;
            this.chkResize.Location = new Point(9, 91);
            this.chkResize.Name = "chkResize";
            this.chkResize.Size = new Size(90, 17);
            this.chkResize.TabIndex = 3;
            this.chkResize.Text = "Resize Image";
            this.chkResize.UseVisualStyleBackColor = true;
            // 
            // chkBorderRemove
            // 
            this.chkBorderRemove.AutoSize = true;
            this.chkBorderRemove.Checked = true;
            this.chkBorderRemove.CheckState = CheckState.Checked;
            this.chkBorderRemove.Location = new Point(9, 45);
            this.chkBorderRemove.Name = "chkBorderRemove";
            this.chkBorderRemove.Size = new Size(105, 17);
            this.chkBorderRemove.TabIndex = 1;
            this.chkBorderRemove.Text = "Remove Borders";
            this.chkBorderRemove.UseVisualStyleBackColor = true;
            // 
            // chkGrayscale
            // 
            this.chkGrayscale.AutoSize = true;
            this.chkGrayscale.Checked = true;
            this.chkGrayscale.CheckState = CheckState.Checked;
            this.chkGrayscale.Location = new Point(9, 22);
            this.chkGrayscale.Name = "chkGrayscale";
            this.chkGrayscale.Size = new Size(125, 17);
            this.chkGrayscale.TabIndex = 0;
            this.chkGrayscale.Text = "Convert to Grayscale";
            this.chkGrayscale.UseVisualStyleBackColor = true;
            // 
            // txtBookName
            // 
            this.txtBookName.Location = new Point(81, 19);
            this.txtBookName.Name = "txtBookName";
            this.txtBookName.Size = new Size(478, 20);
            this.txtBookName.TabIndex = 6;
            // 
            // lblBookName
            // 
            this.lblBookName.AutoSize = true;
            this.lblBookName.Location = new Point(9, 22);
            this.lblBookName.Name = "lblBookName";
            this.lblBookName.Size = new Size(66, 13);
            this.lblBookName.TabIndex = 7;
            this.lblBookName.Text = "Book Name:";
            // 
            // progRunning
            // 
            this.progRunning.Location = new Point(174, 19);
            this.progRunning.Name = "progRunning";
            this.progRunning.Size = new Size(384, 23);
            this.progRunning.TabIndex = 8;
            // 
            // tabContainer
            // 
            this.tabContainer.Controls.Add(this.tabBook);
            this.tabContainer.Controls.Add(this.tabConvert);
            this.tabContainer.Controls.Add(this.tabOptions);
            this.tabContainer.Location = new Point(8, 8);
            this.tabContainer.Name = "tabContainer";
            this.tabContainer.SelectedIndex = 0;
            this.tabContainer.Size = new Size(600, 558);
            this.tabContainer.TabIndex = 9;
            // 
            // tabBook
            // 
            this.tabBook.Controls.Add(this.grpBookActions);
            this.tabBook.Controls.Add(this.grpBookFiles);
            this.tabBook.Controls.Add(this.grpBookData);
            this.tabBook.Location = new Point(4, 22);
            this.tabBook.Name = "tabBook";
            this.tabBook.Padding = new Padding(3);
            this.tabBook.Size = new Size(592, 532);
            this.tabBook.TabIndex = 0;
            this.tabBook.Text = "Create Book";
            this.tabBook.UseVisualStyleBackColor = true;
            // 
            // grpBookActions
            // 
            this.grpBookActions.Controls.Add(this.cmdBookCreate);
            this.grpBookActions.Controls.Add(this.cmdClearFiles);
            this.grpBookActions.Location = new Point(6, 471);
            this.grpBookActions.Name = "grpBookActions";
            this.grpBookActions.Size = new Size(575, 53);
            this.grpBookActions.TabIndex = 14;
            this.grpBookActions.TabStop = false;
            this.grpBookActions.Text = "Book Actions";
            // 
            // cmdBookCreate
            // 
            this.cmdBookCreate.Location = new Point(12, 19);
            this.cmdBookCreate.Name = "cmdBookCreate";
            this.cmdBookCreate.Size = new Size(75, 23);
            this.cmdBookCreate.TabIndex = 10;
            this.cmdBookCreate.Text = "Create";
            this.cmdBookCreate.UseVisualStyleBackColor = true;
            this.cmdBookCreate.Click += new EventHandler(this.cmdBookCreate_Click);
            // 
            // cmdClearFiles
            // 
            this.cmdClearFiles.Location = new Point(93, 19);
            this.cmdClearFiles.Name = "cmdClearFiles";
            this.cmdClearFiles.Size = new Size(75, 23);
            this.cmdClearFiles.TabIndex = 11;
            this.cmdClearFiles.Text = "Clear";
            this.cmdClearFiles.UseVisualStyleBackColor = true;
            this.cmdClearFiles.Click += new EventHandler(this.cmdClearFiles_Click);
            // 
            // grpBookFiles
            // 
            this.grpBookFiles.Controls.Add(this.lstDragTarget);
            this.grpBookFiles.Controls.Add(this.lblDragTarget);
            this.grpBookFiles.Location = new Point(6, 65);
            this.grpBookFiles.Name = "grpBookFiles";
            this.grpBookFiles.Size = new Size(575, 400);
            this.grpBookFiles.TabIndex = 13;
            this.grpBookFiles.TabStop = false;
            this.grpBookFiles.Text = "Book Files";
            // 
            // lstDragTarget
            // 
            this.lstDragTarget.AllowDrop = true;
            this.lstDragTarget.FormattingEnabled = true;
            this.lstDragTarget.Location = new Point(12, 42);
            this.lstDragTarget.Name = "lstDragTarget";
            this.lstDragTarget.Size = new Size(547, 329);
            this.lstDragTarget.TabIndex = 8;
            this.lstDragTarget.DragDrop += new DragEventHandler(this.lstDragTarget_DragDrop);
            this.lstDragTarget.DragEnter += new DragEventHandler(this.lstDragTarget_DragEnter);
            // 
            // lblDragTarget
            // 
            this.lblDragTarget.AutoSize = true;
            this.lblDragTarget.Location = new Point(9, 26);
            this.lblDragTarget.Name = "lblDragTarget";
            this.lblDragTarget.Size = new Size(344, 13);
            this.lblDragTarget.TabIndex = 9;
            this.lblDragTarget.Text = "Drag files, folders or achives to the area below to add them to the book:";
            // 
            // grpBookData
            // 
            this.grpBookData.Controls.Add(this.txtBookName);
            this.grpBookData.Controls.Add(this.lblBookName);
            this.grpBookData.Location = new Point(6, 6);
            this.grpBookData.Name = "grpBookData";
            this.grpBookData.Size = new Size(575, 53);
            this.grpBookData.TabIndex = 12;
            this.grpBookData.TabStop = false;
            this.grpBookData.Text = "Book Information";
            // 
            // tabConvert
            // 
            this.tabConvert.Controls.Add(this.grpConvertActions);
            this.tabConvert.Controls.Add(this.grpBooks);
            this.tabConvert.Controls.Add(this.grpOutput);
            this.tabConvert.Location = new Point(4, 22);
            this.tabConvert.Name = "tabConvert";
            this.tabConvert.Padding = new Padding(3);
            this.tabConvert.Size = new Size(592, 532);
            this.tabConvert.TabIndex = 1;
            this.tabConvert.Text = "Convert";
            this.tabConvert.UseVisualStyleBackColor = true;
            // 
            // grpConvertActions
            // 
            this.grpConvertActions.Controls.Add(this.cmdClearBooks);
            this.grpConvertActions.Controls.Add(this.cmdRun);
            this.grpConvertActions.Controls.Add(this.progRunning);
            this.grpConvertActions.Location = new Point(6, 471);
            this.grpConvertActions.Name = "grpConvertActions";
            this.grpConvertActions.Size = new Size(575, 53);
            this.grpConvertActions.TabIndex = 17;
            this.grpConvertActions.TabStop = false;
            this.grpConvertActions.Text = "Convert Actions";
            // 
            // cmdClearBooks
            // 
            this.cmdClearBooks.Location = new Point(93, 19);
            this.cmdClearBooks.Name = "cmdClearBooks";
            this.cmdClearBooks.Size = new Size(75, 23);
            this.cmdClearBooks.TabIndex = 12;
            this.cmdClearBooks.Text = "Clear";
            this.cmdClearBooks.UseVisualStyleBackColor = true;
            this.cmdClearBooks.Click += new EventHandler(this.cmdClearBooks_Click);
            // 
            // grpBooks
            // 
            this.grpBooks.Controls.Add(this.lstBooks);
            this.grpBooks.Location = new Point(6, 65);
            this.grpBooks.Name = "grpBooks";
            this.grpBooks.Size = new Size(575, 400);
            this.grpBooks.TabIndex = 16;
            this.grpBooks.TabStop = false;
            this.grpBooks.Text = "Books:";
            // 
            // lstBooks
            // 
            this.lstBooks.AllowDrop = true;
            this.lstBooks.FormattingEnabled = true;
            this.lstBooks.Location = new Point(12, 26);
            this.lstBooks.Name = "lstBooks";
            this.lstBooks.Size = new Size(547, 342);
            this.lstBooks.TabIndex = 9;
            // 
            // grpOutput
            // 
            this.grpOutput.Controls.Add(this.lblDestination);
            this.grpOutput.Controls.Add(this.txtDestination);
            this.grpOutput.Controls.Add(this.cmdDestination);
            this.grpOutput.Location = new Point(6, 6);
            this.grpOutput.Name = "grpOutput";
            this.grpOutput.Size = new Size(575, 53);
            this.grpOutput.TabIndex = 15;
            this.grpOutput.TabStop = false;
            this.grpOutput.Text = "Output Details";
            // 
            // lblDestination
            // 
            this.lblDestination.AutoSize = true;
            this.lblDestination.Location = new Point(9, 22);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new Size(63, 13);
            this.lblDestination.TabIndex = 12;
            this.lblDestination.Text = "Destination:";
            // 
            // txtDestination
            // 
            this.txtDestination.Location = new Point(78, 19);
            this.txtDestination.Name = "txtDestination";
            this.txtDestination.Size = new Size(399, 20);
            this.txtDestination.TabIndex = 11;
            // 
            // cmdDestination
            // 
            this.cmdDestination.Location = new Point(483, 17);
            this.cmdDestination.Name = "cmdDestination";
            this.cmdDestination.Size = new Size(75, 23);
            this.cmdDestination.TabIndex = 13;
            this.cmdDestination.Text = "Browse";
            this.cmdDestination.UseVisualStyleBackColor = true;
            this.cmdDestination.Click += new EventHandler(this.cmdDestination_Click);
            // 
            // tabOptions
            // 
            this.tabOptions.Controls.Add(this.grpDeviceOptions);
            this.tabOptions.Controls.Add(this.grpOptions);
            this.tabOptions.Location = new Point(4, 22);
            this.tabOptions.Name = "tabOptions";
            this.tabOptions.Padding = new Padding(3);
            this.tabOptions.Size = new Size(592, 532);
            this.tabOptions.TabIndex = 2;
            this.tabOptions.Text = "Options";
            this.tabOptions.UseVisualStyleBackColor = true;
            // 
            // grpDeviceOptions
            // 
            this.grpDeviceOptions.Controls.Add(this.cmbDevices);
            this.grpDeviceOptions.Controls.Add(this.lblDevices);
            this.grpDeviceOptions.Location = new Point(9, 158);
            this.grpDeviceOptions.Name = "grpDeviceOptions";
            this.grpDeviceOptions.Size = new Size(575, 56);
            this.grpDeviceOptions.TabIndex = 17;
            this.grpDeviceOptions.TabStop = false;
            this.grpDeviceOptions.Text = "Device Options";
            // 
            // cmbDevices
            // 
            this.cmbDevices.FormattingEnabled = true;
            this.cmbDevices.Location = new Point(90, 21);
            this.cmbDevices.Name = "cmbDevices";
            this.cmbDevices.Size = new Size(209, 21);
            this.cmbDevices.TabIndex = 15;
            this.cmbDevices.SelectedIndexChanged += new EventHandler(this.cmbDevices_SelectedIndexChanged);
            // 
            // lblDevices
            // 
            this.lblDevices.AutoSize = true;
            this.lblDevices.Location = new Point(6, 24);
            this.lblDevices.Name = "lblDevices";
            this.lblDevices.Size = new Size(78, 13);
            this.lblDevices.TabIndex = 14;
            this.lblDevices.Text = "Target Device:";
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.radSplit);
            this.grpOptions.Controls.Add(this.radRotate);
            this.grpOptions.Controls.Add(this.radNoChange);
            this.grpOptions.Controls.Add(this.chkGrayscale);
            this.grpOptions.Controls.Add(this.chkResize);
            this.grpOptions.Controls.Add(this.chkReduce);
            this.grpOptions.Controls.Add(this.chkBorderRemove);
            this.grpOptions.Location = new Point(6, 6);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new Size(575, 146);
            this.grpOptions.TabIndex = 16;
            this.grpOptions.TabStop = false;
            this.grpOptions.Text = "Image Options";
            // 
            // radSplit
            // 
            this.radSplit.AutoSize = true;
            this.radSplit.Location = new Point(165, 68);
            this.radSplit.Name = "radSplit";
            this.radSplit.Size = new Size(138, 17);
            this.radSplit.TabIndex = 7;
            this.radSplit.Text = "Split Landscape Images";
            this.radSplit.UseVisualStyleBackColor = true;
            // 
            // radRotate
            // 
            this.radRotate.AutoSize = true;
            this.radRotate.Checked = true;
            this.radRotate.Location = new Point(9, 68);
            this.radRotate.Name = "radRotate";
            this.radRotate.Size = new Size(150, 17);
            this.radRotate.TabIndex = 6;
            this.radRotate.TabStop = true;
            this.radRotate.Text = "Rotate Landscape Images";
            this.radRotate.UseVisualStyleBackColor = true;
            // 
            // radNoChange
            // 
            this.radNoChange.AutoSize = true;
            this.radNoChange.Location = new Point(309, 68);
            this.radNoChange.Name = "radNoChange";
            this.radNoChange.Size = new Size(182, 17);
            this.radNoChange.TabIndex = 5;
            this.radNoChange.Text = "Don't change Landscape Images";
            this.radNoChange.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(615, 575);
            this.Controls.Add(this.tabContainer);
            this.Name = "MainForm";
            this.Text = "Otamangle (Beta 4.2)";
            this.Load += new EventHandler(this.MainForm_Load);
            this.tabContainer.ResumeLayout(false);
            this.tabBook.ResumeLayout(false);
            this.grpBookActions.ResumeLayout(false);
            this.grpBookFiles.ResumeLayout(false);
            this.grpBookFiles.PerformLayout();
            this.grpBookData.ResumeLayout(false);
            this.grpBookData.PerformLayout();
            this.tabConvert.ResumeLayout(false);
            this.grpConvertActions.ResumeLayout(false);
            this.grpBooks.ResumeLayout(false);
            this.grpOutput.ResumeLayout(false);
            this.grpOutput.PerformLayout();
            this.tabOptions.ResumeLayout(false);
            this.grpDeviceOptions.ResumeLayout(false);
            this.grpDeviceOptions.PerformLayout();
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            _tempPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");

            cmbDevices.Items.AddRange(Device.GetDevices());
            // Setting the index fires cmbDevices_SelectedIndexChanged, so _selectedDevice is
            // filled before any run.
            cmbDevices.SelectedIndex = 0;
        }

        private void cmdRun_Click(object sender, EventArgs e)
        {
            // A new thread per click; Process disables tabContainer, which holds the Convert
            // button, so a second run cannot start while one is active.
            _thread = new Thread(Process);
            // A background thread does not keep the application alive once the form closes.
            _thread.IsBackground = true;

            _thread.Start();
        }

        private void lstDragTarget_DragDrop(object sender, DragEventArgs e)
        {
            var files = ((string[])e.Data.GetData(DataFormats.FileDrop)).ToList();
            // Dropped paths are sorted so their pages are added in name order; each path is then
            // expanded by Source.GetItems into one or more items.
            files.Sort();

            foreach (var file in files)
                lstDragTarget.Items.AddRange(Source.GetItems(_tempPath, file));
        }

        private void lstDragTarget_DragEnter(object sender, DragEventArgs e)
        {
            // Without this the effect stays None and the drop is refused for anything but files.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effect = DragDropEffects.All;
        }

        private void cmdBookCreate_Click(object sender, EventArgs e)
        {
            // Only an empty name is rejected; whitespace passes.
            if (txtBookName.Text.Length == 0)
            {
                ShowError("Please enter the book name");
                return;
            }

            if (lstDragTarget.Items.Count == 0)
            {
                ShowError("Please add at least one image to the book");
                return;
            }

            var name = txtBookName.Text;
            var images = new List<ISourceItem>();
            // Items are copied into an array so clearing the list below leaves the book's pages
            // intact.
            foreach (ISourceItem x in lstDragTarget.Items)
                images.Add(x);

            lstBooks.Items.Add(new Book(name, images.ToArray()));

            txtBookName.Clear();
            lstDragTarget.Items.Clear();
        }

        private void cmdDestination_Click(object sender, EventArgs e)
        {
            var diag = new FolderBrowserDialog();
            if (diag.ShowDialog() == DialogResult.OK)
            {
                txtDestination.Text = diag.SelectedPath;
            }
        }

        private void cmdClearFiles_Click(object sender, EventArgs e)
        {
            lstDragTarget.Items.Clear();
        }

        private void cmdClearBooks_Click(object sender, EventArgs e)
        {
            lstBooks.Items.Clear();
        }

        private void cmbDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items come from Device.GetDevices, so each one is cast to IDevice.
            _selectedDevice = (Interfaces.IDevice)cmbDevices.Items[cmbDevices.SelectedIndex];
        }

        /// <summary>
        /// Runs on the worker thread; every control read or write goes through InvokeEx rather than
        /// touching controls directly.
        /// </summary>
        private void Process()
        {
            this.InvokeEx(f =>
                    {
                        f.progRunning.Value = 0;
                        f.tabContainer.Enabled = false;
                    });

            try
            {
                #region Validation

                if (this.InvokeEx(f => f.txtDestination.Text) == string.Empty)
                {
                    ShowError("Please specify the destination folder for the converted images");
                    // Validation failures return before the final block, so they must re-enable
                    // the tabs themselves.
                    this.InvokeEx(f => f.tabContainer.Enabled = true);
                    return;
                }

                if (this.InvokeEx(f => f.lstBooks.Items.Count) == 0)
                {
                    ShowError("Please create at least one book");
                    this.InvokeEx(f => f.tabContainer.Enabled = true);
                    return;
                }

                #endregion

                #region Cleanup the temp directory

                if (!System.IO.Directory.Exists(_tempPath))
                    System.IO.Directory.CreateDirectory(_tempPath);

                // Deletes only files directly in the temp folder, not subfolders.
                foreach (var file in System.IO.Directory.GetFiles(_tempPath))
                {
                    System.IO.File.Delete(file);
                }

                #endregion

                var device = _selectedDevice;

                #region Determine filters

                var filters = new List<IFilter>();
                // Always first, so every page enters the chain as 24bpp RGB whatever its file
                // format, and the loaded bitmap is disposed by this filter.
                filters.Add(new PixelFormatFilter(PixelFormat.Format24bppRgb));

                if (this.InvokeEx(f => f.chkGrayscale.Checked))
                    filters.Add(new Otamangle.Filters.GrayscaleFilter());

                if (this.InvokeEx(f => f.chkBorderRemove.Checked))
                    filters.Add(new BorderRemoveFilter());

                // Rotate and split come from radio buttons, so at most one of them is added; the
                // no-change option adds neither.
                if (this.InvokeEx(f => f.radRotate.Checked))
                    filters.Add(new RotateFilter());

                if (this.InvokeEx(f => f.radSplit.Checked))
                    filters.Add(new SplitFilter(device));

                if (this.InvokeEx(f => f.chkResize.Checked))
                    filters.Add(new ResizeFilter(device));

                if (this.InvokeEx(f => f.chkReduce.Checked))
                    filters.Add(new ColorReduceFilter(device));

                #endregion

                #region Combine books into a single collection

                var books = new List<Book>();
                // The book list is copied in one call so the loop works on a snapshot.
                foreach (Book book in this.InvokeEx(f => f.lstBooks.Items.Cast<Book>().ToArray()))
                    books.Add(book);

                #endregion

                #region Perform Filtering

                var count = 0;
                var totalCount = books.Sum(b => b.Items.Length);

                foreach (var book in books)
                {
                    var log = new List<string>();
                    // One device object serves every book, so its destination is reset per book
                    // before any page is written.
                    device.SetDestination(this.InvokeEx(f => f.txtDestination.Text), book.Name);

                    // Names are padded to the longest one so the arrows in the log line up.
                    var nameLength = book.Items.Max(b => b.ToString().Length);

                    foreach (var item in book.Items)
                    {
                        var source = item.GetImage();

                        var image = AForge.Imaging.Image.FromFile(source);

                        var images = new List<Bitmap>(new[] { image });
                        // Each filter's output feeds the next, so a split page becomes two bitmaps
                        // that both pass through resize and tone reduction.
                        foreach (var filter in filters)
                        {
                            var result = new List<Bitmap>();
                            foreach (var img in images)
                                result.AddRange(filter.Apply(img));

                            images = result;
                        }

                        foreach (var img in images)
                        {
                            var fileName = device.Write(img);
                            // Each output bitmap is released after it is written.
                            img.Dispose();

                            log.Add(item.ToString().PadRight(nameLength) + "->" + fileName);
                        }

                        item.Dispose();

                        count++;
                        this.InvokeEx(f =>
                        {
                            // With 3 of 8 pages done, 37.5 rounds to 38.
                            var pc = (100 * (double)count) / totalCount;
                            f.progRunning.Value = (int)Math.Round(pc);
                        });
                    }

                    // Written only after all of a book's pages.
                    device.WriteControlFiles();
                    device.WriteLog(log);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining pages and books, yet the block below still
                // runs and clears the list.
                ShowError("Processing Error: " + ex.Message);
            }

            this.InvokeEx(f =>
                {
                    // Books are cleared after every run that gets past validation, including a
                    // failed one.
                    f.lstBooks.Items.Clear();
                    f.progRunning.Value = 100;
                    f.tabContainer.Enabled = true;
                });
        }

        private void ShowError(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, "Otamangle", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }
}
