/*
 * Main window of an XML viewer and editor. Each opened document gets its own tree view in a tab of
 * a docking control, next to an attributes panel and a content preview panel. A file is parsed on
 * a pool thread; progress comes back through Invoke, and the load can be cancelled with Escape or
 * the status-bar link. Only one load runs at a time, tracked by loadingTask and
 * loadingTokenSource. A selection change goes through LateNodeSelected and OnNodeSelected, which
 * fill the panels and start cancellable preview tasks, while edits change the Element model
 * directly and then renumber indices or repaint the view. Options, find settings, window bounds,
 * the recent-file list and the dock layout are read from a per-user settings file at construction
 * and written back on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using MindFusion.Applications.XmlViewer.Controls;
using MindFusion.Svg;
using MindFusion.UI.WinForms;
using MindFusion.WinForms.Controls;

namespace MindFusion.Applications.XmlViewer
{
    /// <summary>
    /// Every handler here runs on the UI thread except the bodies of the loading task and the
    /// preview tasks, which touch only the fields and controls noted where they are started.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Designer container; it owns the context menu and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MenuStrip mainMenu;
        private ToolStripMenuItem fileMenuItem;
        private ToolStripMenuItem fileNewMenuItem;
        private ToolStripMenuItem fileOpenMenuItem;
        private ToolStripMenuItem fileSaveMenuItem;
        private ToolStripMenuItem fileSaveAsMenuItem;
        private ToolStripMenuItem fileCloseMenuItem;
        private ToolStripMenuItem fileCloseAllMenuItem;
        private ToolStripSeparator fileCloseAllSeparator;
        private ToolStripMenuItem fileOpenRecentMenuItem;
        private ToolStripSeparator fileOpenRecentSeparator;
        private ToolStripMenuItem fileExitMenuItem;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem helpActivateMenuItem;
        private ToolStripMenuItem helpAboutMenuItem;
        private ToolStripMenuItem mainEditMenuItem;
        private ToolStripMenuItem editCopyMenuItem;
        private ToolStripMenuItem editPasteMenuItem;
        private ToolStripSeparator editSeparator1MenuItem;
        private ToolStripMenuItem findMenuItem;
        private ToolStripMenuItem findNextMenuItem;
        private ToolStripMenuItem findPreviousMenuItem;
        private ToolStripSeparator bookmarkSeparatorMenuItem;
        private ToolStripMenuItem bookmarkToggleMenuItem;
        private ToolStripMenuItem bookmarkDisableAllMenuItem;
        private ToolStripMenuItem bookmarkClearMenuItem;
        private ToolStripMenuItem bookmarkPreviousMenuItem;
        private ToolStripMenuItem bookmarkNextMenuItem;
        private ToolStripMenuItem bookmarkClearAllMenuItem;
        private ToolStripSeparator gotoSeparator;
        private ToolStripMenuItem gotoMenuItem;
        private ToolStripMenuItem mainXpathMenuItem;
        private ToolStripMenuItem xsltEvalMenuItem;
        private ToolStripMenuItem xslEnterMenuItem;
        private ToolStripMenuItem mainViewMenuItem;
        private ToolStripMenuItem viewAttributesMenuItem;
        private ToolStripMenuItem viewWindowsMenuItem;
        private ToolStripMenuItem viewContentMenuItem;
        private ToolStripSeparator viewSeparator1;
        private ToolStripMenuItem settingsOptionsMenuItem;
        private StatusStrip statusBar;
        private ToolStripProgressBar statusProgress;
        private ToolStripStatusLabel statusMessage;
        /// <summary>
        /// Link in the status bar, shown only while a load runs; clicking it calls OnCancel.
        /// </summary>
        private LinkLabelStripItem statusCancel;
        private ToolStripStatusLabel statusTime;
        private DockControl dockControl;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem expandAllMenuItem;
        private ToolStripMenuItem collapseAllMenuItem;
        private ToolStripSeparator collapseAllSeparator;
        private ToolStripMenuItem editInsertMenuItem;
        private ToolStripMenuItem editInsertSibling;
        private ToolStripMenuItem editDeleteMenuItem;
        private ToolStripMenuItem editPropertyMenuItem;

        /// <summary>
        /// Measures one load; it is reset and started at the start of each OpenFileAsync, and its
        /// elapsed seconds go into statusTime when the load succeeds.
        /// </summary>
        private Stopwatch loadingTimer = new Stopwatch();
        /// <summary>
        /// Non-null exactly while a file load is running; ProcessCmdKey, OnCancel and OpenFileAsync
        /// test it before touching loadingTokenSource.
        /// </summary>
        private Task loadingTask;
        /// <summary>
        /// Cancellation source of the current load, replaced with a new one for each load.
        /// </summary>
        private CancellationTokenSource loadingTokenSource;
        /// <summary>
        /// One source per preview task started by OnNodeSelected and not yet finished; the tasks
        /// remove their own entries from pool threads, so every access locks the list.
        /// </summary>
        private List<CancellationTokenSource> contentLoadingTokens = new List<CancellationTokenSource>();

        /// <summary>
        /// Can be replaced by the item the dock control recreates while restoring a saved layout;
        /// OnDockItemLoading rebinds it by Id.
        /// </summary>
        private DockItem attributesDockItem;
        /// <summary>
        /// Rebound in the same way as attributesDockItem; OnNodeSelected puts preview images into
        /// its ContentTemplate.
        /// </summary>
        private DockItem contentDockItem;
        /// <summary>
        /// Node under the pointer at the last mouse press in any view; a non-null value arms a drag
        /// in OnMouseMove, and release or the start of a drag clears it.
        /// </summary>
        private ITreeNode dragNode;
        /// <summary>
        /// Client position of that press, used for the drag distance threshold.
        /// </summary>
        private Point dragPoint;

        /// <summary>
        /// One modeless find window reused for the whole session; its bounds are saved and restored
        /// with the settings.
        /// </summary>
        private FindForm findForm;
        private OptionsForm optionsForm;
        /// <summary>
        /// Application options loaded from the settings file, also handed to each view's
        /// ElementContentProvider and changed through optionsForm.
        /// </summary>
        private ApplicationOptions options;
        /// <summary>
        /// Search settings shared by the find window, F3 and Shift+F3, and saved with the settings.
        /// </summary>
        private FindOptions findOptions;
        /// <summary>
        /// Last node handled by OnNodeSelected, so selecting the same node again does not restart
        /// its preview.
        /// </summary>
        private Element lastSelectedNode;
        /// <summary>
        /// Element type chosen in the last accepted AddForm, preselected in the next one; null
        /// until the first insert.
        /// </summary>
        private ElementType? lastInsertElementType;

        /// <summary>
        /// The order of steps matters: controls are created before use, both panels are in the dock
        /// before LoadSettings applies the saved layout to them, and UpdateMru runs after
        /// LoadSettings so the menu shows the loaded list.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            dockControl.LicenseKey = "YOUR-LICENSE-KEY";
            // Hidden here; SetupLicense shows it again when no valid key is found.
            helpActivateMenuItem.Visible = false;
            // Runs before the panels are added, so an evaluation title and the activate item are
            // already set up when the form first paints.
            SetupLicense();

            options = new ApplicationOptions();
            findOptions = new FindOptions();

            // Right-docked panel that shows the attributes of the selected node; editing an
            // attribute raises AttributeChanged, which repaints the focused tree.
            attributesDockItem = new DockItem();
            attributesDockItem.Header = Descriptors.StringTable.ReadString(11166);
            // This Id is what OnDockItemLoading compares against to find the panel again after a
            // layout is restored.
            attributesDockItem.Id = Descriptors.StringTable.ReadString(10864);
            attributesDockItem.DockStyle = DockStyle.Right;
            AttributesTemplate attributesTemplate = new AttributesTemplate();
            attributesTemplate.Margin = new System.Windows.Forms.Padding(0);
            attributesTemplate.AttributeChanged += OnAttributeChanged;
            attributesDockItem.Content = attributesTemplate;
            dockControl.Items.Add(attributesDockItem);

            // Right-docked panel that previews SVG or base64 image content of the selected node,
            // as filled by OnNodeSelected.
            contentDockItem = new DockItem();
            contentDockItem.Header = Descriptors.StringTable.ReadString(11187);
            contentDockItem.Id = Descriptors.StringTable.ReadString(10889);
            contentDockItem.DockStyle = DockStyle.Right;
            ContentTemplate contentTemplate = new ContentTemplate();
            contentTemplate.Margin = new System.Windows.Forms.Padding(0);
            contentDockItem.Content = contentTemplate;
            dockControl.Items.Add(contentDockItem);

            // Fixed colour scheme for the dock control; document tabs and active headers share one
            // colour, inactive tabs and headers another.
            this.dockControl.BackColor = Color.FromArgb(41, 57, 85);
            this.dockControl.TabbedDocumentPadding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.dockControl.DocumentTabStyle = DocumentTabStyle.Compact;
            this.dockControl.MaxDocumentTabSize = 200;
            this.dockControl.HeaderStartColor = Color.FromArgb(255, 242, 157);
            this.dockControl.HeaderEndColor = Color.FromArgb(255, 242, 157);
            this.dockControl.InactiveHeaderStartColor = Color.FromArgb(91, 113, 153);
            this.dockControl.InactiveHeaderEndColor = Color.FromArgb(91, 113, 153);
            this.dockControl.InactiveSelectedHeaderStartColor = Color.FromArgb(91, 113, 153);
            this.dockControl.InactiveSelectedHeaderEndColor = Color.FromArgb(91, 113, 153);
            this.dockControl.InactiveForeColor = Color.White;

            this.dockControl.TabDocumentStartColor = Color.FromArgb(255, 242, 157);
            this.dockControl.TabDocumentEndColor = Color.FromArgb(255, 242, 157);
            this.dockControl.TabStartColor = Color.FromArgb(91, 113, 153);
            this.dockControl.TabEndColor = Color.FromArgb(91, 113, 153);
            this.dockControl.ComplexTabStartColor = Color.FromArgb(54, 78, 111);
            this.dockControl.ComplexTabEndColor = Color.FromArgb(54, 78, 111);
            this.dockControl.HoverStartColor = Color.FromArgb(131, 153, 193);
            this.dockControl.HoverEndColor = Color.FromArgb(131, 153, 193);
            this.dockControl.BorderColor = Color.FromArgb(13, 32, 45);

            // Closing asks to save a modified document, closed releases the view, item loading
            // rebinds the panel fields, and activation refreshes the panels for the newly active
            // tab.
            this.dockControl.Paint += new PaintEventHandler(this.OnDockingManagerPaint);
            this.dockControl.WindowClosing += new EventHandler<ItemValidationEventArgs>(OnWindowClosing);
            this.dockControl.WindowClosed += new EventHandler<ItemEventArgs>(OnWindowClosed);
            this.dockControl.ItemLoading += new EventHandler<ItemEventArgs>(OnDockItemLoading);
            this.dockControl.ItemActivated += new EventHandler<ItemEventArgs>(OnWindowActivated);

            // Owned by this form, so it stays above the main window and closes with it; its
            // buttons copy the form's settings into findOptions before searching.
            findForm = new FindForm();
            findForm.Owner = this;
            findForm.FindNext += OnFindNext;
            findForm.FindPrevious += OnFindPrev;

            optionsForm = new OptionsForm();

            // Applies the added items before LoadSettings may replace their arrangement.
            dockControl.UpdateLayout();
            // The window-list item stays hidden; its click handler does nothing.
            viewWindowsMenuItem.Visible = false;

            LoadSettings();
            UpdateMru();
        }

        /// <summary>
        /// Returns the path of settings.xml in the application's folder under local application
        /// data. With create false and no folder it returns null; with create true the folder is
        /// made first. The file itself may still not exist.
        /// </summary>
        string ConfigFile(bool create)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MindFusion XmlViewer");
            if (!Directory.Exists(dir))
            {
                if (create)
                {
                    Directory.CreateDirectory(dir);
                }
                else
                {
                    return null;
                }
            }

            return Path.Combine(dir, "settings.xml");
        }

        /// <summary>
        /// Same folder as ConfigFile but for license.txt. SetupLicense calls it with create false,
        /// and OnHelpActivate with create true before writing the key.
        /// </summary>
        internal static string GetLicensePath(bool create)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MindFusion XmlViewer");
            if (!Directory.Exists(dir))
            {
                if (create)
                {
                    DirectoryInfo di = Directory.CreateDirectory(dir);
                }
                else
                {
                    return null;
                }
            }

            return Path.Combine(dir, "license.txt");
        }

        /// <summary>
        /// Reads the whole license file as a key. If the folder or file is missing, or
        /// Licensing.SetLicenseKey rejects the key, the title shows the evaluation text and the
        /// activate item appears. The dock control is invalidated so OnDockingManagerPaint draws or
        /// drops its overlay.
        /// </summary>
        private void SetupLicense()
        {
            string file = GetLicensePath(false);
            if (file != null)
            {
                if (File.Exists(file))
                {
                    using (System.IO.StreamReader sr = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        if (!Licensing.SetLicenseKey(sr.ReadToEnd()))
                        {
                            Text = "XmlViewer (evaluation version)";
                            helpActivateMenuItem.Visible = true;
                            dockControl.Invalidate();
                        }
                    }
                    // Returns whether or not the key was accepted, so the fallback below runs only
                    // when no license file was found.
                    return;
                }
            }
            Text = "XmlViewer (evaluation version)";
            helpActivateMenuItem.Visible = true;
            dockControl.Invalidate();
        }

        /// <summary>
        /// Settings are written on each closing attempt after the Closing event is raised; e.Cancel
        /// is not consulted.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            SaveSettings();
        }

        /// <summary>
        /// Reads the tree that SaveSettings writes: XmlViewerSettings holding ApplicationOptions,
        /// FindOptions with a nested FindWindow, Window and Dock. Every element and attribute is
        /// required except the minimized attribute, so a file that lacks one stops the method with
        /// an exception.
        /// </summary>
        private void LoadSettings()
        {
            string file = ConfigFile(false);
            XDocument doc = null;
            // File.Exists returns false for a null path, so a missing settings folder simply loads
            // nothing and the defaults stay.
            if (File.Exists(file))
            {
                doc = XDocument.Load(file);
            }

            if(doc != null)
            {
                var settings = doc.Element("XmlViewerSettings");

                // The local options and findOptions names shadow the fields, hence the this.
                // prefix on the calls that fill the fields.
                var options = settings.Element("ApplicationOptions");
                this.options.LoadFromXml(options);

                var findOptions = settings.Element("FindOptions");
                this.findOptions.LoadFromXml(findOptions);

                // findOptions here is the local XElement read just above, not the field.
                var findWindow = findOptions.Element("FindWindow");
                findForm.Left = Convert.ToInt32(findWindow.Attribute("left").Value);
                findForm.Top = Convert.ToInt32(findWindow.Attribute("top").Value);
                findForm.Width = Convert.ToInt32(findWindow.Attribute("width").Value);
                findForm.Height = Convert.ToInt32(findWindow.Attribute("height").Value);
                //Adjust if the find window is out of the visible screen area
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                // Example: screen width 1920, find form at left 1800 with width 400; its right
                // edge 2200 exceeds 1920, so the second check sets left to 1520. Right is tested
                // after left, so a form wider than the screen ends flush with the right edge.
                if (findForm.Left < screen.Left)
                {
                    findForm.Left = screen.Left;
                }
                if (findForm.Right > screen.Right)
                {
                    findForm.Left = screen.Right - findForm.Width;
                }
                if (findForm.Top < screen.Top)
                {
                    findForm.Top = screen.Top;
                }
                if (findForm.Bottom > screen.Bottom)
                {
                    findForm.Top = screen.Bottom - findForm.Height;
                }

                findOptions.Add(findWindow);

                var window = settings.Element("Window");
                // These are the restore bounds saved by SaveSettings, so they are applied before
                // the window state; a maximized window then restores to them.
                Left = Convert.ToInt32(window.Attribute("left").Value);
                Top = Convert.ToInt32(window.Attribute("top").Value);
                Width = Convert.ToInt32(window.Attribute("width").Value);
                Height = Convert.ToInt32(window.Attribute("height").Value);
                // Maximized is applied first and minimized second, so if both attributes are true
                // the window starts minimized.
                if(Convert.ToBoolean(window.Attribute("maximized").Value))
                {
                    WindowState = FormWindowState.Maximized;
                }

                // A missing minimized attribute counts as false.
                var minimized = window.Attribute("minimized");
                if(minimized != null)
                {
                    if(Convert.ToBoolean(minimized.Value))
                    {
                        WindowState = FormWindowState.Minimized;
                    }
                }

                // Restoring the layout raises ItemLoading for each item, and OnDockItemLoading
                // rebinds the panel fields to the restored items.
                var dock = settings.Element("Dock");
                dockControl.LoadFromXml(dock);
            }
        }

        /// <summary>
        /// Builds the same element tree that LoadSettings reads and writes it to settings.xml,
        /// creating the folder when needed.
        /// </summary>
        private void SaveSettings()
        {
            XDocument doc = new XDocument();

            XElement settings = new XElement("XmlViewerSettings");
            doc.Add(settings);

            XElement appOptions = new XElement("ApplicationOptions");            
            this.options.SaveToXml(appOptions);
            settings.Add(appOptions);

            XElement findOptions = new XElement("FindOptions");
            this.findOptions.SaveToXml(findOptions);

            // FindWindow is nested inside FindOptions, which is where LoadSettings looks for it.
            XElement findWindow = new XElement("FindWindow");
            findWindow.Add(new XAttribute("left", Convert.FromInt32(findForm.Left)));
            findWindow.Add(new XAttribute("top", Convert.FromInt32(findForm.Top)));
            findWindow.Add(new XAttribute("width", Convert.FromInt32(findForm.Width)));
            findWindow.Add(new XAttribute("height", Convert.FromInt32(findForm.Height)));
            findOptions.Add(findWindow);
            settings.Add(findOptions);

            XElement window = new XElement("Window");
            // For a maximized or minimized window the current bounds are not the normal ones, so
            // RestoreBounds supplies the size to come back to.
            Rectangle bounds = new Rectangle(Left, Top, Width, Height);
            if(WindowState != FormWindowState.Normal)
            {
                bounds = RestoreBounds;
            }
            window.Add(new XAttribute("left", Convert.FromInt32(bounds.Left)));
            window.Add(new XAttribute("top", Convert.FromInt32(bounds.Top)));
            window.Add(new XAttribute("width", Convert.FromInt32(bounds.Width)));
            window.Add(new XAttribute("height", Convert.FromInt32(bounds.Height)));
            window.Add(new XAttribute("maximized", Convert.FromBoolean(WindowState == FormWindowState.Maximized)));
            window.Add(new XAttribute("minimized", Convert.FromBoolean(WindowState == FormWindowState.Minimized)));
            settings.Add(window);

            // The element is attached before the dock control fills it, so the layout ends up
            // inside the saved tree.
            XElement dock = new XElement("Dock");
            settings.Add(dock);
            dockControl.SaveToXml(dock);

            // ConfigFile(true) creates the folder, so the save has a directory to write into.
            string file = ConfigFile(true);
            doc.Save(file);
        }

        /// <summary>
        /// Only file drops get an effect on the form; any other data keeps the default effect,
        /// which refuses the drop. AllowDrop is set on the form in InitializeComponent.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if(drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                drgevent.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Dropped files open one after another, each awaited before the next. A missing file is
        /// skipped silently because OpenFileAsync just returns false.
        /// </summary>
        protected async override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            // The cast relies on OnDragEnter having accepted only file-drop data.
            string[] fileList = (string[])drgevent.Data.GetData(DataFormats.FileDrop);
            foreach(string fileName in fileList)
            {
                await OpenFileAsync(fileName);
            }
        }

        /// <summary>
        /// Escape is always consumed here, even when no load is running, so it never reaches the
        /// tree views or other child controls.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if(keyData == Keys.Escape)
            {
                if(loadingTask != null)
                {
                    loadingTokenSource.Cancel();
                }
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The list itself lives in options; the menu is rebuilt from it on every change.
        /// </summary>
        private void AddMru(string fileName)
        {
            options.AddMru(fileName);
            UpdateMru();
        }

        private void RemoveMru(string fileName)
        {
            options.RemoveMru(fileName);
            UpdateMru();
        }

        /// <summary>
        /// Rebuilds the recent-file entries, which sit in the File drop-down between the hidden
        /// fileOpenRecentMenuItem and fileOpenRecentSeparator.
        /// </summary>
        private void UpdateMru()
        {
            // Example with the designer order: the header is at 7 and the separator at 8 with no
            // entries. With three old entries at 8, 9 and 10 the separator moves to 11, so to is
            // 10 and the loop removes 10, 9 and 8.
            int from = this.fileMenuItem.DropDownItems.IndexOf(this.fileOpenRecentMenuItem);
            int to = this.fileMenuItem.DropDownItems.IndexOf(this.fileOpenRecentSeparator) - 1;
            // Removal goes from the highest index down, so the lower indices still in the loop
            // stay valid.
            for (int j = to; j >= from+1; j--)
            {
                this.fileMenuItem.DropDownItems.RemoveAt(j);
            }

            int i = 0;
            foreach(string fileName in options.MruFiles)
            {
                ToolStripMenuItem mruItem = new ToolStripMenuItem();
                // The leading & makes the digit the item's access key. Tag holds the position in
                // options.MruFiles, which OnFileMruClick reads back.
                mruItem.Text = string.Format("&{0} {1}", i + 1, fileName);
                mruItem.Tag = i;
                mruItem.Click += OnFileMruClick;

                // Entries go right after the header in list order, so entry i ends up at from + 1
                // + i.
                this.fileMenuItem.DropDownItems.Insert(i+from+1, mruItem);

                i++;
            }

            // The separator shows only when there are entries; the header item itself stays hidden
            // as set in the designer.
            fileOpenRecentSeparator.Visible = options.MruFiles.Length != 0;
        }

        /// <summary>
        /// Returns false only when the file does not exist or cannot be opened. It returns true
        /// when the file is already open, when it loads, and also when the load is cancelled or
        /// fails, because the error then goes to the status bar. OnFileMruClick relies on false to
        /// offer removal from the list.
        /// </summary>
        public async Task<bool> OpenFileAsync(string fileName)
        {
            if(!File.Exists(fileName))
            {
                return false;
            }

            // try to find any view containing the file, if it 
            // exists make it active and return
            foreach(DockItem item in dockControl.FindAllItems())
            {
                // Document tabs have the full path as Id and a FastTreeView as content, so an
                // already open file is compared by path, ignoring case.
                if(item.Content is FastTreeView)
                {
                    if(item.Id.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        dockControl.ActivateItem(item);
                        return true;
                    }
                }
            }

            // Only one load can be tracked, so a running one is cancelled and awaited before this
            // one replaces loadingTask and loadingTokenSource.
            if(loadingTask != null)
            {
                loadingTokenSource.Cancel();
                try
                {
                    await loadingTask;
                }
                catch(OperationCanceledException)
                {
                }
            }

            string name = Path.GetFileName(fileName);


            System.IO.Stream stream = null;
            try
            {
                // ReadWrite sharing lets a file open here while another program still has it open
                // for writing.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); //open in shared mode
            }
            catch (IOException ex)
            {
                // Only an IOException from opening the file is reported here, in a message box.
                MessageBox.Show(this, string.Format(Descriptors.StringTable.ReadString(15720), name, Environment.NewLine, ex.Message), "XmlViewer");
                return false;
            }

            // The status bar switches to loading mode before the task starts, and the Cancel link
            // becomes usable.
            statusMessage.Text = string.Format("Loading {0}...", name);
            statusMessage.ResetBackColor();
            statusProgress.Visible = true;            
            statusCancel.Visible = true;

            loadingTimer.Reset();
            loadingTimer.Start();

            // Assigned inside the task and read only after the await below, so the completed task
            // makes the value available here.
            Document document = null;

            loadingTokenSource = new CancellationTokenSource();
            CancellationToken token = loadingTokenSource.Token;            
            // Passing the token to Task.Run means a cancellation before the task starts skips the
            // body entirely.
            loadingTask = Task.Run(() => {
                document = DocumentLoader.Load(stream, options.ExpandOnLoad, token,                    
                    new UpdateCallback(delegate(int value)
                    {
                        // Invoke runs SetStatusValue on the UI thread and blocks the loading
                        // thread until it returns.
                        Invoke(new SetValueDelegate(SetStatusValue), value);
                    }));

                // UriSource is what FileSave writes back to and what relative stylesheet paths in
                // OnXslEval are resolved against.
                document.UriSource = fileName;
                stream.Close();
            }, token);

            // Starts as true and is cleared only after a successful await, so each caught failure
            // leaves it set.
            bool error = true;
            string errorInfo = string.Empty;
            try
            {
                await loadingTask;
                error = false;

                statusTime.Text = string.Format("Load time {0} seconds - mouse drag nodes to move element, hold Ctrl to copy", loadingTimer.Elapsed.TotalSeconds);
            }
            catch(OperationCanceledException canex)
            {
                // A cancelled load shows the exception message on the red status bar and opens no
                // tab.
                errorInfo = canex.Message;
            }
            catch(XmlException ex)
            {
                errorInfo = string.Format("Loaded with exception: {0}", ex.Message);
            }
            catch(OutOfMemoryException)
            {
                // After running out of memory the partly built document is dropped and a
                // collection is forced to reclaim it.
                errorInfo = "Not enough memory";
                document = null;
                GC.Collect();
            }

            loadingTimer.Stop();
            // A failed or cancelled load leaves the stream open, so it is closed here too.
            stream.Close();
            statusMessage.Text = errorInfo;
            if (error)
            { 
                statusMessage.BackColor = Color.Red;
            }
            else
            {
                statusMessage.ResetBackColor();
            }

            statusCancel.Visible = false;
            statusProgress.Visible = false;
            // Clearing the task stops Escape and the Cancel link from acting on a finished load.
            loadingTask = null;

            if(!error)
            {
                FastTreeView view = CreateFastTreeView();
                view.Model = document;                
                // Hiding comments one by one inside SuspendUpdates lets the view refresh once
                // after the whole walk.
                if(!options.ShowCommentsInTree)
                {
                    // filter out comments
                    view.SuspendUpdates();
                    // The callback returns true to keep ForEach walking the whole tree.
                    document.ForEach(
                        delegate(Element element)
                        {
                            if(element.Type == ElementType.Comment)
                            {
                                element.Visible = false;
                            }
                            return true;
                        });
                    view.ResumeUpdates();
                }

                // Selecting the first child fills the attributes panel and status path right after
                // opening.
                if(document.ChildCount > 0)
                {
                    view.SelectedNode = document.Children[0];
                }

                DockItem item = new DockItem();
                item.Header = Path.GetFileName(fileName);
                // The full path as Id drives the duplicate check above. Tag holds the document,
                // read by OnWindowClosing and OnWindowClosed, and view.Tag holds the item, which
                // FileSave and OnFileClose use.
                item.Id = fileName;
                item.DockStyle = DockStyle.Fill;
                item.Tag = document;
                item.Content = view;
                view.Tag = item;
                this.dockControl.Items.Add(item);

                // Only a successful load enters the recent-file list.
                AddMru(fileName);
            }

            return true;
        }

        /// <summary>
        /// Prefers the item that has keyboard focus and falls back to the selected document tab, so
        /// the menus still work while focus is in a panel. Returns null when neither one holds a
        /// tree view.
        /// </summary>
        private FastTreeView GetSelectedView()
        {
            DockItem item = dockControl.FindFocusedItem();
            if(item != null)
            {
                if(item.Content is FastTreeView)
                {
                    return (FastTreeView)item.Content;
                }
            }
            item = dockControl.GetSelectedDocument();
            if(item != null)
            {
                if(item.Content is FastTreeView)
                {
                    return (FastTreeView)item.Content;
                }
            }

            return null;
        }

        /// <summary>
        /// On failure OpenFileAsync does not call AddMru, so the list is unchanged and the same
        /// index still names the same file when it is read again below.
        /// </summary>
        async private void OnFileMruClick(object sender, EventArgs e)
        {
            int index = (int)((ToolStripItem)sender).Tag;

            bool result = await OpenFileAsync(options.MruFiles[index]);
            if(!result)
            {
                if(MessageBox.Show(this, string.Format("File\r\n{0}\r\ndoes not exist. Do you want to remove it from Recent List?", 
                        options.MruFiles[index]), "XmlViewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    RemoveMru(options.MruFiles[index]);
                }
            }
        }

        /// <summary>
        /// The view comes from the Tag of the context menu, which OnKeyUp or OnMouseUp set before
        /// showing it. The selected node's subtree is expanded with updates suspended, so it
        /// redraws once.
        /// </summary>
        private void ExpandAll(object sender, EventArgs e)
        {
            FastTreeView view = ((ToolStripMenuItem)sender).GetCurrentParent().Tag as FastTreeView;
            if(view.SelectedNode != null)
            {
                view.Cursor = Cursors.WaitCursor;
                view.SuspendUpdates();
                Descriptors.TreeNodeExtensions.ExpandAll(view.SelectedNode);
                view.ResumeUpdates();
                view.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Mirror of ExpandAll for collapsing the selected node's subtree.
        /// </summary>
        private void CollapseAll(object sender, EventArgs e)
        {
            FastTreeView view = ((ToolStripMenuItem)sender).GetCurrentParent().Tag as FastTreeView;
            if(view.SelectedNode != null)
            {
                view.Cursor = Cursors.WaitCursor;
                view.SuspendUpdates();
                Descriptors.TreeNodeExtensions.CollapseAll(view.SelectedNode);
                view.ResumeUpdates();
                view.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Inserts a new last child into the selected node.
        /// </summary>
        private void OnAddElement(object sender, EventArgs e)
        {
            AddXml(GetSelectedView());
        }

        /// <summary>
        /// Inserts a new node directly after the selected one under the same parent.
        /// </summary>
        private void OnAddAfter(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            Element selected = view.SelectedNode as Element;
            if(selected == null)
            {
                return;
            }

            // At document level only one element is allowed, so the dialog refuses elements once
            // the document already has an Element child.
            bool allowElements = true;
            if(selected.Parent is Document)
            {
                if(selected.Parent.Children.FirstOrDefault(n => ((Element)n).Type == ElementType.Element) != null)
                {
                    allowElements = false;
                }
            }
            // Text nodes are allowed only when the parent is not the document itself.
            Element newElement = InsertNode(view.Model as Document, allowElements, !(selected.Parent is Document));
            if (newElement != null)
            {
                // Example: selected has index 2 among five children. The new node goes in at 3,
                // the old 3 and 4 move to 4 and 5, and the loop renumbers positions 3 to 5 so
                // every Index matches its position.
                newElement.Index = selected.Index + 1;
                selected.Parent.Children.Insert(newElement.Index, newElement);
                int i = newElement.Index;
                while(i < selected.Parent.ChildCount)
                {
                    selected.Parent.Children[i].Index = i;
                    ++i;
                }
                
                view.Invalidate();
            }
        }

        /// <summary>
        /// Appends the new node as the last child of the selected element; its Index is the child
        /// count before the add.
        /// </summary>
        private void AddXml(FastTreeView view)
        {
            if(view == null)
            {
                return;
            }            

            Element selected = view.SelectedNode as Element;
            if(selected == null)
            {
                return;
            }
            // Only Element nodes can take children.
            if (selected.Type != ElementType.Element)
            {
                MessageBox.Show(this, "Elements can be added only after or into nodes of type ELEMENT.", "XmlViewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            Element newElement = InsertNode(view.Model as Document);
            if(newElement != null)
            {
                newElement.Index = selected.ChildCount;
                selected.Children.Add(newElement);            

                view.Invalidate();
            }
        }

        /// <summary>
        /// Convenience overload that allows both elements and text.
        /// </summary>
        private Element InsertNode(Document document)
        {
            return InsertNode(document, true, true);
        }

        /// <summary>
        /// Builds a new unattached Element from AddForm; the caller inserts it and sets its Index.
        /// Returns null when there is no document or the dialog is cancelled.
        /// </summary>
        private Element InsertNode(Document document, bool allowElements, bool allowText)
        {
            if(document == null)
            {
                return null;
            }

            AddForm addForm = new AddForm();
            addForm.SetEditFont(new Font(options.FontName, (float)options.FontSize));
            if(lastInsertElementType != null)
            {
                addForm.ElementType = (ElementType)lastInsertElementType;
            }
            addForm.AllowElements = allowElements;
            addForm.AllowText = allowText;
            if (addForm.ShowDialog(this) == DialogResult.OK)
            {
                // The type is remembered only for an accepted dialog.
                lastInsertElementType = addForm.ElementType;
                Element newElement = new Element(addForm.ElementType);
                newElement.Name = addForm.ElementName;
                // For an element the value becomes a Text child, and an empty value adds no child;
                // other node types keep the value on the node itself.
                if(newElement.Type == ElementType.Element)
                {
                    if(!string.IsNullOrEmpty(addForm.ElementValue))
                    {
                        newElement.Children.Add(new Element(ElementType.Text) { Value = addForm.ElementValue });                        
                    }
                }
                else
                {
                    newElement.Value = addForm.ElementValue;
                }
                return newElement;
            }
            return null;
        }

        private void OnPropertyDelete(object sender, EventArgs e)
        {
            PropertyDelete(GetSelectedView());
        }

        /// <summary>
        /// Removes the selected node after confirmation. An XML declaration is refused, and
        /// afterwards another node is selected.
        /// </summary>
        private void PropertyDelete(FastTreeView view)
        {
            if(view == null)
            {
                return;
            }

            if(view.SelectedNode == null)
            {
                return;
            }

            Element selected = view.SelectedNode as Element;
            if(selected.Type == ElementType.XmlDeclaration)
            {
                MessageBox.Show(this, "XML declaration can not be deleted.", "XmlViewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if(MessageBox.Show(this, string.Format("Really delete node\r\n{0}?", selected.Name), "XmlViewer", 
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }

            // The next visible sibling is taken before removal, since the node leaves its parent's
            // list below.
            var next = Descriptors.TreeNodeExtensions.GetNextVisibleSibling(selected);
            Element parent = selected.Parent as Element;
            // Removal is by Index, so indices have to match positions; AssignIndices then
            // renumbers the children that remain.
            parent.Children.RemoveAt(selected.Index);
            parent.AssignIndices();

            // select another node, so focus doesn't reset to the document
            if(next != null)
            {
                view.SelectedNode = next;
            }
            else
            {
                // With no later sibling, the last visible node of the whole document is selected.
                view.SelectedNode = Descriptors.TreeNodeExtensions.GetLastVisibleChildOrSelf((Document)view.Model);
            }
        }

        private void OnEditProperty(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            EditNode(view, view.SelectedNode);
        }

        /// <summary>
        /// Sets the context menu items from the selected node. With no selection the items keep the
        /// states they had the last time the menu opened.
        /// </summary>
        private void OnEditPropertyMenuOpening(object sender, CancelEventArgs e)
        {
            FastTreeView view = ((ContextMenuStrip)sender).Tag as FastTreeView;

            if(view.SelectedNode != null)
            {
                // Expand and collapse make sense only for a node with children.
                expandAllMenuItem.Enabled = view.SelectedNode.ChildCount > 0;
                collapseAllMenuItem.Enabled = view.SelectedNode.ChildCount > 0;

                Element selected = view.SelectedNode as Element;
                Element parent = selected.Parent as Element;

                editDeleteMenuItem.Enabled = selected.Type != ElementType.XmlDeclaration;
                editInsertMenuItem.Enabled = selected.Type == ElementType.Element;
                // A sibling can be added only where the parent is an element or the document.
                editInsertSibling.Enabled = parent.Type == ElementType.Element || parent.Type == ElementType.Document;
                editPropertyMenuItem.Enabled = view.SelectedNode != null && ((Element)view.SelectedNode).Type != ElementType.XmlDeclaration;
            }
        }

        /// <summary>
        /// Refreshes the attributes panel and the status-bar path for the selection, or clears both
        /// for null, then hands over to OnNodeSelected for the preview. It runs on a selection
        /// change and on tab activation.
        /// </summary>
        private void LateNodeSelected(Element selected)
        {
            if(selected != null)
            {
                ((AttributesTemplate)attributesDockItem.Content).SetElement(selected);
                this.statusMessage.Text = ModelExtensions.GetPath(selected);
                this.statusMessage.ResetBackColor();
            }
            else
            {
                ((AttributesTemplate)attributesDockItem.Content).SetElement(null);
                this.statusMessage.Text = "";
                this.statusMessage.ResetBackColor();
            }
            OnNodeSelected(selected);
        }

        /// <summary>
        /// Skips the node it handled last. Otherwise the preview tries, in order: a top-level svg
        /// element rendered from the file on disk, a text or CDATA value starting with an svg tag,
        /// then any other non-empty value read as a base64 image. Any failure leaves the preview
        /// empty.
        /// </summary>
        private void OnNodeSelected(Element selected)
        {
            if(lastSelectedNode == selected)
            {
                return;
            }
            lastSelectedNode = selected;

            ContentTemplate template = contentDockItem.Content as ContentTemplate;
            // The old preview is cleared and pending preview tasks are cancelled, so a slow
            // earlier result is not shown for the new node. The tasks remove their own tokens
            // from pool threads, so the list is locked at each use.
            template.SetContent(null);

            // The lock has no braces, so it covers the whole if statement that follows.
            lock (contentLoadingTokens)
            if (contentLoadingTokens.Count > 0)
            {
                foreach (var token in contentLoadingTokens)
                {
                    token.Cancel();
                }
                contentLoadingTokens.Clear();
            }

            if(selected != null)
            {
                ((AttributesTemplate)attributesDockItem.Content).SetElement(selected);
                var document = selected.Document;

                // Only a top-level element, one whose parent is the document, is rendered from the
                // file.
                if (selected.Type == ElementType.Element && selected.Parent == document)
                {                    
                    if(selected.Name == "svg")
                    {
                        var contentLoadingToken = new CancellationTokenSource();
                        Task.Run(() =>
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, external DTDs and entities are not fetched while
                            // the file is parsed.
                            doc.XmlResolver = null;
                            // The file is read from disk, so edits not yet saved are not in this
                            // preview.
                            doc.Load(document.UriSource);                            
                            var svg = new SvgContent();
                            try
                            {
                                svg.LoadImage(doc, new RectangleF(0f, 0f, 1f, 1f));
                            }
                            catch
                            {
                                // A failed render returns before removing its token, which stays
                                // in the list until the next selection clears it.
                                return;
                            }
                            
                            // A task cancelled by a newer selection drops its result instead of
                            // replacing the newer preview.
                            if(!contentLoadingToken.IsCancellationRequested)
                            {
                                template.SetContent(svg.DrawImage(svg.GetBounds())); 
                            }
                            lock (contentLoadingTokens) contentLoadingTokens.Remove(contentLoadingToken);
                        }, contentLoadingToken.Token);
                        lock (contentLoadingTokens) contentLoadingTokens.Add(contentLoadingToken);
                        // Returning here keeps the base64 attempt below from running for this
                        // node.
                        return;
                    }
                }

                if (selected.Type == ElementType.Text || selected.Type == ElementType.CData)
                {
                    if (selected.Value.StartsWith("<svg"))
                    {
                        var contentLoadingToken = new CancellationTokenSource();
                        Task.Run(() =>
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;
                            // The node's own text is parsed, so this preview reflects the tree as
                            // edited.
                            doc.LoadXml(selected.Value);
                            var svg = new SvgContent();
                            try
                            {
                                svg.LoadImage(doc, new RectangleF(0f, 0f, 1f, 1f));    // small bounds
                            }
                            catch
                            {
                                return;
                            }
                            
                            if (!contentLoadingToken.IsCancellationRequested)
                            {
                                template.SetContent(svg.DrawImage(svg.GetBounds()));
                            }
                            lock (contentLoadingTokens) contentLoadingTokens.Remove(contentLoadingToken);
                        }, contentLoadingToken.Token);
                        lock (contentLoadingTokens) contentLoadingTokens.Add(contentLoadingToken);
                        return;
                        
                    }
                }


                // Convert.FromBase64String throws a FormatException for ordinary text, and the
                // outer catch swallows it, so plain values just show no preview.
                if (!string.IsNullOrEmpty(selected.Value))
                {
                    var contentLoadingToken = new CancellationTokenSource();
                    Task.Run(() =>
                    {
                        try
                        {
                            // Written as System.Convert because plain Convert in this file names a
                            // type with FromInt32 and FromBoolean members.
                            System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Convert.FromBase64String(selected.Value));
                            try
                            {
                                if (!contentLoadingToken.IsCancellationRequested)
                                {
                                    template.SetContent(Image.FromStream(stream));
                                }
                            }
                            catch
                            {
                                // The image reads from the stream for as long as it lives, so the
                                // stream is closed only when no image was made of it.
                                stream.Close();
                                throw;
                            }
                            // The token is removed only on the path that reaches this line.
                            lock (contentLoadingTokens) contentLoadingTokens.Remove(contentLoadingToken);
                        }
                        catch
                        {
                        }
                    }, contentLoadingToken.Token);
                    lock (contentLoadingTokens) contentLoadingTokens.Add(contentLoadingToken);
                }
            }
        }

        /// <summary>
        /// Reverses the subscriptions made in CreateFastTreeView, so the two lists must stay in
        /// step; a handler added there has to be removed here.
        /// </summary>
        private void UnsubscribeViewToolEvents(FastTreeView view)
        {
            view.ContentProvider = null;
            view.SelectedNodeChanged -= OnSelectedNodeChanged;
            view.EditNode -= OnEditNode;
            view.KeyDown -= OnKeyDown;
            view.KeyUp -= OnKeyUp;
            view.MouseDown -= OnMouseDown;
            view.MouseMove -= OnMouseMove;
            view.MouseUp -= OnMouseUp;
            view.DragOver -= OnDragOver;
            view.DragLeave -= OnDragLeave;
            view.DragDrop -= OnDragDrop;
        }

        /// <summary>
        /// Creates a tree view styled from options and wires every per-view handler this form uses.
        /// </summary>
        private FastTreeView CreateFastTreeView()
        {
            FastTreeView view = new FastTreeView();

            view.Font = new Font(options.FontName, (float)options.FontSize);
            view.WrapText = options.WrapText;
            view.MaxWrapLines = options.MaxWrapLines;
            view.ShowLines = options.ShowLines;
            view.ShowLineNumbers = options.ShowLineNumbers;
            view.ContentProvider = new ElementContentProvider(options);

            view.SelectedNodeChanged += OnSelectedNodeChanged;
            view.EditNode += OnEditNode;
            
            view.KeyDown += OnKeyDown;
            view.KeyUp += OnKeyUp;
            view.MouseDown += OnMouseDown;
            view.MouseMove += OnMouseMove;
            view.MouseUp += OnMouseUp;
            view.DragOver += OnDragOver;
            view.DragLeave += OnDragLeave;
            view.DragDrop += OnDragDrop;

            // A colour whose ARGB value is 0 counts as not set, and the view falls back to its
            // default background.
            if (options.BackgroundColor != null && options.BackgroundColor.Value.ToArgb() != 0)
            {
                view.BackColor = options.BackgroundColor.Value;
            }
            else
            {
                view.ResetBackColor();
            }
            // Selection colours are applied only when set; otherwise the view keeps its own.
            // OnOptions repeats these rules and must match them.
            if (options.SelectionColor != null && options.SelectionColor.Value.ToArgb() != 0)
            {
                view.SelectionColor = options.SelectionColor.Value;
            }
            if (options.SelectionChildColor != null && options.SelectionChildColor.Value.ToArgb() != 0)
            {
                view.SelectionChildColor = options.SelectionChildColor.Value;
            }

            return view;
        }

        /// <summary>
        /// Sends the new selection of whichever view raised the event to the panels.
        /// </summary>
        private void OnSelectedNodeChanged(object sender, EventArgs e)
        {
            FastTreeView view = sender as FastTreeView;
            LateNodeSelected(view.SelectedNode as Element);
        }

        private void OnEditNode(object sender, TreeNodeEventArgs e)
        {
            EditNode((FastTreeView)sender, e.Node);
        }

        /// <summary>
        /// Delete removes and Insert adds a child in the view that has focus.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                PropertyDelete(sender as FastTreeView);
            }
            if (e.KeyCode == Keys.Insert)
            {
                AddXml(sender as FastTreeView);
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            FastTreeView view = sender as FastTreeView;

            // The Apps key opens the context menu just below the selected node's bounds.
            if(e.KeyCode == Keys.Apps)
            {
                if(view.SelectedNode != null)
                {
                    Rectangle b = view.GetNodeBounds(view.SelectedNode);
                    // Setting the Tag tells the menu handlers which view the menu belongs to.
                    contextMenu.Tag = view;
                    this.contextMenu.Show(view, new Point(b.Left, b.Bottom));
                }
            }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // HitTest may return null, which leaves no drag armed.
            dragNode = (sender as FastTreeView).HitTest(e.X, e.Y);
            dragPoint = new Point(e.X, e.Y);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            FastTreeView view = sender as FastTreeView;
            if(options.AllowDrag && dragNode != null)
            {
                // Uses the sum of horizontal and vertical distance. Example: a press at (100,100)
                // and a move to (110,106) give 10 + 6 = 16, above 15, so the drag starts.
                if(Math.Abs(dragPoint.X - e.X) + Math.Abs(dragPoint.Y - e.Y) > 15)
                {
                    // The node travels as serialized XML text, which a drop target reads as
                    // Unicode text and passes to PasteSerializedXml.
                    string data = DocumentSerializer.Save(dragNode as Element);
                    // Cleared before the drag, so that one press starts only one drag even when
                    // a mouse move reaches this handler while DoDragDrop runs.
                    dragNode = null;
                    // Only Copy is offered, so the source node stays where it was.
                    view.DoDragDrop(data, DragDropEffects.Copy);
                }
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            FastTreeView view = sender as FastTreeView;
            // Clearing the armed node means a move after release never starts a drag.
            dragNode = null;
            
            // A right click shows the context menu at the pointer, provided a node is selected.
            if(e.Button == MouseButtons.Right)
            {
                if(view.SelectedNode != null)
                {
                    this.contextMenu.Tag = view;
                    this.contextMenu.Show(view, new Point(e.X, e.Y));
                }
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            FastTreeView view = sender as FastTreeView;
            // Drag coordinates come in screen space and are converted before any hit test or edge
            // check.
            Point p = view.PointToClient(new Point(e.X, e.Y));

            // drag and scroll
            if(p.Y < 40)
            {
                // Within 40 pixels of the top the view scrolls by 1 per event, and by 10 within 20
                // pixels; the bottom edge works the same way. Example: height 500, pointer at y
                // 470 is past 460 but not past 480, so it scrolls down by 1.
                int scrollUp = p.Y < 20 ? 10 : 1;
                view.ScrollPosition -= scrollUp;
            }
            else if(p.Y > view.Bounds.Height - 40)
            {
                int scrollDown = p.Y > view.Bounds.Height - 20 ? 10 : 1;
                view.ScrollPosition += scrollDown;
            }

            view.HighlightedNode = view.HitTest(p.X, p.Y);
            if(view.HighlightedNode == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            bool hasText = false;
            // Some foreign data objects throw InvalidCastException from GetDataPresent; that is
            // treated as no text.
            try
            {
                hasText = e.Data.GetDataPresent(DataFormats.UnicodeText);
            }
            catch (System.InvalidCastException)
            {
            }

            if (!hasText)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Only Element nodes accept a drop, because the text becomes their children.
            if((view.HighlightedNode as Element).Type != ElementType.Element)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Copy;
        }

        private void OnDragLeave(object sender, EventArgs e)
        {
            FastTreeView view = sender as FastTreeView;
            view.HighlightedNode = null;
        }

        /// <summary>
        /// The target is hit-tested again at the drop point, and the same checks as in OnDragOver
        /// are repeated before pasting.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            FastTreeView view = sender as FastTreeView;

            view.HighlightedNode = null;
            Point p = view.PointToClient(new Point(e.X, e.Y));

            ITreeNode target = view.HitTest(p.X, p.Y);
            if(target == null)
            {
                return;
            }

            if(!e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                return;
            }

            Element parent = target as Element;
            if(parent.Type != ElementType.Element)
            {
                return;
            }

            string data = (string)e.Data.GetData(DataFormats.UnicodeText);
            PasteSerializedXml(view, parent, data);
        }

        /// <summary>
        /// Edits an element's name or any other node's value through EditForm; an XML declaration
        /// is never edited.
        /// </summary>
        private void EditNode(FastTreeView view, ITreeNode treeNode)
        {
            Element node = (Element)treeNode;

            if(node.Type == ElementType.XmlDeclaration)
            {
                return;
            }

            EditForm editForm = new EditForm();
            editForm.ElementType = node.Type;
            editForm.Value = ((node.Type) != ElementType.Element) ? node.Value : node.Name;
            editForm.SetEditFont(new Font(options.FontName, (float)options.FontSize));
            if(editForm.ShowDialog(this) == DialogResult.OK)
            {
                if(node.Type == ElementType.Element)
                {
                    node.Name = editForm.Value;
                }
                else
                {
                    node.Value = editForm.Value;
                }
                // Marking the document modified makes OnWindowClosing ask to save.
                node.Document.IsModified = true;
                view.Invalidate();
            }
        }

        /// <summary>
        /// Save, Save As and Close need a tree view to act on.
        /// </summary>
        private void OnSaveMenuOpening(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            fileSaveMenuItem.Enabled = view != null;
            fileSaveAsMenuItem.Enabled = view != null;
            fileCloseMenuItem.Enabled = view != null;
        }

        private void OnMenuClosed(object sender, EventArgs e)
        {
            // A disabled item's shortcut does not fire, so the items that opening the menu
            // disabled are enabled again; their handlers check for a view and a selection.
            foreach(ToolStripItem item in ((ToolStripMenuItem)sender).DropDownItems)
            {
                item.Enabled = true;
            }
        }

        /// <summary>
        /// Creates an unsaved document in a new tab. Its Id is the plain word Document, so it never
        /// matches a path in OpenFileAsync, and several new documents share it.
        /// </summary>
        private void OnFileNew(object sender, EventArgs e)
        {
            Document document = Document.CreateNew(null);
            FastTreeView view = CreateFastTreeView();
            view.Model = document;
            if(document.ChildCount > 0)
            {
                view.SelectedNode = document.Children[0];
            }

            DockItem item = new DockItem();
            item.Header = "Document";
            item.Id = "Document";
            item.DockStyle = DockStyle.Fill;
            // Tag holds the document so closing the tab can ask to save it.
            item.Tag = document;
            item.Content = view;
            view.Tag = item;
            this.dockControl.Items.Add(item);

            view.Focus();
        }

        private async void OnFileOpen(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "XML documents(*.xml;*.xhtml;*.rdf;*.config;*.xaml)|*.xml;*.xhtml;*.rdf;*.config;*.xaml|All files(*.*)|*.*";
            if(openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                await OpenFileAsync(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke; a value outside the progress bar's range, 0 to 100
        /// unless changed, makes the setter throw.
        /// </summary>
        private void SetStatusValue(int value)
        {
            statusProgress.Value = value;
        }

        private void OnFileSave(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            Document document = view.Model as Document;
            FileSave(document, view);
        }

        /// <summary>
        /// Always asks for a name, even when the document already has a path.
        /// </summary>
        private void OnFileSaveAs(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            Document document = view.Model as Document;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "XML documents(*.xml;*.xhtml;*.rdf;*.config;*.xaml)|*.xml;*.xhtml;*.rdf;*.config;*.xaml|All files(*.*)|*.*";
            if(saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                FileSave(document, view, saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Saves to the document's path, or asks for one when it has none; cancelling the dialog
        /// saves nothing and the document stays modified.
        /// </summary>
        private void FileSave(Document document, FastTreeView view)
        {
            if(string.IsNullOrEmpty(document.UriSource))
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = "Document";
                saveFileDialog.Filter = "XML documents(*.xml;*.xhtml;*.rdf;*.config;*.xaml)|*.xml;*.xhtml;*.rdf;*.config;*.xaml|All files(*.*)|*.*";
                if(saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    FileSave(document, view, saveFileDialog.FileName);
                }
            }
            else
            {
                FileSave(document, view, document.UriSource);
            }
        }

        /// <summary>
        /// After an optional warning, writes the tree to fileName, then updates UriSource, clears
        /// IsModified and renames the tab. The tab Id changes too, so the duplicate check in
        /// OpenFileAsync matches the new path.
        /// </summary>
        private void FileSave(Document document, FastTreeView view, string fileName)
        {
            if(options.WarnOnSave)
            {
                if(MessageBox.Show(this, "Saving this document will save only information displayed in the document tree view." + Environment.NewLine +
                    "If data is not displayed in the tree it will be lost because only tree content is saved.", "XmlViewer",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                {
                    return;
                }
            }

            // The document is serialized to memory first, so a failure leaves an existing file as
            // it was.
            using(MemoryStream buffer = new MemoryStream())
            {
                try
                {
                    // A serializer error goes to the red status bar and the file on disk is left
                    // untouched.
                    DocumentSerializer.Save(document, buffer);
                }
                catch(Exception ex)
                {
                    this.statusMessage.Text = ex.Message;
                    this.statusMessage.BackColor = Color.Red;
                    return;
                }                
                File.WriteAllBytes(fileName, buffer.ToArray());
                document.UriSource = fileName;
                document.IsModified = false;

                DockItem item = view.Tag as DockItem;
                if(item != null)
                {
                    item.Header = Path.GetFileName(fileName);
                    item.Id = fileName;
                    dockControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Serializes the current tree, edits included, parses it into an XPathDocument, loads the
        /// stylesheet and runs the transform into memory. The result text opens in a new dock item,
        /// and a failure while loading or transforming stops with a red status message.
        /// </summary>
        private void ApplyXslTransform(Document document, string fileName)
        {
            System.IO.MemoryStream source = new System.IO.MemoryStream();
            DocumentSerializer.Save(document, source);
            source.Flush();
            // Rewound so the reader starts at the first byte written.
            source.Seek(0, SeekOrigin.Begin);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are parsed but, with no resolver, nothing external is fetched.
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.XmlResolver = null;
            XPathDocument xPathDocument;

            XslCompiledTransform transform = new XslCompiledTransform();
            try
            {
                xPathDocument = new XPathDocument(XmlReader.Create(source, readerSettings));
                transform.Load(fileName);
            }
            catch(Exception ex)
            {
                this.statusMessage.Text = ex.Message;
                this.statusMessage.BackColor = Color.Red;
                return;
            }

            System.IO.MemoryStream result = new System.IO.MemoryStream();
            // A null encoding makes XmlTextWriter write UTF-8.
            XmlTextWriter writer = new XmlTextWriter(result, null);
            try
            {
                transform.Transform(xPathDocument, null, writer);
            }
            catch(Exception ex)
            {
                this.statusMessage.Text = ex.Message;
                this.statusMessage.BackColor = Color.Red;
                return;
            }
            result.Flush();
            // Rewound so the reader below sees the whole result.
            result.Seek(0, SeekOrigin.Begin);
                       
            // The result item has no Tag, so closing it neither asks to save nor goes through the
            // cleanup in OnWindowClosed.
            DockItem item = new DockItem();
            item.Header = "XSL Result";
            item.DockStyle = DockStyle.None;            
            BrowserTemplate template = new BrowserTemplate();
            template.Margin = new System.Windows.Forms.Padding(0);
            StreamReader reader = new StreamReader(result);                        
            template.SetContent(reader.ReadToEnd());
            item.Content = template;
            this.dockControl.Items.Add(item);

            result.Dispose();
            source.Dispose();
        }

        /// <summary>
        /// Closing goes through OnWindowClosing, so a modified document still asks to be saved.
        /// </summary>
        private void OnFileClose(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view != null)
            {
                if(view.Tag != null)
                {
                    dockControl.CloseItem((DockItem)view.Tag);
                }
            }
        }

        /// <summary>
        /// Each document tab is closed in turn; cancelling one prompt keeps only that tab open.
        /// </summary>
        private void OnFileCloseAll(object sender, EventArgs e)
        {
            foreach (DockItem item in dockControl.FindAllItems())
            {
                if (item.Content is FastTreeView)
                {
                    dockControl.CloseItem(item);
                }
            }
        }

        private void OnFileExit(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The About dialog can change the license state, so the title and activate item are
        /// refreshed once it closes.
        /// </summary>
        private void OnHelpAbout(object sender, EventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            DialogResult result = aboutForm.ShowDialog(this);
            if(Licensing.IsLicensed)
            {
                this.Text = "XmlViewer";
                helpActivateMenuItem.Visible = false;
            }
        }

        /// <summary>
        /// The key is stored in the license file only after the dialog succeeds; SetupLicense reads
        /// it at the next start.
        /// </summary>
        private void OnHelpActivate(object sender, EventArgs e)
        {
            ActivateForm activateForm = new ActivateForm();
            if(activateForm.ShowDialog(this) == DialogResult.OK)
            {
                DialogResult result = MessageBox.Show(this, "To enable your new settings the application must restart. Press OK to automatically restart XmlViewer.", "XmlViewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Text = "XmlViewer";
                helpActivateMenuItem.Visible = false;

                // FileMode.Create overwrites any earlier key file.
                using(System.IO.StreamWriter file = new StreamWriter(new FileStream(GetLicensePath(true), FileMode.Create, FileAccess.Write, FileShare.Read)))
                {
                    file.Write(activateForm.LicenseKey);
                }
            }
        }

        /// <summary>
        /// Handler for the status-bar Cancel link; the same effect as Escape while loading.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            if(loadingTask != null)
            {
                loadingTokenSource.Cancel();
            }
        }

        /// <summary>
        /// First enables everything by whether a view exists, then narrows by selection and
        /// bookmark count. Both changing texts are reset on each opening before being adjusted.
        /// </summary>
        private void OnEditMenuOpening(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            editCopyMenuItem.Enabled = view != null;
            editPasteMenuItem.Enabled = view != null;
            findMenuItem.Enabled = view != null;
            findNextMenuItem.Enabled = view != null;
            findPreviousMenuItem.Enabled = view != null;
            bookmarkToggleMenuItem.Enabled = view != null;
            bookmarkDisableAllMenuItem.Enabled = view != null;
            bookmarkClearMenuItem.Enabled = view != null;
            bookmarkPreviousMenuItem.Enabled = view != null;
            bookmarkNextMenuItem.Enabled = view != null;
            bookmarkClearAllMenuItem.Enabled = view != null;
            gotoMenuItem.Enabled = view != null;

            bookmarkDisableAllMenuItem.Text = "Erase Local Bookmarks";
            bookmarkClearMenuItem.Text = Descriptors.StringTable.ReadString(7731);

            if(view != null)
            {
                int count = view.GetBookmarkCount();
                if(view.GetAllBookmarksDisabled())
                {
                    bookmarkDisableAllMenuItem.Text = "Erase Local Bookmarks (bookmarks are disabled)";
                }
                if(count == 0)
                {
                    bookmarkDisableAllMenuItem.Enabled = false;
                }
                if (view.SelectedNode != null)
                {
                    editCopyMenuItem.Enabled = true;
                    // Paste needs an element as target and a string on the clipboard;
                    // GetDataObject can return null, which the ?. turns into false.
                    editPasteMenuItem.Enabled = ((Element)view.SelectedNode).Type == ElementType.Element && Clipboard.GetDataObject()?.GetDataPresent(typeof(string)) == true;
                    bookmarkToggleMenuItem.Enabled = true;
                    // GetBookmark returns null for no bookmark, or true or false for a bookmark;
                    // Clear is enabled for either value, and its text changes only when the value
                    // is true.
                    bool? bookmark = view.GetBookmark(view.SelectedNode);
                    bookmarkClearMenuItem.Enabled = view.SelectedNode != null && bookmark != null;
                    if (view.GetBookmark(view.SelectedNode) == true)
                    {
                        bookmarkClearMenuItem.Text = "Clear Bookmark";
                    }
                    bookmarkPreviousMenuItem.Enabled = count > 0;
                    bookmarkNextMenuItem.Enabled = count > 0;
                }
                else
                {
                    editCopyMenuItem.Enabled = false;
                    editPasteMenuItem.Enabled = false;
                    bookmarkToggleMenuItem.Enabled = false;
                    bookmarkClearMenuItem.Enabled = false;
                    bookmarkPreviousMenuItem.Enabled = false;
                    bookmarkNextMenuItem.Enabled = false;
                }
                bookmarkClearAllMenuItem.Enabled = count > 0;
            }
        }

        /// <summary>
        /// Puts the selected node on the clipboard as serialized XML text.
        /// </summary>
        private void OnEditCopy(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            Element node = view.SelectedNode as Element;
            if(node == null)
            {
                return;
            }

            Clipboard.SetText(DocumentSerializer.Save(node));
        }

        private void OnEditPaste(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            Element selected = view.SelectedNode as Element;
            if(selected == null)
            {
                return;
            }
            if(selected.Type != ElementType.Element)
            {
                return;
            }

            if(Clipboard.GetDataObject()?.GetDataPresent(typeof(string)) != true)
            {
                return;
            }
            // The data object is fetched again here; the check above has already confirmed a
            // string is present.
            string data = Clipboard.GetDataObject().GetData(typeof(string)) as string;
            
            PasteSerializedXml(view, selected, data);
        }

        /// <summary>
        /// Text starting with XmlViewer markup can go in as elements after a Yes, No, Cancel
        /// question; any other text, or No, is appended as a Text child. Cancel aborts.
        /// </summary>
        private void PasteSerializedXml(FastTreeView view, Element selected, string data)
        {
            bool asElement = false;
            
            if(data.StartsWith("<XmlViewer"))
            {
                DialogResult result = MessageBox.Show(this, "Do you want to insert as element? (otherwise content will be inserted as text)", "XmlViewer", MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question);
                if(result == DialogResult.Yes)
                {
                    asElement = true;
                }
                if(result == DialogResult.Cancel)
                {
                    return;
                }
            }

            if(asElement)
            {
                // preserve children count in case of failure
                int count = selected.ChildCount;
                try
                {
                    using(MemoryStream stream = new MemoryStream())
                    {
                        // The writer is flushed rather than disposed, because disposing it would
                        // close the stream before it is read.
                        StreamWriter writer = new StreamWriter(stream);
                        writer.Write(data);
                        writer.Flush();
                        stream.Seek(0, SeekOrigin.Begin);

                        // Updates and notifications are off during the load, so the view is not
                        // refreshed for each new node.
                        view.SuspendUpdates();
                        view.Model.SuspendNotifications = true;
                        // Parses the stream and appends its nodes as children of the selected
                        // element.
                        DocumentLoader.Load(selected, stream, false, CancellationToken.None, null);
                        view.Model.SuspendNotifications = false;
                        // The suspended notifications did not mark the document modified.
                        selected.Document.IsModified = true;

                        // Gives the appended children indices that match their positions.
                        selected.AssignIndices();
                        if(!selected.IsExpanded)
                        {
                            selected.IsExpanded = true;
                        }
                        view.ResumeUpdates();
                    }
                }
                catch(Exception ex)
                {
                    // Rolls back by removing every child past the saved count. Example: three
                    // children before and five after a partial load, so index 3 is removed twice.
                    selected.Document.SuspendNotifications = true;
                    while(selected.ChildCount > count)
                    {
                        selected.Children.RemoveAt(count);
                    }
                    selected.Document.SuspendNotifications = false;
                    view.ResumeUpdates();
                    MessageBox.Show(this, string.Format("Unable to load Xml element. Operation has been reverted{0}Thrown exception: {1}", Environment.NewLine, ex.Message),
                        "XmlViewer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                // The text node is appended with the next index.
                Element text = new Element(ElementType.Text);
                text.Index = selected.ChildCount;
                text.Value = data;
                selected.Children.Add(text);
                if(!selected.IsExpanded)
                {
                    selected.IsExpanded = true;
                }

                view.Invalidate();
            }
        }

        /// <summary>
        /// Copies the stored search settings into the find window each time before showing it
        /// modeless.
        /// </summary>
        private void OnEditFind(object sender, EventArgs e)
        {
            findForm.FindWhat = findOptions.FindWhat;
            findForm.SearchHistory = findOptions.SearchHistory;
            findForm.MatchCase = findOptions.MatchCase;
            findForm.MatchWholeWord = findOptions.MatchWholeWord;
            findForm.SearchAttributes = findOptions.SearchAttributes;
            findForm.SearchElementNames = findOptions.SearchElementNames;
            findForm.SearchElementValues = findOptions.SearchElementValues;
            findForm.Show();
            findForm.Activate();
        }

        /// <summary>
        /// F3 searches with the stored settings without opening the find window.
        /// </summary>
        private void OnSearchNext(object sender, EventArgs e)
        {            
            SearchNextNode();
        }

        private void OnSearchPrevious(object sender, EventArgs e)
        {            
            SearchPreviousNode();
        }

        /// <summary>
        /// The form's values are stored first, so later F3 presses and the saved settings use them.
        /// </summary>
        private void OnFindNext(object sender, EventArgs e)
        {
            findOptions.FindWhat = findForm.FindWhat;
            findOptions.MatchCase = findForm.MatchCase;
            findOptions.MatchWholeWord = findForm.MatchWholeWord;
            findOptions.SearchAttributes = findForm.SearchAttributes;
            findOptions.SearchElementNames = findForm.SearchElementNames;
            findOptions.SearchElementValues = findForm.SearchElementValues;
     
            SearchNextNode();     
        }

        private void OnFindPrev(object sender, EventArgs e)
        {            
            findOptions.FindWhat = findForm.FindWhat;
            findOptions.MatchCase = findForm.MatchCase;
            findOptions.MatchWholeWord = findForm.MatchWholeWord;
            findOptions.SearchAttributes = findForm.SearchAttributes;
            findOptions.SearchElementNames = findForm.SearchElementNames;
            findOptions.SearchElementValues = findForm.SearchElementValues;

            SearchPreviousNode();
        }

        /// <summary>
        /// Searches forward from the selected node. A hit is selected, its ancestors expanded and
        /// it is scrolled into view; a miss is reported in the status bar in the normal colour.
        /// </summary>
        private void SearchNextNode()
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }
            Element node = DocumentExplorer.FindNext(view.Model as Document, view.SelectedNode as Element, findOptions);
            if (node != null)
            {
                view.SelectedNode = node;
                view.ExpandTo(node);
                view.BringIntoView(node);
            }
            else
            {
                this.statusMessage.Text = string.Format("\"{0}\" not found", findOptions.FindWhat);
                this.statusMessage.ResetBackColor();
            }
        }

        private void SearchPreviousNode()
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }

            Element node = DocumentExplorer.FindPrevious(view.Model as Document, view.SelectedNode as Element, findOptions);
            if(node != null)
            {
                view.SelectedNode = node;
                view.ExpandTo(node);
                view.BringIntoView(node);
            }
            else
            {
                this.statusMessage.Text = string.Format("\"{0}\" not found", findOptions.FindWhat);
                this.statusMessage.ResetBackColor();
            }
        }

        private void OnBookmarkToggle(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view != null)
            {
                view.ToggleBookmark();
            }
        }

        private void OnBookmarkDisableAll(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view != null)
            {
                view.SetAllBookmarks(view.GetAllBookmarksDisabled());
            }
        }

        /// <summary>
        /// Flips an existing bookmark between true and false; a node without a bookmark is left
        /// alone.
        /// </summary>
        private void OnBookmarkClear(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view != null)
            {
                if(view.SelectedNode != null)
                {
                    bool? bookmark = view.GetBookmark(view.SelectedNode);
                    if(bookmark != null)
                    {
                        view.SetBookmark(view.SelectedNode, !bookmark.Value);
                    }
                }                
            }
        }

        private void OnBookmarkPrevious(object sender, EventArgs e)
        {
            var view = GetSelectedView();
            if (view == null)
            {
                return;
            }
            // Only nodes whose bookmark is true count, so false bookmarks are skipped.
            Element node = DocumentExplorer.FindPrevious(view.Model as Document, view.SelectedNode as Element, x => view.GetBookmark(x) == true);
            if(node != null)
            {
                view.SelectedNode = node;
                view.ExpandTo(node);
                view.BringIntoView(node);
            }
        }

        private void OnBookmarkNext(object sender, EventArgs e)
        {
            var view = GetSelectedView();
            if (view == null)
            {
                return;
            }
            Element node = DocumentExplorer.FindNext(view.Model as Document, view.SelectedNode as Element, x => view.GetBookmark(x) == true);
            if (node != null)
            {
                view.SelectedNode = node;
                view.ExpandTo(node);
                view.BringIntoView(node);
            }
        }

        /// <summary>
        /// Passing null removes every bookmark in the view.
        /// </summary>
        private void OnBookmarkClearAll(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view != null)
            {
                view.SetAllBookmarks(null);
            }
        }

        /// <summary>
        /// The dialog starts at the selected node's line and is limited to the line number of the
        /// document's last node.
        /// </summary>
        private void OnGotoLine(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if (view == null)
            {
                return;
            }
            ITreeNode lastNode = Descriptors.TreeNodeExtensions.GetLastChildOrSelf(view.Model as Document);
            GoToForm goToForm = new GoToForm();
            goToForm.LineNumber = view.SelectedNode.LineNumber;
            goToForm.MaxLineNumber = lastNode.LineNumber;
            if (goToForm.ShowDialog(this) == DialogResult.OK)
            {
                view.GoToLine(goToForm.LineNumber);
            }
        }

        /// <summary>
        /// Apply Stylesheets is enabled only when the document has an xml-stylesheet processing
        /// instruction; a custom transform is available for any open document.
        /// </summary>
        private void OnToolsMenuOpening(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                xsltEvalMenuItem.Enabled = false;
                xslEnterMenuItem.Enabled = false;
                return;
            }

            Document document = view.Model as Document;
            Element stylesheetElement = null;
            // ForEach stops when the callback returns false, so the first processing instruction
            // whose name contains "xml-stylesheet" wins.
            document.ForEach(
                delegate(Element element)
                {
                    if(element.Type == ElementType.ProcessingInstruction)
                    {
                        if(element.Name.Contains("xml-stylesheet"))
                        {
                            stylesheetElement = element;
                            return false;
                        }                            
                    }                    
                    return true;
                }
            );

            xsltEvalMenuItem.Enabled = stylesheetElement != null;
            xslEnterMenuItem.Enabled = true;
        }

        /// <summary>
        /// Finds the first xml-stylesheet instruction and uses its href only when its type is
        /// exactly text/xsl; with no usable stylesheet the method does nothing.
        /// </summary>
        private void OnXslEval(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }
            Document document = view.Model as Document;
            Element stylesheetElement = null;
            document.ForEach(
                delegate(Element element)
                {
                    if(element.Type == ElementType.ProcessingInstruction)
                    {
                        if(element.Name.Contains("xml-stylesheet"))
                        { 
                            stylesheetElement = element;
                            return false;   
                        }
                    }
                    return true;
                }
            );

            string xslFileName = string.Empty;
            if(stylesheetElement != null)
            {
                var type = stylesheetElement.Attributes["type"];
                var href = stylesheetElement.Attributes["href"];

                if(type != null && href != null)
                { 
                    if(type.Value == "text/xsl")
                    {
                        xslFileName = href.Value;
                    }
                }
            }

            if(!string.IsNullOrEmpty(xslFileName))
            {
                // A relative href is resolved against the document's folder. Without UriSource it
                // stays relative and File.Exists resolves it against the current directory.
                if(!System.IO.Path.IsPathRooted(xslFileName))
                {
                    if(!string.IsNullOrEmpty(document.UriSource))
                    {
                        xslFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(document.UriSource), xslFileName);
                    }
                }
                
                if(!File.Exists(xslFileName))
                {
                    this.statusMessage.Text = string.Format("XSLT file '{0}' not found", xslFileName);
                    this.statusMessage.BackColor = Color.Red;	
                    return;
                }
            
                ApplyXslTransform(document, xslFileName);
            }
        }

        /// <summary>
        /// Applies a stylesheet picked in a file dialog, whatever the document declares.
        /// </summary>
        private void OnXslEnter(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if(view == null)
            {
                return;
            }
            Document document = view.Model as Document;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "XML stylesheets(*.xsl)|*.xsl|All files(*.*)|*.*";
            if(openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                ApplyXslTransform(document, openFileDialog.FileName);
            }
        }

        /// <summary>
        /// The check marks show whether each panel is currently in the dock.
        /// </summary>
        private void OnViewMenuOpening(object sender, EventArgs e)
        {
            var items = dockControl.FindAllItems();
            viewAttributesMenuItem.Checked = items.Contains(this.attributesDockItem);
            viewContentMenuItem.Checked = items.Contains(this.contentDockItem);
        }

        /// <summary>
        /// Uses the check state set when the menu opened: a shown panel is closed, a hidden one is
        /// added back.
        /// </summary>
        private void OnViewAttributes(object sender, EventArgs e)
        {
            if (viewAttributesMenuItem.Checked)
            {
                dockControl.CloseItem(this.attributesDockItem);
            }
            else
            {
                dockControl.Items.Add(this.attributesDockItem);
            }
        }

        private void OnViewContent(object sender, EventArgs e)
        {
            if (viewContentMenuItem.Checked)
            {
                dockControl.CloseItem(this.contentDockItem);
            }
            else
            {
                dockControl.Items.Add(this.contentDockItem);
            }
        }

        private void OnViewWindowList(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After OK the display options are applied again to every open tree view, following the
        /// same colour rules as CreateFastTreeView.
        /// </summary>
        private void OnOptions(object sender, EventArgs e)
        {
            optionsForm.SetOptions(options);
            if (optionsForm.ShowDialog(this) == DialogResult.OK)
            {
                foreach(DockItem item in dockControl.Items)
                {
                    if(item.Content is FastTreeView)
                    {
                        var view = (FastTreeView)item.Content;
                        view.WrapText = options.WrapText;
                        view.ShowLines = options.ShowLines;
                        view.ShowLineNumbers = options.ShowLineNumbers;
                        view.Font = new Font(options.FontName, (float)options.FontSize);
                        if (options.BackgroundColor != null && options.BackgroundColor.Value.ToArgb() != 0)
                        {
                            view.BackColor = options.BackgroundColor.Value;
                        }
                        else
                        {
                            view.ResetBackColor();
                        }
                        if (options.SelectionColor != null && options.SelectionColor.Value.ToArgb() != 0)
                        {
                            view.SelectionColor = options.SelectionColor.Value;
                        }
                        if (options.SelectionChildColor != null && options.SelectionChildColor.Value.ToArgb() != 0)
                        {
                            view.SelectionChildColor = options.SelectionChildColor.Value;
                        }

                        Document document = (Document)view.Model;
                        view.SuspendUpdates();
                        document.ForEach(
                            delegate(Element element)
                            {
                                if(element.Type == ElementType.Comment)
                                {
                                    // Unlike the open path, this also shows comments again when
                                    // the option is turned back on.
                                    element.Visible = options.ShowCommentsInTree;
                                }
                                return true;
                            });
                        view.ResumeUpdates();
                    }
                }
            }
        }

        #region System
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileNewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileOpenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileCloseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileCloseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileCloseAllSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.fileOpenRecentMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileOpenRecentSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.fileExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainEditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editCopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSeparator1MenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.findMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findNextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findPreviousMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bookmarkSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.bookmarkToggleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bookmarkDisableAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bookmarkClearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bookmarkPreviousMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bookmarkNextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bookmarkClearAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gotoSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.gotoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainXpathMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xsltEvalMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xslEnterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewAttributesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewWindowsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewContentMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.settingsOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpAboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpActivateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.statusMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusCancel = new MindFusion.Applications.XmlViewer.Controls.LinkLabelStripItem();
            this.statusProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.statusTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.dockControl = new MindFusion.UI.WinForms.DockControl();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.expandAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.editInsertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editInsertSibling = new System.Windows.Forms.ToolStripMenuItem();
            this.editDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPropertyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenuItem,
            this.mainEditMenuItem,
            this.mainXpathMenuItem,
            this.mainViewMenuItem,
            this.helpMenuItem});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(1008, 24);
            this.mainMenu.TabIndex = 3;
            // 
            // fileMenuItem
            // 
            this.fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileNewMenuItem,
            this.fileOpenMenuItem,
            this.fileSaveMenuItem,
            this.fileSaveAsMenuItem,
            this.fileCloseMenuItem,
            this.fileCloseAllMenuItem,
            this.fileCloseAllSeparator,
            this.fileOpenRecentMenuItem,
            this.fileOpenRecentSeparator,
            this.fileExitMenuItem});
            this.fileMenuItem.Name = "fileMenuItem";
            this.fileMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileMenuItem.Text = "&File";
            this.fileMenuItem.DropDownOpening += new System.EventHandler(this.OnSaveMenuOpening);
            this.fileMenuItem.DropDownClosed += new System.EventHandler(this.OnMenuClosed);
            // 
            // fileNewMenuItem
            // 
            this.fileNewMenuItem.Name = "fileNewMenuItem";
            this.fileNewMenuItem.ShortcutKeys = System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control;
            this.fileNewMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileNewMenuItem.Text = "&New";
            this.fileNewMenuItem.Click += new System.EventHandler(this.OnFileNew);
            // 
            // fileOpenMenuItem
            // 
            this.fileOpenMenuItem.Name = "fileOpenMenuItem";
            this.fileOpenMenuItem.ShortcutKeys = System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control;
            this.fileOpenMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileOpenMenuItem.Text = "&Open...";
            this.fileOpenMenuItem.Click += new System.EventHandler(this.OnFileOpen);
            // 
            // fileSaveMenuItem
            // 
            this.fileSaveMenuItem.Name = "fileSaveMenuItem";
            this.fileSaveMenuItem.ShortcutKeys = System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control;
            this.fileSaveMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileSaveMenuItem.Text = "&Save As XML...";
            this.fileSaveMenuItem.Click += new System.EventHandler(this.OnFileSave);
            // 
            // fileSaveAsMenuItem
            // 
            this.fileSaveAsMenuItem.Name = "fileSaveAsMenuItem";
            this.fileSaveAsMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileSaveAsMenuItem.Text = "Save As XML &As ...";
            this.fileSaveAsMenuItem.Click += new System.EventHandler(this.OnFileSaveAs);
            // 
            // fileCloseMenuItem
            // 
            this.fileCloseMenuItem.Name = "fileCloseMenuItem";
            this.fileCloseMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileCloseMenuItem.Text = "&Close";
            this.fileCloseMenuItem.Click += new System.EventHandler(this.OnFileClose);
            // 
            // fileCloseAllMenuItem
            // 
            this.fileCloseAllMenuItem.Name = "fileCloseAllMenuItem";
            this.fileCloseAllMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileCloseAllMenuItem.Text = "Close All";
            this.fileCloseAllMenuItem.Click += new System.EventHandler(this.OnFileCloseAll);
            // 
            // fileCloseAllSeparator
            // 
            this.fileCloseAllSeparator.Name = "fileCloseAllSeparator";
            this.fileCloseAllSeparator.Size = new System.Drawing.Size(152, 6);
            // 
            // fileOpenRecentMenuItem
            // 
            this.fileOpenRecentMenuItem.Name = "fileOpenRecentMenuItem";
            this.fileOpenRecentMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileOpenRecentMenuItem.Text = "R&ecent Files";
            this.fileOpenRecentMenuItem.Visible = false;
            // 
            // fileOpenRecentSeparator
            // 
            this.fileOpenRecentSeparator.Name = "fileOpenRecentSeparator";
            this.fileOpenRecentSeparator.Size = new System.Drawing.Size(152, 6);
            this.fileOpenRecentSeparator.Visible = false;
            // 
            // fileExitMenuItem
            // 
            this.fileExitMenuItem.Name = "fileExitMenuItem";
            this.fileExitMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fileExitMenuItem.Text = "E&xit";
            this.fileExitMenuItem.Click += new System.EventHandler(this.OnFileExit);
            // 
            // mainEditMenuItem
            // 
            this.mainEditMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editCopyMenuItem,
            this.editPasteMenuItem,
            this.editSeparator1MenuItem,
            this.findMenuItem,
            this.findNextMenuItem,
            this.findPreviousMenuItem,
            this.bookmarkSeparatorMenuItem,
            this.bookmarkToggleMenuItem,
            this.bookmarkDisableAllMenuItem,
            this.bookmarkClearMenuItem,
            this.bookmarkPreviousMenuItem,
            this.bookmarkNextMenuItem,
            this.bookmarkClearAllMenuItem,
            this.gotoSeparator,
            this.gotoMenuItem});
            this.mainEditMenuItem.Name = "mainEditMenuItem";
            this.mainEditMenuItem.Size = new System.Drawing.Size(39, 20);
            this.mainEditMenuItem.Text = "Edit";
            this.mainEditMenuItem.DropDownOpening += new System.EventHandler(this.OnEditMenuOpening);
            this.mainEditMenuItem.DropDownClosed += new System.EventHandler(this.OnMenuClosed);
            // 
            // editCopyMenuItem
            // 
            this.editCopyMenuItem.Name = "editCopyMenuItem";
            this.editCopyMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            this.editCopyMenuItem.Size = new System.Drawing.Size(258, 22);
            this.editCopyMenuItem.Text = "&Copy";
            this.editCopyMenuItem.Click += new System.EventHandler(this.OnEditCopy);
            // 
            // editPasteMenuItem
            // 
            this.editPasteMenuItem.Name = "editPasteMenuItem";
            this.editPasteMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V;
            this.editPasteMenuItem.Size = new System.Drawing.Size(258, 22);
            this.editPasteMenuItem.Text = "&Paste";
            this.editPasteMenuItem.Click += new System.EventHandler(this.OnEditPaste);
            // 
            // editSeparator1MenuItem
            // 
            this.editSeparator1MenuItem.Name = Descriptors.StringTable.ReadString(8885);
            this.editSeparator1MenuItem.Size = new System.Drawing.Size(255, 6);
            // 
            // findMenuItem
            // 
            this.findMenuItem.Name = Descriptors.StringTable.ReadString(8906);
            this.findMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control;
            this.findMenuItem.Size = new System.Drawing.Size(258, 22);
            this.findMenuItem.Text = Descriptors.StringTable.ReadString(8931);
            this.findMenuItem.Click += new System.EventHandler(this.OnEditFind);
            // 
            // findNextMenuItem
            // 
            this.findNextMenuItem.Name = Descriptors.StringTable.ReadString(8948);
            this.findNextMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.findNextMenuItem.Size = new System.Drawing.Size(258, 22);
            this.findNextMenuItem.Text = Descriptors.StringTable.ReadString(8981);
            this.findNextMenuItem.Click += new System.EventHandler(this.OnSearchNext);
            // 
            // findPreviousMenuItem
            // 
            this.findPreviousMenuItem.Name = Descriptors.StringTable.ReadString(9002);
            this.findPreviousMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Shift;
            this.findPreviousMenuItem.Size = new System.Drawing.Size(258, 22);
            this.findPreviousMenuItem.Text = Descriptors.StringTable.ReadString(9043);
            this.findPreviousMenuItem.Click += new System.EventHandler(this.OnSearchPrevious);
            // 
            // bookmarkSeparatorMenuItem
            // 
            this.bookmarkSeparatorMenuItem.Name = Descriptors.StringTable.ReadString(9072);
            this.bookmarkSeparatorMenuItem.Size = new System.Drawing.Size(255, 6);
            // 
            // bookmarkToggleMenuItem
            // 
            this.bookmarkToggleMenuItem.Name = Descriptors.StringTable.ReadString(9093);
            this.bookmarkToggleMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2 | System.Windows.Forms.Keys.Control;
            this.bookmarkToggleMenuItem.Size = new System.Drawing.Size(258, 22);
            this.bookmarkToggleMenuItem.Text = Descriptors.StringTable.ReadString(9138);
            this.bookmarkToggleMenuItem.Click += new System.EventHandler(this.OnBookmarkToggle);
            // 
            // bookmarkDisableAllMenuItem
            // 
            this.bookmarkDisableAllMenuItem.Name = Descriptors.StringTable.ReadString(9171);
            this.bookmarkDisableAllMenuItem.Size = new System.Drawing.Size(258, 22);
            this.bookmarkDisableAllMenuItem.Text = "Erase Local Bookmarks";
            this.bookmarkDisableAllMenuItem.Click += new System.EventHandler(this.OnBookmarkDisableAll);
            // 
            // bookmarkClearMenuItem
            // 
            this.bookmarkClearMenuItem.Name = Descriptors.StringTable.ReadString(9226);
            this.bookmarkClearMenuItem.Size = new System.Drawing.Size(258, 22);
            this.bookmarkClearMenuItem.Text = Descriptors.StringTable.ReadString(7731);
            this.bookmarkClearMenuItem.Click += new System.EventHandler(this.OnBookmarkClear);
            // 
            // bookmarkPreviousMenuItem
            // 
            this.bookmarkPreviousMenuItem.Name = Descriptors.StringTable.ReadString(9271);
            this.bookmarkPreviousMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2 | System.Windows.Forms.Keys.Shift;
            this.bookmarkPreviousMenuItem.Size = new System.Drawing.Size(258, 22);
            this.bookmarkPreviousMenuItem.Text = Descriptors.StringTable.ReadString(9320);
            this.bookmarkPreviousMenuItem.Click += new System.EventHandler(this.OnBookmarkPrevious);
            // 
            // bookmarkNextMenuItem
            // 
            this.bookmarkNextMenuItem.Name = Descriptors.StringTable.ReadString(9357);
            this.bookmarkNextMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.bookmarkNextMenuItem.Size = new System.Drawing.Size(258, 22);
            this.bookmarkNextMenuItem.Text = Descriptors.StringTable.ReadString(9398);
            this.bookmarkNextMenuItem.Click += new System.EventHandler(this.OnBookmarkNext);
            // 
            // bookmarkClearAllMenuItem
            // 
            this.bookmarkClearAllMenuItem.Name = Descriptors.StringTable.ReadString(9427);
            this.bookmarkClearAllMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2 | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control;
            this.bookmarkClearAllMenuItem.Size = new System.Drawing.Size(258, 22);
            this.bookmarkClearAllMenuItem.Text = Descriptors.StringTable.ReadString(9478);
            this.bookmarkClearAllMenuItem.Click += new System.EventHandler(this.OnBookmarkClearAll);
            // 
            // gotoSeparator
            // 
            this.gotoSeparator.Name = Descriptors.StringTable.ReadString(9519);
            this.gotoSeparator.Size = new System.Drawing.Size(255, 6);
            // 
            // gotoMenuItem
            // 
            this.gotoMenuItem.Name = Descriptors.StringTable.ReadString(9540);
            this.gotoMenuItem.ShortcutKeys = System.Windows.Forms.Keys.G | System.Windows.Forms.Keys.Control;
            this.gotoMenuItem.Size = new System.Drawing.Size(258, 22);
            this.gotoMenuItem.Text = Descriptors.StringTable.ReadString(9565);
            this.gotoMenuItem.Click += new System.EventHandler(this.OnGotoLine);
            // 
            // mainXpathMenuItem
            // 
            this.mainXpathMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.xsltEvalMenuItem,
            this.xslEnterMenuItem});
            this.mainXpathMenuItem.Name = "mainXpathMenuItem";
            this.mainXpathMenuItem.Size = new System.Drawing.Size(48, 20);
            this.mainXpathMenuItem.Text = "Tools";
            this.mainXpathMenuItem.DropDownOpening += new System.EventHandler(this.OnToolsMenuOpening);
            // 
            // xsltEvalMenuItem
            // 
            this.xsltEvalMenuItem.Name = "xsltEvalMenuItem";
            this.xsltEvalMenuItem.Size = new System.Drawing.Size(187, 22);
            this.xsltEvalMenuItem.Text = "Apply Stylesheets";
            this.xsltEvalMenuItem.Click += new System.EventHandler(this.OnXslEval);
            // 
            // xslEnterMenuItem
            // 
            this.xslEnterMenuItem.Name = "xslEnterMenuItem";
            this.xslEnterMenuItem.Size = new System.Drawing.Size(187, 22);
            this.xslEnterMenuItem.Text = "Apply XSLT Transformation";
            this.xslEnterMenuItem.Click += new System.EventHandler(this.OnXslEnter);
            // 
            // mainViewMenuItem
            // 
            this.mainViewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewAttributesMenuItem,
            this.viewWindowsMenuItem,
            this.viewContentMenuItem,
            this.viewSeparator1,
            this.settingsOptionsMenuItem});
            this.mainViewMenuItem.Name = "mainViewMenuItem";
            this.mainViewMenuItem.Size = new System.Drawing.Size(44, 20);
            this.mainViewMenuItem.Text = "Layout";
            this.mainViewMenuItem.DropDownOpening += new System.EventHandler(this.OnViewMenuOpening);
            // 
            // viewAttributesMenuItem
            // 
            this.viewAttributesMenuItem.Name = Descriptors.StringTable.ReadString(9842);
            this.viewAttributesMenuItem.Size = new System.Drawing.Size(126, 22);
            this.viewAttributesMenuItem.Text = Descriptors.StringTable.ReadString(563);
            this.viewAttributesMenuItem.Click += new System.EventHandler(this.OnViewAttributes);
            // 
            // viewWindowsMenuItem
            // 
            this.viewWindowsMenuItem.Name = "viewWindowsMenuItem";
            this.viewWindowsMenuItem.Size = new System.Drawing.Size(126, 22);
            this.viewWindowsMenuItem.Text = Descriptors.StringTable.ReadString(9908);
            this.viewWindowsMenuItem.Click += new System.EventHandler(this.OnViewWindowList);
            // 
            // viewContentMenuItem
            // 
            this.viewContentMenuItem.Name = Descriptors.StringTable.ReadString(9923);
            this.viewContentMenuItem.Size = new System.Drawing.Size(126, 22);
            this.viewContentMenuItem.Text = Descriptors.StringTable.ReadString(9954);
            this.viewContentMenuItem.Click += new System.EventHandler(this.OnViewContent);
            // 
            // viewSeparator1
            // 
            this.viewSeparator1.Name = "viewSeparator1";
            this.viewSeparator1.Size = new System.Drawing.Size(123, 6);
            // 
            // settingsOptionsMenuItem
            // 
            this.settingsOptionsMenuItem.Name = "settingsOptionsMenuItem";
            this.settingsOptionsMenuItem.Size = new System.Drawing.Size(126, 22);
            this.settingsOptionsMenuItem.Text = "Options";
            this.settingsOptionsMenuItem.Click += new System.EventHandler(this.OnOptions);
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpAboutMenuItem,
            this.helpActivateMenuItem});
            this.helpMenuItem.Name = Descriptors.StringTable.ReadString(10046);
            this.helpMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpMenuItem.Text = Descriptors.StringTable.ReadString(10071);
            // 
            // helpAboutMenuItem
            // 
            this.helpAboutMenuItem.Name = Descriptors.StringTable.ReadString(10082);
            this.helpAboutMenuItem.Size = new System.Drawing.Size(126, 22);
            this.helpAboutMenuItem.Text = Descriptors.StringTable.ReadString(10109);
            this.helpAboutMenuItem.Click += new System.EventHandler(this.OnHelpAbout);
            // 
            // helpActivateMenuItem
            // 
            this.helpActivateMenuItem.Name = Descriptors.StringTable.ReadString(10128);
            this.helpActivateMenuItem.Size = new System.Drawing.Size(126, 22);
            this.helpActivateMenuItem.Text = Descriptors.StringTable.ReadString(10161);
            this.helpActivateMenuItem.Click += new System.EventHandler(this.OnHelpActivate);
            // 
            // statusBar
            // 
            this.statusBar.BackColor = System.Drawing.Color.White;
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusMessage,
            this.statusCancel,
            this.statusProgress,
            this.statusTime});
            this.statusBar.Location = new System.Drawing.Point(0, 708);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(1008, 22);
            this.statusBar.SizingGrip = false;
            this.statusBar.TabIndex = 4;
            // 
            // statusMessage
            // 
            this.statusMessage.AutoSize = false;
            this.statusMessage.Name = "statusMessage";
            this.statusMessage.Size = new System.Drawing.Size(993, 17);
            this.statusMessage.Spring = true;
            this.statusMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusCancel
            // 
            this.statusCancel.LinkArea = new System.Windows.Forms.LinkArea(0, 6);
            this.statusCancel.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.statusCancel.Name = "statusCancel";
            this.statusCancel.Size = new System.Drawing.Size(43, 18);
            this.statusCancel.Text = "Cancel";
            this.statusCancel.Visible = false;
            this.statusCancel.Control.Click += new System.EventHandler(this.OnCancel);
            // 
            // statusProgress
            // 
            this.statusProgress.Name = "statusProgress";
            this.statusProgress.Size = new System.Drawing.Size(100, 16);
            this.statusProgress.Visible = false;
            // 
            // statusTime
            // 
            this.statusTime.Name = "statusTime";
            this.statusTime.Size = new System.Drawing.Size(0, 17);
            // 
            // dockControl
            // 
            this.dockControl.BackColor = System.Drawing.Color.Transparent;
            this.dockControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockControl.LicenseKey = null;
            this.dockControl.Location = new System.Drawing.Point(0, 24);
            this.dockControl.Name = "dockManager";
            this.dockControl.Size = new System.Drawing.Size(1008, 684);
            this.dockControl.TabIndex = 5;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllMenuItem,
            this.collapseAllMenuItem,
            this.collapseAllSeparator,
            this.editInsertMenuItem,
            this.editInsertSibling,
            this.editDeleteMenuItem,
            this.editPropertyMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(165, 142);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnEditPropertyMenuOpening);
            // 
            // expandAllMenuItem
            // 
            this.expandAllMenuItem.Name = "expandAllMenuItem";
            this.expandAllMenuItem.Size = new System.Drawing.Size(164, 22);
            this.expandAllMenuItem.Text = "Expand All";
            this.expandAllMenuItem.Click += new System.EventHandler(this.ExpandAll);
            // 
            // collapseAllMenuItem
            // 
            this.collapseAllMenuItem.Name = "collapseAllMenuItem";
            this.collapseAllMenuItem.Size = new System.Drawing.Size(164, 22);
            this.collapseAllMenuItem.Text = "Collapse All";
            this.collapseAllMenuItem.Click += new System.EventHandler(this.CollapseAll);
            // 
            // collapseAllSeparator
            // 
            this.collapseAllSeparator.Name = "collapseAllSeparator";
            this.collapseAllSeparator.Size = new System.Drawing.Size(161, 6);
            // 
            // editInsertMenuItem
            // 
            this.editInsertMenuItem.Name = "editInsertMenuItem";
            this.editInsertMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.editInsertMenuItem.Size = new System.Drawing.Size(164, 22);
            this.editInsertMenuItem.Text = "&Insert Element";
            this.editInsertMenuItem.Click += new System.EventHandler(this.OnAddElement);
            // 
            // editInsertSibling
            // 
            this.editInsertSibling.Name = "editInsertSibling";
            this.editInsertSibling.Size = new System.Drawing.Size(164, 22);
            this.editInsertSibling.Text = "Insert Sibling";
            this.editInsertSibling.Click += new System.EventHandler(this.OnAddAfter);
            // 
            // editDeleteMenuItem
            // 
            this.editDeleteMenuItem.Name = "editDeleteMenuItem";
            this.editDeleteMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.editDeleteMenuItem.Size = new System.Drawing.Size(164, 22);
            this.editDeleteMenuItem.Text = "&Delete";
            this.editDeleteMenuItem.Click += new System.EventHandler(this.OnPropertyDelete);
            // 
            // editPropertyMenuItem
            // 
            this.editPropertyMenuItem.Name = Descriptors.StringTable.ReadString(10674);
            this.editPropertyMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Return | System.Windows.Forms.Keys.Control;
            this.editPropertyMenuItem.Size = new System.Drawing.Size(164, 22);
            this.editPropertyMenuItem.Text = Descriptors.StringTable.ReadString(10713);
            this.editPropertyMenuItem.Click += new System.EventHandler(this.OnEditProperty);
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1008, 730);
            this.Controls.Add(this.dockControl);
            this.Controls.Add(this.mainMenu);
            this.Controls.Add(this.statusBar);
            this.Font = new System.Drawing.Font(Descriptors.StringTable.ReadString(2134), 9f);
            this.Icon = (System.Drawing.Icon)resources.GetObject(Descriptors.StringTable.ReadString(2151));
            this.MainMenuStrip = this.mainMenu;
            this.Name = Descriptors.StringTable.ReadString(10730);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "XmlViewer";
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Repaints the focused tree so an attribute edit in the panel shows up at once.
        /// </summary>
        private void OnAttributeChanged(object sender, EventArgs e)
        {
            FastTreeView view = GetSelectedView();
            if (view != null)
            {
                view.Invalidate();
            }
        }

        /// <summary>
        /// The activated item may be a panel, so the selected document tab is used as a fallback;
        /// when neither holds a view, the panels are cleared.
        /// </summary>
        private void OnWindowActivated(object sender, ItemEventArgs e)
        {
            FastTreeView view = null;
            if(e.Item != null)
            {
                view = e.Item.Content as FastTreeView;
            }
            if (view == null)
            {
                var item = dockControl.GetSelectedDocument();
                if (item != null)
                {
                    view = item.Content as FastTreeView;
                }
            }
            if(view != null)
            {
                LateNodeSelected(view.SelectedNode as Element);
            }
            else
            {
                LateNodeSelected(null);
            }
        }

        /// <summary>
        /// Only document tabs have a Tag. For a modified document, Yes saves, No closes without
        /// saving and Cancel keeps the tab.
        /// </summary>
        private void OnWindowClosing(object sender, ItemValidationEventArgs e)
        {
            DockItem item = e.Item;
            if(item.Tag != null)
            {
                Document doc = item.Tag as Document;
                if(doc.IsModified)
                {
                    DialogResult result = MessageBox.Show(this, string.Format("Save document: {0}", doc.UriSource), "XmlViewer", 
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if(result == DialogResult.Cancel)
                    {
                        e.Confirm = false;
                        return;
                    }
                    if(result == DialogResult.Yes)
                    {
                        FileSave(doc, item.Content as FastTreeView);
                        // A save that was cancelled or failed leaves the document modified and
                        // the tab open.
                        e.Confirm = !doc.IsModified;
                    }
                }
            }
        }

        /// <summary>
        /// Breaks the links between item, view and document and unhooks the view's handlers so the
        /// document can be collected, then forces a collection to reclaim a large tree.
        /// </summary>
        private void OnWindowClosed(object sender, ItemEventArgs e)
        {
            DockItem item = e.Item;
            if(item.Tag != null)
            {
                FastTreeView view = item.Content as FastTreeView;
                item.Content = null;                
                item.Tag = null;
                view.Model = null;
                view.Tag = null;
                UnsubscribeViewToolEvents(view);
                GC.Collect();
            }
        }

        /// <summary>
        /// Runs while a saved layout is restored. An item whose Id matches the first string gets an
        /// empty Label as content, and the two panel fields are rebound to the restored items with
        /// their Ids.
        /// </summary>
        private void OnDockItemLoading(object sender, ItemEventArgs e)
        {
            if (e.Item.Id == Descriptors.StringTable.ReadString(10847))
            {
                e.Item.Content = new Label();
            }
            string id = e.Item.Id;
            if (id == Descriptors.StringTable.ReadString(10864))
            {
                attributesDockItem = e.Item;
            }
            else if (id == Descriptors.StringTable.ReadString(10889))
            {
                contentDockItem = e.Item;
            }
        }

        /// <summary>
        /// While unlicensed, draws the evaluation text in white at alpha 100 of 255 at the bottom
        /// left of the dock control. The font and brush are made and disposed on each paint.
        /// </summary>
        private void OnDockingManagerPaint(object sender, PaintEventArgs e)
        {
            if (!Licensing.IsLicensed)
            {
                Font font = new Font(this.Font.Name, 14f, FontStyle.Bold);                
                SolidBrush brush = new SolidBrush(Color.FromArgb(100, Color.White));
                string evalString = "Evaluation version";
                SizeF size = e.Graphics.MeasureString(evalString, font);
                e.Graphics.DrawString(evalString, font, brush, 0f, this.dockControl.Height - size.Height);
                brush.Dispose();
                font.Dispose();
            }
        }   
    }
}
