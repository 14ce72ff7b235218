/*
 * Displays a tree model as a custom-painted, scrollable list of rows. Each row has an indent, an
 * expander box, dotted tree lines, an optional line number and a bookmark gutter. The model's
 * visible nodes are flattened into m_flatModel, which UpdateModel builds lazily and NotifyChanged
 * patches in place on expand, collapse, delete and add. The vertical scroll bar's value is an
 * index into that list and picks m_topVisibleNode, from which painting, bounds lookup and hit
 * testing walk downward with GetNextVisibleNode. Row heights are measured on demand through a
 * content provider or the device context, so wrapped rows differ in height and page sizes come
 * from summed measurements. SuspendUpdates and ResumeUpdates bracket bulk model changes, and
 * ResumeUpdates discards the flat list so it is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using MindFusion.Drawing;

using Descriptors;

using HorizontalAlignment = MindFusion.Drawing.HorizontalAlignment;
using SolidBrush = MindFusion.Drawing.SolidBrush;

namespace MindFusion.WinForms.Controls
{
    /// <summary>
    /// Represents a WinForms control that displays data from a tree model.
    /// </summary>
    public class FastTreeView : Control, IModelChangeListener
    {
        /// <summary>
        /// Child scroll bar on the right edge; its Value is the index in m_flatModel of the row
        /// drawn at the top of the client area.
        /// </summary>
        private VerticalScrollBar m_vertScroll;
        private ITreeModel m_model;
        private IModelContentProvider m_contentProvider;
        /// <summary>
        /// Measured content sizes per node, filled by GetCachedContentSize. It is cleared on
        /// resize, font change and wrap setting changes because each of these alters how content
        /// measures.
        /// </summary>
        private Dictionary<ITreeNode, Size> m_layout;
        private ITreeNode m_selectedNode;
        /// <summary>
        /// First row drawn at the top; OnPaint, GetNodeBounds and HitTest all start walking from
        /// here, so it must follow every change of the scroll value.
        /// </summary>
        private ITreeNode m_topVisibleNode;
        /// <summary>
        /// Visible nodes in display order: every visible node whose ancestors are all expanded.
        /// Null means the list must be rebuilt, which UpdateModel does on demand.
        /// </summary>
        private List<ITreeNode> m_flatModel;
        /// <summary>
        /// Bookmarked nodes; the value says whether the bookmark is enabled or disabled, and a node
        /// absent from the dictionary has no bookmark at all.
        /// </summary>
        private Dictionary<ITreeNode, bool> m_bookmarks;
        /// <summary>
        /// While true, change notifications from the model are ignored; ResumeUpdates rebuilds the
        /// flat list afterwards to catch up.
        /// </summary>
        private bool m_suspendUpdates;
        /// <summary>
        /// Pixel height of one text line, measured in OnFontChanged. It centers expanders and tree
        /// line joints on a row's first line, and it is the row size when wrapping is off.
        /// </summary>
        private int m_rowHeight;

        /// <summary>
        /// Initializes a new instance of the FastTreeView class.
        /// </summary>
        public FastTreeView()
        {
            // Opaque together with AllPaintingInWmPaint skips background erasing, so OnPaint must
            // fill the whole client area itself; double buffering keeps that from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // ResizeRedraw repaints on every size change, and Selectable lets the control take
            // focus for keyboard navigation.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.UserPaint, true);

            AllowDrop = true;

            // The scroll bar's brushes come from string table entries. Its 16 pixel width is what
            // InitVertScrollBar and every width calculation subtract.
            m_vertScroll = new VerticalScrollBar
            {
                BackBrush = new SolidBrush(StringTable.ReadString(169)),
                BackBrushDark = new SolidBrush(StringTable.ReadString(169)),
                BackBrushDisabled = new SolidBrush(StringTable.ReadString(169)),

                BorderColor = Color.Transparent,
                BorderColorOver = Color.Transparent,
                BorderColorDown = Color.Transparent,
                BorderColorDisabled = Color.Transparent,

                ButtonFillBrush = new SolidBrush(StringTable.ReadString(169)),
                ButtonFillBrushDown = new SolidBrush(StringTable.ReadString(169)),
                ButtonFillBrushOver = new SolidBrush(StringTable.ReadString(169)),

                ButtonForeground = new SolidBrush(StringTable.ReadString(188)),
                ButtonForegroundDown = new SolidBrush(StringTable.ReadString(207)),
                ButtonForegroundOver = new SolidBrush(StringTable.ReadString(226)),

                FillBrush = new SolidBrush(StringTable.ReadString(245)),
                FillBrushDisabled = new SolidBrush(StringTable.ReadString(169)),

                FillBrushDown = new SolidBrush(StringTable.ReadString(264)),
                FillBrushOver = new SolidBrush(StringTable.ReadString(283)),

                Size = new Size(16, 16),
                ThumbMargin = 2,
            };
            // Each change of the scroll value moves the top row and repaints.
            m_vertScroll.ValueChanged += new EventHandler(OnVertScrollValueChanged);

            Controls.Add(m_vertScroll);

            // Default appearance; these values match the DefaultValue attributes on the
            // properties.
            BookmarkBackgroundColor = Color.FromArgb(230, 231, 232);
            BookmarkAreaWidth = 17;

            BorderColor = Color.FromArgb(130, 135, 144);
            SelectionColor = Color.FromArgb(173, 214, 255);
            SelectionChildColor = Color.FromArgb(233, 244, 255);
            HighlightColor = Color.FromArgb(192, 255, 128);

            ExpanderBorderColor = Color.FromArgb(165, 165, 165);
            ExpanderLineColor = Color.FromArgb(85, 85, 85);
            ExpanderSize = 9;
            ExpanderPadding = 2;
            ExpanderMargin = 2;

            // ChildIndent is a character count, not pixels; OnFontChanged turns it into
            // m_childIndentWidth by measuring that many characters in the current font.
            ChildIndent = 2;
            // The backing fields are set directly because the WrapText and MaxWrapLines setters
            // call m_layout.Clear(), and m_layout is only created below.
            m_wrapText = true;
            m_maxWrapLines = 10;

            ShowLines = true;
            LineColor = Color.FromArgb(85, 85, 85);
            ShowLineNumbers = false;
            LineNumberBackgroundColor = Color.FromArgb(255, 255, 255);
            LineNumberTextColor = Color.DarkSlateBlue;
            LineNumberAreaWidth = 60;

            Margin = new Padding(0);

            // Both dictionaries must exist before any resize or font event, since those handlers
            // clear m_layout.
            m_layout = new Dictionary<ITreeNode, Size>(); 
            m_bookmarks = new Dictionary<ITreeNode, bool>();
            // Places the scroll bar against the right edge at the current client size.
            InitVertScrollBar();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+Enter raises EditNode for the selected node, which may be null. Returning true
            // marks the key as handled so it goes no further.
            if (keyData == (Keys.Control | Keys.Enter))
            {
                OnEditNode(new TreeNodeEventArgs(m_selectedNode));
                return true;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary> 
        /// Gets the bounding box of a visible tree node.
        /// </summary>
        /// <param name="node">The node to calculate bounds for.</param>
        /// <returns>Bounding box of the node, or Rectangle.Empty if the node is not visible.</returns>
        public Rectangle GetNodeBounds(ITreeNode node)
        {
            // find the first visible node
            ITreeNode curr = m_topVisibleNode;
            // Stays Empty when the node is not met between the top row and the bottom of the
            // client area, for example when it is scrolled out of view.
            Rectangle bounds = Rectangle.Empty;

            // Measuring needs a DeviceContext on a native HDC. The HDC is released and the
            // Graphics disposed after the using block.
            Graphics gr = CreateGraphics();
            IntPtr hdc = gr.GetHdc();
            using (DeviceContext dc = new DeviceContext(hdc))
            {
                // Content width is the client width minus the scroll bar, both gutters and the
                // expander column. HitTest, UpdateVertScrollBar and GetPageUpDownNode repeat the
                // same computation, so the heights they measure agree with each other.
                int maxWidth = ClientRectangle.Width;
                if (m_vertScroll.Visible)
                    maxWidth -= m_vertScroll.Width;

                maxWidth -= BookmarkAreaWidth + lineNumberSize;
                maxWidth -= ExpanderSize + 2 * ExpanderMargin;
                int pos = 0;
                do
                {
                    // get the indentation
                    int depth = curr.Depth - 1;
                    // The indent is subtracted only for this measurement and added back right
                    // after, so maxWidth returns to the base width for the next row. Example: base
                    // 300, indent width 8, depth 3 measures at 284.
                    maxWidth -= m_childIndentWidth * depth;

                    // measure the node and get its bounds
                    Size sz = GetContentSize(dc, curr, maxWidth);
                    maxWidth += m_childIndentWidth * depth;

                    // stop the loop if the desired node has been found
                    if (curr == node)
                    {
                        // The rectangle starts at the content area's left edge and ends at the
                        // scroll bar, regardless of indentation; its height is the measured,
                        // possibly wrapped, height.
                        bounds = new Rectangle(BookmarkAreaWidth + lineNumberSize, pos,
                            ClientRectangle.Width - BookmarkAreaWidth - lineNumberSize -
                            (m_vertScroll.Visible ? m_vertScroll.Width : 0), sz.Height);
                        break;
                    }

                    // pos is the top of the next row; the loop stops once it passes the client
                    // height.
                    pos += sz.Height;

                    ITreeNode next = curr.GetNextVisibleNode();
                    if (next == null)
                        break;

                    curr = next;
                }
                while (pos <= ClientRectangle.Height);
            }
            gr.ReleaseHdc(hdc);
            gr.Dispose();

            return bounds;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // A new width changes where wrapped text breaks, so cached sizes are dropped. The
            // scroll bar is then moved to the new right edge and its page size is recomputed.
            m_layout.Clear();

            InitVertScrollBar();
            UpdateVertScrollBar();
        }

        private void InitVertScrollBar()
        {
            // Full client height against the right edge, using the bar's fixed width.
            m_vertScroll.Bounds = new Rectangle(
                ClientRectangle.Right - m_vertScroll.Width, 0, m_vertScroll.Width, ClientRectangle.Height);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // Bitmaps are collected with their positions and drawn only after the HDC is released,
            // because pe.Graphics cannot draw while its HDC is held.
            Dictionary<Point, Image> images = new Dictionary<Point, Image>();
            List<Point> hiddenImages = new List<Point>();

            using (DeviceContext dc = new DeviceContext(pe.Graphics.GetHdc()))
            {
                // When BackColor is still the default control color, the system window color fills
                // the background instead.
                dc.FillRectangle(ClientRectangle, !BackColor.Equals(SystemColors.Control) ? BackColor : SystemColors.Window);

                // The bookmark gutter runs down the full left edge; the line number area sits just
                // to its right.
                Rectangle markerArea = ClientRectangle;
                markerArea.Width = BookmarkAreaWidth;
                dc.FillRectangle(markerArea, BookmarkBackgroundColor);

                if (ShowLineNumbers)
                {
                    markerArea = ClientRectangle;
                    markerArea.X += BookmarkAreaWidth;
                    markerArea.Width = LineNumberAreaWidth;
                    dc.FillRectangle(markerArea, LineNumberBackgroundColor);
                    // One-pixel separator along the right edge of the line number area.
                    dc.DrawLine(markerArea.Right - 1, markerArea.Top, markerArea.Right - 1, markerArea.Bottom, Color.FromArgb(164, 164, 164), 1, DashStyle.Solid);
                }

                Rectangle client = ClientRectangle;
                if (m_vertScroll.Visible)
                    client.Width -= m_vertScroll.Width;

                // client becomes the content area, between the gutters and the scroll bar. Its Y
                // advances by each row's height as rows are drawn.
                client.X += BookmarkAreaWidth + lineNumberSize;
                client.Width -= (BookmarkAreaWidth + lineNumberSize);

                // draw tree nodes from the top visible node downwards
                ITreeNode curr = m_topVisibleNode;
                int lastLineNumber = -1;

                while (curr != null)
                {
                    // measure and draw the node
                    int height = DrawNode(dc, curr, client);

                    // TryGetValue separates three states: no entry draws nothing, true draws the
                    // enabled image and false draws the disabled one.
                    bool hasBookmark;
                    if (m_bookmarks.TryGetValue(curr, out hasBookmark))
                    {
                        Bitmap img = hasBookmark ? Resources2.Bookmark : Resources2.BookmarkDisabled;
                        // The image is centered in the bookmark gutter at the row's top. Example:
                        // gutter 17, no line numbers, image 12 wide gives x = 0 + 8 - 6 = 2.
                        images.Add(new Point(
                            client.X - BookmarkAreaWidth - lineNumberSize + BookmarkAreaWidth / 2 - img.Width / 2,
                            client.Y), img);
                    }

                    if (ShowLineNumbers)
                    {
                        // A line number is drawn only on the first of consecutive rows that share
                        // the same number. lastLineNumber starts at -1, so the first row always gets one
                        // as long as line numbers are not negative.
                        if (curr.LineNumber != lastLineNumber)
                        {
                            // Spans the line number area left of the content, at the row's full
                            // height; it is narrowed by 5 pixels so right-aligned digits stay
                            // clear of the separator.
                            Rectangle lineNumberBounds = new Rectangle(
                                client.X - LineNumberAreaWidth,
                                client.Y,
                                LineNumberAreaWidth,
                                height);
                            lineNumberBounds.Width -= 5;

                            dc.DrawString(
                                curr.LineNumber.ToString(),
                                Font.Name,
                                Font.Size,
                                Font.Style,
                                LineNumberTextColor,
                                lineNumberBounds, HorizontalAlignment.Right, VerticalAlignment.Top);

                            lastLineNumber = curr.LineNumber;
                        }
                    }

                    // Moves to the next row and shrinks the remaining area by the same amount.
                    client.Y += height;
                    client.Height -= height;

                    // if the next node is hidden: draw a marker next to the current node
                    ITreeNode next = curr.GetNextNode();
                    if (next != null)
                    {
                        if (!next.Visible)
                        {
                            Bitmap hiddenImage = Resources2.Hidden;
                            // the markers are drawn after the device context is released
                            hiddenImages.Add(new Point(client.X - hiddenImage.Width, client.Y - hiddenImage.Height / 2));
                        }
                    }

                    // proceed with the next visible node
                    curr = curr.GetNextVisibleNode();

                    // The test runs after advancing, so a row cut off by the bottom edge is still
                    // drawn before the loop stops.
                    if (client.Y > ClientRectangle.Height)
                        break;
                }
            }

            // Returns the HDC taken for the DeviceContext; only after this can pe.Graphics draw
            // the images.
            pe.Graphics.ReleaseHdc();

            // draw bookmark images
            foreach (KeyValuePair<Point, Image> kvp in images)
            {
                pe.Graphics.DrawImage(kvp.Value, kvp.Key);
            }

            // draw hidden node markers
            foreach (Point point in hiddenImages)
            {
                pe.Graphics.DrawImage(Resources2.Hidden, point);
            }
        }

        private void OnVertScrollValueChanged(object sender, EventArgs e)
        {
            UpdateTopVisibleNode();
            Invalidate();
        }

        private void UpdateTopVisibleNode()
        {
            // With no rows nothing changes.
            if (!UpdateModel())
                return;

            // Values from 0 to Count-1 pick that row. Anything else falls back to the last visible
            // node; for example, value 40 with 40 rows shows the last node at the top.
            if (0 <= m_vertScroll.Value)
            {
                if (m_vertScroll.Value < m_flatModel.Count)
                {
                    m_topVisibleNode = m_flatModel[m_vertScroll.Value];
                    return;
                }
            }

            m_topVisibleNode = GetLastVisibleModelNode();
        }

        /// <summary>
        /// Updates m_flatModel incrementally for one changed node instead of rebuilding it, then
        /// refreshes the scroll range and repaints.
        /// </summary>
        void IModelChangeListener.NotifyChanged(ITreeNode node, NodeChangeType type, int nodeIndex)
        {
            if (m_suspendUpdates)
                return;

            if (!UpdateModel())
                return;

            // A wait cursor is shown while the list is patched and reset at the end.
            Cursor = Cursors.WaitCursor;

            if (m_flatModel != null)
            {
                switch (type)
                {
                    case NodeChangeType.Expanded:
                        {
                            // A node without a row, for example inside a collapsed ancestor, has
                            // nothing to show or hide.
                            int index = m_flatModel.IndexOf(node);
                            if (index == -1)
                                break;

                            // The node plus its visible descendants, minus one, is exactly how
                            // many rows its children take. Example: node at index 5 with three
                            // visible children, the second expanded with two visible children,
                            // inserts five rows at indices 6 to 10.
                            List<ITreeNode> children = new List<ITreeNode>(CountVisibleNodes(node, true) - 1);
                            GetVisibleChildren(node, children);
                            m_flatModel.InsertRange(index + 1, children);

                            UpdateVertScrollBar();
                            Invalidate();

                            break;
                        }

                    case NodeChangeType.Collapsed:
                        {
                            int index = m_flatModel.IndexOf(node);
                            if (index == -1)
                                break;

                            // assumeExpanded counts the child rows whatever the node's current
                            // expanded state, so the rows still in the list below it are removed.
                            int count = CountVisibleNodes(node, true) - 1;
                            m_flatModel.RemoveRange(index + 1, count);
                            UpdateVertScrollBar();
                            Invalidate();

                            break;
                        }

                    case NodeChangeType.Deleted:
                        {
                            int index = m_flatModel.IndexOf(node);
                            if (index == -1)
                                break;

                            // Removes the node's own row and the rows of its visible descendants
                            // under its current expanded state; a collapsed node removes only its
                            // own row.
                            int count = CountVisibleNodes(node, false);
                            m_flatModel.RemoveRange(index, count);
                            UpdateVertScrollBar();
                            // The top row may have been among the deleted ones.
                            UpdateTopVisibleNode();
                            Invalidate();
                            break;
                        }

                    case NodeChangeType.Added:
                        // When the parent is collapsed the new node has no row, and nothing is
                        // inserted or repainted.
                        if (node.Parent.IsExpanded)
                        {
                            int index = m_flatModel.IndexOf(node.Parent);
                            // When the parent's parent is null, the parent is the model itself,
                            // which has no row. The new row goes right after the row shown before
                            // it, so rows of expanded earlier siblings are passed over.
                            if (node.Parent.Parent == null)
                                index = 0;
                            if (index != -1)
                            {
                                // The found index only checks that the parent is shown; the row is
                                // inserted after the row of the node that precedes it in display
                                // order.
                                m_flatModel.Insert(m_flatModel.IndexOf(node.GetPreviousVisibleNode()) + 1, node);
                                UpdateVertScrollBar();
                            }

                            Invalidate();
                        }

                        break;
                }
            }

            Cursor = Cursors.Default;
        }

        private void ChangeSelection(ITreeNode newSelection, bool bringIntoView = true)
        {
            // Null, the model object itself and the current selection are ignored, so
            // SelectedNodeChanged fires only on a real change. Left on a root node passes its
            // parent, which is the model. Mouse clicks pass bringIntoView false because the row is
            // already on screen.
            if (newSelection != null && newSelection != m_model && newSelection != m_selectedNode)
            {
                m_selectedNode = newSelection;

                if (bringIntoView)
                    BringIntoView(m_selectedNode);

                Invalidate();
                OnSelectedNodeChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnSelectedNodeChanged(EventArgs e)
        {
            // Raises SelectedNodeChanged; derived classes can override to react first.
            if (SelectedNodeChanged != null)
                SelectedNodeChanged(this, e);
        }

        protected virtual void OnEditNode(TreeNodeEventArgs e)
        {
            if (EditNode != null)
                EditNode(this, e);
        }

        private bool UpdateModel()
        {
            // An existing list is reused as it is. To force a rebuild, set m_flatModel to null, as
            // the Model setter and ResumeUpdates do.
            if (m_flatModel != null)
                return true;

            // False only for a null or empty model, and m_flatModel then stays null. Callers must
            // check this result before indexing the list.
            if (IsModelNullOrEmpty)
                return false;

            m_flatModel = new List<ITreeNode>();

            foreach (ITreeNode child in m_model.RootNodes)
                AddToFlatModel(child);

            return true;
        }

        private void AddToFlatModel(ITreeNode node)
        {
            // Depth-first pre-order. A hidden node removes its whole subtree, and a collapsed node
            // contributes only its own row.
            if (!node.Visible)
                return;

            m_flatModel.Add(node);
            if (node.IsExpanded)
            {
                if (node.ChildCount > 0)
                    foreach (ITreeNode child in node.Children)
                        AddToFlatModel(child);
            }
        }

        private void GetVisibleChildren(ITreeNode node, List<ITreeNode> nodes)
        {
            // Uses the same order and rules as AddToFlatModel but leaves out the starting node, so
            // the result can be spliced in right after that node's row.
            if (node.ChildCount == 0)
                return;

            foreach (ITreeNode child in node.Children)
            {
                if (child.Visible)
                {
                    nodes.Add(child);
                    if (child.IsExpanded)
                        GetVisibleChildren(child, nodes);
                }
            }
        }

        private object GetContent(ITreeNode node)
        {
            // Without a provider the node itself is the content and is drawn through its ToString.
            if (m_contentProvider == null)
                return node;

            return m_contentProvider.CreateContent(node);
        }

        /// <summary>
        /// Returns the extent of the node's content without wrapping line inside the node
        /// and the number of lines when wrapped to maxWidth.
        /// </summary>
        private Size GetCachedContentSize(DeviceContext dc, ITreeNode node, int maxWidth)
        {
            Size result;
            // Keyed by node only, not by width, so entries stay right only while the width and
            // wrap settings are unchanged. The clearing in OnResize, OnFontChanged and the wrap
            // setters keeps that true. Add cannot hit a duplicate because it is only reached after
            // a failed lookup.
            if (m_layout.TryGetValue(node, out result))
                return result;

            result = GetContentSize(dc, node, maxWidth);
            m_layout.Add(node, result);

            return result;
        }

        private Size GetContentSize(DeviceContext dc, ITreeNode node, int maxWidth)
        {
            object content;
            // Measures without the cache, using the same two paths as DrawNode so heights agree
            // with what is painted.
            if (m_contentProvider != null)
            {
                content = m_contentProvider.CreateContent(node);
                return m_contentProvider.MeasureContent(this, dc, content, maxWidth);
            }
            else
            {
                return dc.MeasureString(node.ToString(), Font.Name, Font.Size, Font.Style, maxWidth, m_wrapText, m_maxWrapLines);
            }
        }

        /// <summary>
        /// Paints one row and returns its height, which OnPaint uses to advance. From the left: the
        /// indent, then the expander column of margin, box and margin, then the content. Example:
        /// indent width 8, depth 3, expander 9, margin 2 puts content 16 + 13 = 29 pixels into the
        /// content area.
        /// </summary>
        private int DrawNode(DeviceContext dc, ITreeNode node, Rectangle bounds)
        {
            // get and measure the content
            object content = GetContent(node);

            // indent the nodes
            Rectangle textBounds = bounds;
            // Depth 1 gets no indent.
            int indent = node.Depth - 1;
            bounds.X += m_childIndentWidth * indent;
            bounds.Width -= m_childIndentWidth * indent;

            // textBounds keeps the unindented rectangle, so selection and highlight fills span the
            // full row width.
            Rectangle contentBounds = bounds;
            contentBounds.X += ExpanderSize + 2 * ExpanderMargin;
            contentBounds.Width -= ExpanderSize + 2 * ExpanderMargin;

            Size measuredSize;

            if (m_contentProvider != null)
                measuredSize = m_contentProvider.MeasureContent(this, dc, content, contentBounds.Width);
            else
                measuredSize = dc.MeasureString(content.ToString(), Font.Name, Font.Size, Font.Style, contentBounds.Width, m_wrapText, m_maxWrapLines);

            // fill rectangle of the node
            if (m_highlightedNode == node)
            {
                Rectangle rect = textBounds;
                rect.Height = measuredSize.Height;

                Color color = HighlightColor;
                if (m_selectedNode == node)
                    color = MergeColors(HighlightColor, SelectionColor);

                if (node.IsChildOf(m_selectedNode))
                    color = MergeColors(HighlightColor, SelectionChildColor);

                dc.FillRectangle(rect, color);
            }
            else
            {
                // The selected row gets SelectionColor, and rows under the selected node get
                // SelectionChildColor, marking the selected subtree.
                if (m_selectedNode != null)
                {
                    if (m_selectedNode == node)
                    {
                        Rectangle rect = textBounds;
                        rect.Height = measuredSize.Height;
                        dc.FillRectangle(rect, SelectionColor);
                    }

                    if (node.IsChildOf(m_selectedNode))
                    {
                        Rectangle rect = textBounds;
                        rect.Height = measuredSize.Height;
                        dc.FillRectangle(rect, SelectionChildColor);
                    }
                }
            }

            // draw the content
            if (m_contentProvider != null)
                m_contentProvider.DrawContent(this, dc, content, contentBounds);
            else
                dc.DrawString(
                    content.ToString(),
                    Font.Name,
                    Font.Size,
                    Font.Style,
                    ForeColor,
                    contentBounds,
                    HorizontalAlignment.Left,
                    VerticalAlignment.Top,
                    m_wrapText,
                    m_maxWrapLines,
                    contentBounds);

            // draw the expander box
            if (node.ChildCount > 0)
            {
                Rectangle expander = bounds;
                expander.X += ExpanderMargin;
                expander.Width = ExpanderSize;
                expander.Height = ExpanderSize;

                // Centers the box on the first text line, not the whole wrapped row. Example: line
                // height 16 and size 9 gives an offset of 8 - 4 = 4.
                expander.Y += m_rowHeight / 2 - expander.Height / 2;

                DrawExpander(dc, expander, node.IsExpanded);
            }

            // draw tree lines
            if (ShowLines)
            {
                // Root nodes, whose parent is the model, get no connector lines.
                if (node.Parent != m_model)
                {
                    // x is the center of the parent's expander, one indent width to the left.
                    int x = bounds.X + ExpanderMargin + ExpanderSize / 2 - m_childIndentWidth;
                    // The horizontal stub's start shifts by the parity of its y, so its dots line
                    // up with the dotted vertical lines.
                    int dotShift = (bounds.Y + m_rowHeight / 2) % 2;
                    // The horizontal stub runs to the left edge of the expander box, or for a leaf
                    // across the space the box would take.
                    dc.DrawLine(x + dotShift, bounds.Y + m_rowHeight / 2, bounds.X + ExpanderMargin +
                        (node.ChildCount > 0 ? 0 : ExpanderSize), bounds.Y + m_rowHeight / 2, LineColor, 1, DashStyle.Dot);

                    // Joins the parent's vertical line from the row top down to this row's
                    // midline.
                    dc.DrawLine(x, EvenBoundY(bounds.Y), x, bounds.Y + m_rowHeight / 2, LineColor, 1, DashStyle.Dot);

                    // The line continues to the row bottom only if a later visible sibling under
                    // the same parent exists, so the last child ends in an elbow.
                    ITreeNode sibling = node.GetNextVisibleSibling();
                    if (sibling != null)
                        if (sibling.Parent == node.Parent)
                            dc.DrawLine(x, EvenBoundY(bounds.Y + m_rowHeight / 2), x, EvenBoundY(bounds.Y + measuredSize.Height), LineColor, 1, DashStyle.Dot);

                    // Each ancestor level sits one indent width further left. A full-height line
                    // is drawn there when that ancestor has a later visible sibling, carrying
                    // outer branches past this row.
                    int ancestorX = x;
                    for (ITreeNode curr = node.Parent; curr != null; curr = curr.Parent)
                    {
                        ancestorX -= m_childIndentWidth;

                        sibling = curr.GetNextVisibleSibling();
                        if (sibling != null)
                            if (sibling.Parent == curr.Parent)
                                dc.DrawLine(ancestorX, EvenBoundY(bounds.Y), ancestorX, EvenBoundY(bounds.Y + measuredSize.Height), LineColor, 1, DashStyle.Dot);
                    }
                }
            }
            //returns the tree nodes height
            return measuredSize.Height;
        }

        private Color MergeColors(Color first, Color second)
        {
            // Averages each channel with integer truncation; (192,255,128) and (173,214,255) give
            // (182,234,191).
            return Color.FromArgb(
                (first.A + second.A) / 2,
                (first.R + second.R) / 2,
                (first.G + second.G) / 2,
                (first.B + second.B) / 2);
        }

        private int EvenBoundY(int value)
        {
            // Rounds odd y up to the next even value, so dotted vertical segments in consecutive
            // rows start on the same dot phase. 7 becomes 8 and 8 stays 8. A negative odd value
            // gives -1 from % and passes through unchanged.
            if (value % 2 == 1)
                return value + 1;
            return value;
        }

        private void DrawExpander(DeviceContext dc, Rectangle nodeTreeBounds, bool nodeTreeExpanded)
        {
            // expander rectangle
            dc.FillRectangle(nodeTreeBounds, SystemColors.Window);
            // The box is filled with the window color first so tree lines never show through it.
            dc.DrawRectangle(nodeTreeBounds, ExpanderBorderColor, 1, DashStyle.Solid);

            // x axis horizontal line
            dc.DrawLine(nodeTreeBounds.Left + ExpanderPadding, nodeTreeBounds.Top + nodeTreeBounds.Height / 2,
                nodeTreeBounds.Right - ExpanderPadding, nodeTreeBounds.Top + nodeTreeBounds.Height / 2, ExpanderLineColor, 1, DashStyle.Solid);

            // y axis vertical line
            if (!nodeTreeExpanded)
                dc.DrawLine(nodeTreeBounds.Left + nodeTreeBounds.Width / 2, nodeTreeBounds.Top + ExpanderPadding,
                    nodeTreeBounds.Left + nodeTreeBounds.Width / 2, nodeTreeBounds.Bottom - ExpanderPadding, ExpanderLineColor, 1, DashStyle.Solid);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            using (DeviceContext dc = new DeviceContext())
            {
                // The indent width is the width of ChildIndent '<' characters, and the row height
                // is that string's height. A change to ChildIndent therefore takes effect only
                // when this runs again.
                Size sz = dc.MeasureString(new string('<', ChildIndent), Font.Name, Font.Size, Font.Style);
                m_childIndentWidth = sz.Width;
                m_rowHeight = sz.Height;
            }

            // Cached sizes depend on the font, so they are discarded and the page size is
            // recomputed.
            m_layout.Clear();

            UpdateVertScrollBar();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Up and Down move to the previous or next visible node, and Down with no selection
            // picks the first root. At either end the neighbor is null, which ChangeSelection
            // ignores.
            if (keyData == Keys.Up || keyData == Keys.Down)
            {
                ITreeNode newSelectedNode = m_selectedNode;

                if (keyData == Keys.Up && m_selectedNode != null)
                    newSelectedNode = m_selectedNode.GetPreviousVisibleNode();

                else if (keyData == Keys.Down)
                {
                    if (m_selectedNode != null)
                        newSelectedNode = m_selectedNode.GetNextVisibleNode();
                    else if (!IsModelNullOrEmpty)
                        newSelectedNode = m_model.RootNodes[0];
                }

                ChangeSelection(newSelectedNode);
                return true;
            }

            // Home and End select the first or last visible node. These branches return nothing
            // themselves, so the key then reaches base processing.
            if (keyData == Keys.Home || keyData == Keys.End)
            {
                ITreeNode nodeSelected = m_selectedNode;

                if (keyData == Keys.Home)
                    nodeSelected = GetFirstVisibleNode();
                else if (keyData == Keys.End)
                    nodeSelected = GetLastVisibleModelNode();

                ChangeSelection(nodeSelected);

            }

            // PageUp and PageDown move by about one client height of measured rows through
            // GetPageUpDownNode.
            if (keyData == Keys.PageUp || keyData == Keys.PageDown)
            {
                ITreeNode nodeSelected = m_selectedNode;
                if (keyData == Keys.PageUp && m_selectedNode != null)
                {
                    if (m_selectedNode != null)
                        nodeSelected = GetPageUpDownNode(m_selectedNode, -ClientRectangle.Height);
                    else if (!IsModelNullOrEmpty)
                        nodeSelected = m_model.RootNodes[0];
                }
                else if (keyData == Keys.PageDown)
                {
                    if (m_selectedNode != null)
                        nodeSelected = GetPageUpDownNode(m_selectedNode, ClientRectangle.Height);
                    else if (!IsModelNullOrEmpty)
                        nodeSelected = m_model.RootNodes[0];
                }

                ChangeSelection(nodeSelected);
            }

            // collapse or expand node tree
            if (keyData == Keys.Left || keyData == Keys.Right)
            {
                if (m_selectedNode != null)
                {
                    if (keyData == Keys.Left)
                    {
                        if (m_selectedNode.ChildCount > 0 && m_selectedNode.IsExpanded)
                            m_selectedNode.IsExpanded = false;
                        else
                            ChangeSelection(m_selectedNode.Parent);
                    }
                    if (keyData == Keys.Right)
                    {
                        if (m_selectedNode.ChildCount > 0 && !m_selectedNode.IsExpanded)
                            m_selectedNode.IsExpanded = true;
                        else if (m_selectedNode.ChildCount > 0)
                            ChangeSelection(m_selectedNode.Children[0]);
                    }
                }

                // Left and Right are always reported handled, even with no selection.
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // One wheel notch reports a delta of 120 and scrolls one row. A positive delta scrolls
            // up, and a delta of -240 raises the value by 2. Deltas smaller than one notch give 0
            // through integer division.
            const int Notch = 120;

            int notches = e.Delta / Notch;
            // Caps the value at Maximum - LargeChange + 1, the last position where a full page of
            // rows still fits.
            m_vertScroll.Value = Math.Min(m_vertScroll.Value - notches, m_vertScroll.Maximum - m_vertScroll.LargeChange + 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Focus is taken before hit testing, so keys work after any click, even one on empty
            // space.
            if (this.CanFocus)
            {
                // focus the tree view
                this.Focus();
                this.Invalidate();
            }

            ITreeNode hit = HitTest(e.X, e.Y);
            if (hit != null)
            {
                // A double click toggles a node with children, and it does not change the
                // selection.
                if (e.Clicks == 2) // Double Click expands or collapse node
                {
                    if (hit.ChildCount > 0)
                    {
                        hit.IsExpanded = !hit.IsExpanded;
                    }
                }
                else // Single Click Select Node and Toggle Expander
                {
                    // Toggle Expander
                    Rectangle nodeTreeBounds = GetNodeBounds(hit);
                    // Left edge of this node's expander column. Example: gutter 17, no line
                    // numbers, indent width 8, depth 2 gives 25, and the hit span then reaches 25
                    // + 9 + 4 = 38.
                    int expanderX = BookmarkAreaWidth + lineNumberSize + m_childIndentWidth * (hit.Depth - 1);

                    if (expanderX <= e.X && e.X <= expanderX + ExpanderSize + 2 * ExpanderMargin)
                        if (nodeTreeBounds.Y + m_rowHeight / 2 - ExpanderSize / 2 <= e.Y && e.Y <= nodeTreeBounds.Y + m_rowHeight / 2 + ExpanderSize / 2)
                            if (hit.ChildCount > 0)
                                hit.IsExpanded = !hit.IsExpanded;

                    // Select node
                    ChangeSelection(hit, false);
                }
            }
        }

        /// <summary>
        /// Returns the node under the specified coordinates.
        /// </summary>
        public ITreeNode HitTest(int x, int y)
        {
            // With no top row nothing can be hit.
            if (m_topVisibleNode == null)
                return null;

            ITreeNode curr = m_topVisibleNode;

            Graphics gr = CreateGraphics();
            IntPtr hdc = gr.GetHdc();

            using (DeviceContext dc = new DeviceContext(hdc))
            {
                int maxWidth = ClientRectangle.Width;
                if (m_vertScroll.Visible)
                    maxWidth -= m_vertScroll.Width;

                maxWidth -= BookmarkAreaWidth + lineNumberSize;
                maxWidth -= ExpanderSize + 2 * ExpanderMargin;

                // walk the visible nodes from the top visible node downwards
                int pos = 0;
                do
                {
                    int indent = curr.Depth - 1;
                    maxWidth -= m_childIndentWidth * indent;
                    // Only y decides the hit and x is ignored. Both row edges count, so a y
                    // exactly on a boundary matches the upper row.
                    Size sz = GetContentSize(dc, curr, maxWidth);
                    maxWidth += m_childIndentWidth * indent;

                    // stop at the node whose row contains y; the HDC is released below before it is returned
                    if (pos <= y && y <= pos + sz.Height)
                        break;

                    pos += sz.Height;

                    ITreeNode next = curr.GetNextVisibleNode();
                    if (next == null)
                    {
                        // below the last node nothing is hit
                        curr = null;
                        break;
                    }

                    curr = next;
                }
                while (pos <= ClientRectangle.Height);
            }
            gr.ReleaseHdc(hdc);
            gr.Dispose();

            return curr;
        }

        private void UpdateVertScrollBar()
        {
            // With no rows the scroll bar is hidden.
            if (!UpdateModel())
            {
                m_vertScroll.Visible = false;
                return;
            }

            // One scroll step per flat row; Maximum is the row count.
            int steps = m_flatModel.Count;

            // calculate minimum value of large change
            int largeChange = 1;
            // With wrapping, row heights vary, so the page is counted backward from the last row
            // while summed heights fit. Example: client 100 with rows 30 tall: 30, 60 and 90 fit,
            // 120 does not, so LargeChange is 4. With 10 rows the highest value is 10 - 4 + 1 = 7,
            // showing rows 7 to 9.
            if (WrapText)
            {
                ITreeNode curr = GetLastVisibleModelNode();

                Graphics gr = CreateGraphics();
                IntPtr hdc = gr.GetHdc();
                using (DeviceContext dc = new DeviceContext(hdc))
                {
                    int maxWidth = ClientRectangle.Width;
                    if (m_vertScroll.Visible)
                        maxWidth -= m_vertScroll.Width;

                    maxWidth -= BookmarkAreaWidth + lineNumberSize;
                    maxWidth -= ExpanderSize + 2 * ExpanderMargin;

                    int pos = 0;
                    // backup from last visible node and sum heights until nodes do not fit into window
                    while (true)
                    {
                        int depth = curr.Depth - 1;

                        maxWidth -= m_childIndentWidth * depth;
                        pos += GetContentSize(dc, curr, maxWidth).Height;
                        maxWidth += m_childIndentWidth * depth;

                        ITreeNode prev = curr.GetPreviousVisibleNode();
                        if (pos > ClientRectangle.Height)
                            break;

                        ++largeChange;
                        if (prev == null)
                            break;

                        curr = prev;
                    }

                }
                gr.ReleaseHdc(hdc);
                gr.Dispose();
            }
            else
            {
                // Without wrapping every row is one line tall, so the page is the client height
                // divided by it, rounded up: 100 / 16 gives 7.
                largeChange = (int)Math.Ceiling((double)ClientRectangle.Height / m_rowHeight);
            }

            m_vertScroll.Visible = true;
            m_vertScroll.Minimum = 0;
            m_vertScroll.Maximum = steps;
            m_vertScroll.LargeChange = largeChange;
        }

        /// <summary>
        /// Toggle the Bookmark on/off for current node
        /// </summary>
        public void ToggleBookmark()
        {
            if (IsModelNullOrEmpty) return;
            if (m_selectedNode == null) return;

            // Toggles only presence, not the enabled flag. A new bookmark starts enabled, and a
            // disabled one is removed like any other.
            if (m_bookmarks.ContainsKey(m_selectedNode))
                m_bookmarks.Remove(m_selectedNode);
            else
                m_bookmarks.Add(m_selectedNode, true);

            Invalidate();
        }

        /// <summary>
        /// Checks if all Bookmarks are disabled
        /// </summary>
        /// <returns>True if all Bookmarks are disabled, else False</returns>
        public bool GetAllBookmarksDisabled()
        {
            if (IsModelNullOrEmpty) return false;
            // False when there are no bookmarks, so true needs at least one bookmark with every
            // one disabled.
            if (m_bookmarks.Count == 0) return false;

            foreach (ITreeNode node in m_bookmarks.Keys)
            {
                if (m_bookmarks[node])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the state of all bookmarks
        /// </summary>
        /// <param name="state"> True = enabled, False = disabled, Null = remove all</param>
        public void SetAllBookmarks(bool? state)
        {
            if (IsModelNullOrEmpty) return;

            if (state == null) 
                m_bookmarks.Clear();
            else
            {
                // The keys are copied first because assigning through the indexer while
                // enumerating Keys would invalidate the enumerator.
                List<ITreeNode> nodes = new List<ITreeNode>(m_bookmarks.Keys);

                foreach (ITreeNode node in nodes)
                {
                    // Sets the state of existing entries only; no bookmarks are added.
                    m_bookmarks[node] = (bool)state;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Returns the the state of the bookmark
        /// </summary>
        /// <param name="node"> the node to check </param>
        /// <returns> True = enabled, False = disabled or Null = does not exists </returns>
        public bool? GetBookmark(ITreeNode node)
        {
            // An empty model yields null even if entries remain in the dictionary.
            if (IsModelNullOrEmpty) return null;

            bool state;
            if (m_bookmarks.TryGetValue(node, out state)) 
                return state;
            return null;
        }

        /// <summary>
        /// Sets the state of the bookmark
        /// </summary>
        /// <param name="node"> The node to check</param>
        /// <param name="state"> True = enabled, False = disabled, Null = removed</param>
        public void SetBookmark(ITreeNode node, bool? state)
        {
            if (IsModelNullOrEmpty) return;
            // The indexer adds or overwrites, and removing a node without a bookmark does nothing.
            if (state != null)
                m_bookmarks[node] = (bool)state;
            else
                m_bookmarks.Remove(node);
            Invalidate();
        }

        /// <summary>
        /// Returns the amount of all bookmarks
        /// </summary>
        /// <returns> Amount of bookmarks</returns>
        public int GetBookmarkCount()
        {
            // Counts enabled and disabled bookmarks alike.
            return m_bookmarks.Count;
        }

        /// <summary>
        /// Expands all node tree's to this specific node
        /// </summary>
        /// <param name="node"> the node to expand to</param>
        public void ExpandTo(ITreeNode node)
        {
            if (IsModelNullOrEmpty) return;
            if (node == null) return;

            // Starts at the parent, so the node itself is not expanded. Every ancestor up to the
            // top of the parent chain is expanded.
            node = node.Parent;
            while (node != null)
            {
                node.IsExpanded = true;
                node = node.Parent;
            }
        }

        /// <summary>
        /// Scrolls the tree view until the node is visible.
        /// </summary>
        /// <param name="node">Node to become visible.</param>
        /// <returns>True if the node is now visible, false if the node cannot be shown.</returns>
        public bool BringIntoView(ITreeNode node)
        {
            if (IsModelNullOrEmpty || node == null)
                return false;

            // With zero height there is no page to place the node in.
            if (ClientRectangle.Height == 0)
                return false;

            UpdateModel();

            // BinarySearch gives correct indices only when m_flatModel is ordered the way
            // TreeNodeComparer compares.
            int nodeIndex = m_flatModel.BinarySearch(node, TreeNodeComparer.Instance);
            int topVisibleNodeIndex = m_flatModel.BinarySearch(m_topVisibleNode, TreeNodeComparer.Instance);
            // The last visible row is the one that crosses the bottom edge when walking down from
            // the top row.
            int lastVisibleNodeIndex = m_flatModel.BinarySearch(GetLastVisibleNode(), TreeNodeComparer.Instance);

            // A node missing from the list gives a negative complement, not only -1.
            if (nodeIndex < 0 || topVisibleNodeIndex < 0 || lastVisibleNodeIndex < 0)
                return false;

            // scroll up
            if (nodeIndex < topVisibleNodeIndex)
            {
                // Scrolling up puts the node at the top row.
                m_vertScroll.Value = nodeIndex;
                return true;
            }

            //scroll down
            if (nodeIndex >= lastVisibleNodeIndex)
            {
                int count;
                // Walks upward from the node by one client height, and count is how many rows
                // above it fit. Example: client 100, rows 30 tall gives count 2, so the top
                // becomes nodeIndex - 2 and the node is the bottom row.
                if (GetPageUpDownNode(node, -ClientRectangle.Height, false, out count) != null)
                    m_vertScroll.Value = nodeIndex - count;
                else
                    m_vertScroll.Value = nodeIndex;

                return true;
            }

            // no scroll
            return true;
        }

        private void BringIntoView(ITreeNode node, ITreeNode top, ITreeNode bottom, out int nodeIndex, out int topIndex, out int bottomIndex)
        {
            nodeIndex = -1;
            topIndex = -1;
            bottomIndex = -1;

            if (!UpdateModel())
                return;

            // Each index is the BinarySearch result, negative when the node is absent; all three
            // stay -1 when there are no rows.
            nodeIndex = m_flatModel.BinarySearch(node, TreeNodeComparer.Instance);
            topIndex = m_flatModel.BinarySearch(top, TreeNodeComparer.Instance);
            bottomIndex = m_flatModel.BinarySearch(bottom, TreeNodeComparer.Instance);
        }

        private int ScrollableNodeCount()
        {
            if (IsModelNullOrEmpty)
                return 0;

            int result = 0;
            if (m_model != null)
            {
                // Sums each root and its visible rows under the current expanded states.
                foreach (ITreeNode child in m_model.RootNodes)
                    result += CountVisibleNodes(child);
            }

            return result;
        }

        private int CountVisibleNodes(ITreeNode node)
        {
            return CountVisibleNodes(node, false);
        }

        private int CountVisibleNodes(ITreeNode node, bool assumeExpanded)
        {
            // A node without children counts as one row.
            if (node.ChildCount == 0)
                return 1;

            int result = 1; // the node itself

            // assumeExpanded applies only to this level, and deeper levels use their own state.
            // Example: a collapsed node with three visible, collapsed children counts 1, or 4 when
            // assumed expanded.
            if (node.IsExpanded || assumeExpanded)
            {
                foreach (ITreeNode child in node.Children)
                    if (child.Visible)
                        result += CountVisibleNodes(child);
            }

            return result;
        }

        private ITreeNode GetFlatModelNode(int index)
        {
            if (IsModelNullOrEmpty)
                return null;

            // Walks index steps with GetNextVisibleNode from the first root instead of reading
            // m_flatModel.
            ITreeNode curr = m_model.RootNodes[0];
            for (int i = 0; i < index; i++)
                curr = curr.GetNextVisibleNode();

            return curr;
        }

        private ITreeNode GetPageUpDownNode(ITreeNode node, int pixels)
        {
            int measuredRows;
            // Returns the row at which the walk stopped, the first one that overshoots the
            // distance.
            return GetPageUpDownNode(node, pixels, true, out measuredRows);
        }

        /// <summary>
        /// Sums measured heights from the start row downward for positive pixels or upward for
        /// negative ones. It stops at the first row that pushes the total past the distance, or at
        /// the end of the rows. With getNextNode false it returns the last row that fit, and
        /// measuredRows counts the rows that fit beyond the start row.
        /// </summary>
        private ITreeNode GetPageUpDownNode(ITreeNode node, int pixels, bool getNextNode, out int measuredRows)
        {
            measuredRows = 0;
            ITreeNode prevNode = node;

            var gr = CreateGraphics();
            var hdc = gr.GetHdc();
            using (DeviceContext dc = new DeviceContext(hdc))
            {
                int maxWidth = ClientRectangle.Width;
                if (m_vertScroll.Visible)
                    maxWidth -= m_vertScroll.Width;

                maxWidth -= BookmarkAreaWidth + lineNumberSize;
                maxWidth -= ExpanderSize + 2 * ExpanderMargin;
                // walk the visible nodes until the pixel distance is covered
                int tmpPixels = 0;
                while (true)
                {
                    int indent = node.Depth - 1;
                    maxWidth -= m_childIndentWidth * indent;
                    tmpPixels += GetContentSize(dc, node, maxWidth).Height;
                    maxWidth += m_childIndentWidth * indent;

                    if (pixels > 0)
                    {
                        if (tmpPixels > pixels)
                            break;
                    }
                    else
                    {
                        // For upward walks pixels is negative, so this tests whether the total
                        // exceeds its magnitude.
                        if (-tmpPixels < pixels)
                            break;
                    }
                    ITreeNode next = pixels > 0 ? node.GetNextVisibleNode() : node.GetPreviousVisibleNode();

                    prevNode = node;
                    measuredRows++;

                    if (next == null)
                        break;
                    // Walking up from a root reaches the model object, which has no row.
                    if (next == m_model)
                        break;
                    node = next;
                }
            }
            gr.ReleaseHdc(hdc);
            gr.Dispose();
            if (getNextNode)
                return node;

            // The last walked row did not fit, so it is not counted.
            measuredRows--;
            return prevNode;
        }

        private ITreeNode GetLastVisibleNode()
        {
            // The row crossing the bottom edge, or the last row if the rows end first.
            return GetPageUpDownNode(m_topVisibleNode, ClientRectangle.Height);
        }

        private ITreeNode GetFirstVisibleNode()
        {
            if (IsModelNullOrEmpty)
                return null;

            // Hidden roots are skipped.
            foreach (ITreeNode child in m_model.RootNodes)
                if (child.Visible)
                    return child;

            return null;
        }

        private ITreeNode GetLastVisibleModelNode()
        {
            if (IsModelNullOrEmpty)
                return null;

            for (int i = m_model.RootNodes.Count - 1; i >= 0; i--)
            {
                ITreeNode node = m_model.RootNodes[i];
                // The deepest last visible descendant of the last visible root, that is, the
                // bottom row of the whole list.
                if (node.Visible)
                    return node.GetLastVisibleChildOrSelf();
            }

            return null;
        }

        /// <summary>
        /// Suspends all updates to the layout of the control.
        /// </summary>
        public void SuspendUpdates()
        {
            m_suspendUpdates = true;

            // Suspends the model's notifications as well, so no change reaches NotifyChanged until
            // ResumeUpdates.
            if (m_model != null)
                m_model.SuspendNotifications = true;
        }

        /// <summary>
        /// Resumes updates to the layout of the control.
        /// </summary>
        public void ResumeUpdates()
        {
            m_suspendUpdates = false;

            if (m_model != null)
                m_model.SuspendNotifications = false;

            // Dropped so that UpdateVertScrollBar rebuilds the list from the model's current state
            // through UpdateModel.
            m_flatModel = null;

            InitVertScrollBar();
            UpdateVertScrollBar();

            Invalidate();
        }

        /// <summary>
        /// Ensures that the specified line is visible and scrolls the control there.
        /// </summary>
        /// <param name="lineNumber">The line to go to.</param>
        /// <returns>True if the line was found</returns>
        public bool GoToLine(int lineNumber)
        {
            if (m_model == null)
                return false;

            // Searches sibling lists by line number, from the root nodes downward.
            return GoToLine(m_model.RootNodes, 0, m_model.RootNodes.Count - 1, lineNumber);
        }

        private bool GoToLine(IList<ITreeNode> nodes, int left, int right, int lineNumber)
        {
            if (nodes.Count == 0)
                return false;

            // middle is the offset of the upper middle of the range: left 0, right 4 gives index
            // 2, and left 3, right 4 gives index 4.
            int middle = (right - left + 1) / 2;
            ITreeNode node = nodes[left + middle];
            int nodeLine = node.LineNumber;

            // Ancestors are expanded first so the node has a row, and the selection then scrolls
            // it into view.
            if (nodeLine == lineNumber)
            {
                ExpandTo(node);
                ChangeSelection(node);
                return true;
            }
            else if (nodeLine < lineNumber)
            {
                // Narrowed to one node with a smaller line, so the line can only be inside its
                // subtree. If it is not found there, this node is selected as the closest
                // preceding line.
                if (left == right)
                {
                    // not found in this list - search in the children
                    if (!GoToLine(node.Children, 0, node.ChildCount - 1, lineNumber))
                    {
                        // jump just before this node
                        ExpandTo(node);
                        ChangeSelection(node);
                        return true;
                    }
                    return true;
                }

                // The node at left + middle stays in the range because it may be the last sibling
                // below the target.
                if (left + middle <= right)
                    return GoToLine(nodes, left + middle, right, lineNumber);

                return false;
            }
            else
            {
                // Narrowed to one node with a larger line, so the target can only be inside the
                // preceding sibling's subtree. If no match is found there, this larger node is
                // selected.
                if (left == right)
                {
                    if (left > 0)
                    {
                        if (!GoToLine(nodes[left - 1].Children, 0, nodes[left - 1].ChildCount - 1, lineNumber))
                        {
                            // jump to specific node
                            ExpandTo(node);
                            ChangeSelection(node);
                            return true;
                        }

                        return true;
                    }

                    // At index 0 there is no preceding sibling, so the search fails here and the
                    // caller's level decides.
                    return false;
                }

                // The middle node's line is too large, so the search continues on the part left of
                // it.
                return GoToLine(nodes, left, left + middle - 1, lineNumber);
            }
        }

        /// <summary>
        /// Gets the model associated with this view.
        /// </summary>
        public ITreeModel Model
        {
            get
            {
                return m_model;
            }

            set
            {
                if (m_model == value)
                    return;

                m_model = value;

                if (m_model != null)
                {
                    // This view becomes the model's change listener and takes over the current
                    // suspension state.
                    m_model.ChangeListener = this;
                    m_model.SuspendNotifications = m_suspendUpdates;
                }

                m_topVisibleNode = null;
                // The top row, flat list, selection and bookmarks all belonged to the previous
                // model, so they are reset and the scroll value returns to 0.
                if (!IsModelNullOrEmpty)
                    m_topVisibleNode = GetFirstVisibleNode();

                m_flatModel = null;
                m_selectedNode = null;
                m_bookmarks.Clear();
                m_vertScroll.Value = 0;

                UpdateVertScrollBar();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the content provider of this view.
        /// </summary>
        public IModelContentProvider ContentProvider
        {
            get
            {
                return m_contentProvider;
            }

            set
            {
                if (m_contentProvider == value)
                    return;

                // Only a repaint is triggered.
                m_contentProvider = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Indicates whether the model contains any data or has no data at all.
        /// </summary>
        public bool IsModelNullOrEmpty
        {
            get
            {
                // Empty means no root nodes; hidden roots still count as content.
                if (m_model != null)
                    return m_model.RootNodes.Count == 0;

                return true;
            }
        }

        private Color m_bookmarkBackgroundColor;
        /// <summary> 
        /// Background color of the bookmark area.
        /// </summary> 
        [DefaultValue(typeof(Color), "230, 231, 232")]
        public Color BookmarkBackgroundColor
        {
            get
            {
                return m_bookmarkBackgroundColor;
            }

            set
            {
                m_bookmarkBackgroundColor = value;
            }
        }

        private int m_bookmarkAreaWidth;
        /// <summary> 
        /// Width of the bookmark area.
        /// </summary> 
        [DefaultValue(17)]
        public int BookmarkAreaWidth
        {
            get
            {
                return m_bookmarkAreaWidth;
            }

            set
            {
                m_bookmarkAreaWidth = value;
            }
        }

        private int m_lineNumberAreaWidth;
        /// <summary> 
        /// Width of the line number area.
        /// </summary> 
        [DefaultValue(60)]
        public int LineNumberAreaWidth
        {
            get
            {
                return m_lineNumberAreaWidth;
            }

            set
            {
                m_lineNumberAreaWidth = value;
            }
        }

        /// <summary>
        /// Size of the line number area and border
        /// </summary>
        private int lineNumberSize
        {
            get
            {
                // Zero while line numbers are hidden, so layout code can always add this width.
                if (ShowLineNumbers)
                    return LineNumberAreaWidth;

                return 0;
            }
        }

        private Color m_lineNumberBackgroundColor;
        /// <summary> 
        /// Background color of the line number area.
        /// </summary> 
        [DefaultValue(typeof(Color), "255, 255, 255")]
        public Color LineNumberBackgroundColor
        {
            get
            {
                return m_lineNumberBackgroundColor;
            }

            set
            {
                m_lineNumberBackgroundColor = value;
            }
        }

        private Color m_lineNumberTextColor;
        /// <summary> 
        /// Text color of the line number.
        /// </summary> 
        [DefaultValue(typeof(Color), "DarkSlateBlue")]
        public Color LineNumberTextColor
        {
            get
            {
                return m_lineNumberTextColor;
            }

            set
            {
                m_lineNumberTextColor = value;
            }
        }

        private Color m_borderColor;
        /// <summary>
        /// Color of the view's border.
        /// </summary>
        [DefaultValue(typeof(Color), "130, 135, 144")]
        public Color BorderColor
        {
            get
            {
                return m_borderColor;
            }

            set
            {
                m_borderColor = value;
            }
        }

        private Color m_selectionColor;
        /// <summary> 
        /// Background color for selected TreeNode.
        /// </summary> 
        [DefaultValue(typeof(Color), "173, 214, 255")]
        public Color SelectionColor
        {
            get
            {
                return m_selectionColor;
            }

            set
            {
                m_selectionColor = value;
            }
        }

        private Color m_selectionChildColor;
        /// <summary> 
        /// Background color for child(s) of the selected TreeNode..
        /// </summary> 
        [DefaultValue(typeof(Color), "233, 244, 255")]
        public Color SelectionChildColor
        {
            get
            {
                return m_selectionChildColor;
            }

            set
            {
                m_selectionChildColor = value;
            }
        }

        private Color m_highlightColor;
        /// <summary> 
        /// Color for highlighted rows.
        /// </summary> 
        [DefaultValue(typeof(Color), "192, 255, 128")]
        public Color HighlightColor
        {
            get
            {
                return m_highlightColor;
            }

            set
            {
                m_highlightColor = value;
            }
        }

        private Color m_expanderBorderColor;
        /// <summary>
        /// Gets or sets the color of the border drawn arround the Expander.
        /// </summary>
        [DefaultValue(typeof(Color), "165, 165, 165")]
        public Color ExpanderBorderColor
        {
            get
            {
                return m_expanderBorderColor;
            }

            set
            {
                m_expanderBorderColor = value;
            }
        }

        private Color m_expanderLineColor;
        /// <summary>
        /// Gets or sets the color of the lines drawn in the Expander.
        /// </summary>
        [DefaultValue(typeof(Color), "85, 85, 85")]
        public Color ExpanderLineColor
        {
            get
            {
                return m_expanderLineColor;
            }

            set
            {
                m_expanderLineColor = value;
            }
        }

        private int m_expanderPadding;
        /// <summary>
        /// Gets or sets the padding of the lines drawn in the Expander.
        /// </summary>
        [DefaultValue(2)]
        public int ExpanderPadding
        {
            get
            {
                return m_expanderPadding;
            }

            set
            {
                m_expanderPadding = value;
            }
        }

        /// <summary>
        /// Pixel width of one indent level, derived from ChildIndent and the font in OnFontChanged.
        /// </summary>
        private int m_childIndentWidth;

        private int m_childIndent;
        /// <summary>
        /// Gets or sets the indent to apply for each node level.
        /// </summary>
        [DefaultValue(2)]
        public int ChildIndent
        {
            get
            {
                return m_childIndent;
            }

            set
            {
                m_childIndent = value;
            }
        }

        private int m_expanderSize;
        /// <summary>
        ///     Gets or sets the width and height Size of the expander sign.
        /// </summary>
        [DefaultValue(9)]
        public int ExpanderSize
        {
            get
            {
                return m_expanderSize;
            }

            set
            {
                m_expanderSize = value;
            }
        }

        private int m_expanderMargin;
        /// <summary>
        /// Gets or sets the margin around the expander.
        /// </summary>
        [DefaultValue(2)]
        public int ExpanderMargin
        {
            get
            {
                return m_expanderMargin;
            }

            set
            {
                m_expanderMargin = value;
            }
        }

        private bool m_wrapText;
        /// <summary> 
        /// Determines whether node content will be wrapped in more lines.
        /// </summary> 
        [DefaultValue(true)]
        public bool WrapText
        {
            get
            {
                return m_wrapText;
            }

            set
            {
                // Wrapping changes every row height, so cached sizes and the page size are
                // recomputed.
                if (m_wrapText == value)
                    return;

                m_wrapText = value;
                m_layout.Clear();

                UpdateVertScrollBar();
            }
        }

        private int m_maxWrapLines;
        /// <summary> 
        /// Max lines, which a wrapped node content can have.
        /// </summary> 
        [DefaultValue(10)]
        public int MaxWrapLines
        {
            get
            {
                return m_maxWrapLines;
            }

            set
            {
                // The line cap limits wrapped heights, so cached sizes and the page size are
                // recomputed.
                if (m_maxWrapLines == value)
                    return;

                m_maxWrapLines = value;
                m_layout.Clear();

                UpdateVertScrollBar();
            }
        }

        /// <summary>
        /// Gets or sets the currently selected node.
        /// </summary>
        public ITreeNode SelectedNode
        {
            get
            {
                return m_selectedNode;
            }

            set
            {
                if (m_selectedNode == value)
                    return;

                // value must not be null because its Parent is read. A node without a parent, such
                // as the model itself, is rejected.
                ITreeNode p = value.Parent;
                if (p == null)
                    throw new InvalidOperationException("The selected node must be a node from the model.");

                // The top of the parent chain must be this view's model, or the node belongs
                // elsewhere.
                while (p.Parent != null)
                    p = p.Parent;

                if (p != m_model)
                    throw new InvalidOperationException("The selected node must be a node from the model.");

                m_selectedNode = value;
                // Unlike mouse selection, setting the property always scrolls the node into view.
                BringIntoView(m_selectedNode);

                Invalidate();
                OnSelectedNodeChanged(EventArgs.Empty);
            }
        }

        private bool m_showLines;
        /// <summary>
        /// Gets or sets whether or not to show the tree lines in the FastTreeView
        /// </summary>
        [DefaultValue(true)]
        public bool ShowLines
        {
            get
            {
                return m_showLines;
            }

            set
            {
                m_showLines = value;
            }
        }

        private bool m_showLineNumbers;
        /// <summary>
        /// Gets or sets whether or not to show line numbers in the FastTreeView
        /// </summary>
        [DefaultValue(false)]
        public bool ShowLineNumbers
        {
            get
            {
                return m_showLineNumbers;
            }

            set
            {
                m_showLineNumbers = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the lines drawn in the FastTreeView.
        /// </summary>
        [DefaultValue(typeof(Color), "85, 85, 85")]
        public Color LineColor { get; set; }

        /// <summary>
        /// Gets the height of a single text row.
        /// </summary>
        internal int LineHeight
        {
            get
            {
                // The height of one text line, not of a full wrapped row.
                return m_rowHeight;
            }
        }

        private ITreeNode m_highlightedNode;
        /// <summary>
        /// Gets or sets the node that is highlighted in the FastTreeView.
        /// </summary>
        public ITreeNode HighlightedNode
        {
            get
            {
                return m_highlightedNode;
            }

            set
            {
                // Any node or null is accepted without checks, and null removes the highlight.
                m_highlightedNode = value;
                Invalidate();
            }
        }

        /// <summary> 
        /// Gets or sets the current scroll position of the vertical scroll bar.
        /// </summary> 
        public int ScrollPosition
        {
            get
            {
                return m_vertScroll.Value;
            }

            set
            {
                // Clamps to the range 0 to Maximum - LargeChange + 1; 50 rows with a page of 8
                // allow 0 to 43.
                m_vertScroll.Value = Math.Max(0, Math.Min(value, m_vertScroll.Maximum - m_vertScroll.LargeChange + 1));
            }
        }

        /// <summary>
        /// Occurs when the SelectedNode property changes.
        /// </summary>
        public event EventHandler SelectedNodeChanged;

        /// <summary>
        /// Occurs when a node is edited.
        /// </summary>
        public event EventHandler<TreeNodeEventArgs> EditNode;
    }
}
