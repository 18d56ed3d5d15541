/*
 * Implements a custom-drawn download list control that paints three regions side by side: link
 * rows on the left, a narrow scroller strip with a collapse button and a drag grip, and an info
 * panel on the right describing the selected downloads. Mouse, keyboard and drag-and-drop handlers
 * edit shared state and repaint through the section painters: a selection flag per row, the first
 * visible row, and an insertion index for moves. ComputeLogic recomputes the section rectangles
 * that the painters and hit tests read, so it must run after any size or panel-width change. Saved
 * entries are restored on Load. Download events keep the busy-host list current and save the list
 * again, and Dispose saves it once more.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Megaupload_Downloader.Properties;
using System.Diagnostics;
using System.IO;
using System.Management;

/// <summary>
/// Handler shapes used below: argumentedHandler for a download's completion and abort events,
/// genericHandler for OnInfoUpdate, and multiArgumentedHandler for the animation routine, whose
/// params array carries its arguments.
/// </summary>
public delegate void argumentedHandler(object sender);
public delegate void genericHandler();
public delegate void multiArgumentedHandler(params object[] o);

namespace Megaupload_Downloader.Controls
{
    public class ListBox : UserControl
    {
        /// <summary>
        /// Gap in pixels between rows, also subtracted from pointer coordinates before hit testing.
        /// A row's pitch is max(font height, 17) + margin, so with a 13 px font rows are 17 px tall
        /// and start every 20 px.
        /// </summary>
        const int margin = 3;

        /// <summary>
        /// Pairs a download with its selection flag. List order is display order, and this flag is
        /// the only selection state, so every handler reads and writes selection through these
        /// entries.
        /// </summary>
        private class downLink
        {
            public Download down;
            public bool selected;
            public downLink(ref Download d)
            {
                this.down = d;
                this.selected = false;
            }
        }

        /// <summary>
        /// Raised after each info-panel refresh by the timer callback; the constructor attaches an
        /// empty handler so it can be invoked without a null check.
        /// </summary>
        public event genericHandler OnInfoUpdate;

        private List<downLink> downloads;
        /// <summary>
        /// Hosts that are running a download and do not allow a second one. startDownloads,
        /// startSelectedDownload and d_OnRedirect skip any host listed here, and checkServers
        /// rebuilds the list from the live states.
        /// </summary>
        private List<string> activeServers;
        private int fdtd;
        /// <summary>
        /// ctrl and shift mirror the modifier keys as last seen by the key handlers. The hover
        /// flags track the pointer over the collapse ellipse and over the drag grip. resizing stays
        /// set from a press on the grip until release or leave.
        /// </summary>
        bool ctrl, shift, isSomethingSelected, hoverResize, hoverDragResize, isInfoHidden, resizing;
        /// <summary>
        /// Backing field of moveIndex: the list index where dragged or moved rows would be
        /// inserted, or -1 when no move is in progress.
        /// </summary>
        int mvIx;
        /// <summary>
        /// selection holds the press point in X and Y and, while dragging, the current pointer in
        /// Width and Height rather than a size. selDraw is the normalized rubber band built from it
        /// and stays empty until the drag passes the threshold. The other three rectangles are the
        /// layout computed by ComputeLogic.
        /// </summary>
        Rectangle selection, selDraw, linkSection, infoSection, scrollerSection;
        /// <summary>
        /// Right-click menus: one shown when a row is selected, one when none is; loadLangs
        /// relabels their items by position.
        /// </summary>
        ContextMenuStrip selected, unselected;
        /// <summary>
        /// Half the sweep, in degrees, of the arc drawn on the scroller's left edge; ComputeLogic
        /// computes it from the control height.
        /// </summary>
        float angle;
        int fh;
        /// <summary>
        /// Timer callback registered in Load, kept in a field so the delegate stays referenced for
        /// the control's lifetime.
        /// </summary>
        User32.TimerCallback tc;
        DragEventArgs last;
        private IContainer components;
        /// <summary>
        /// The setter toggles the flag and repaints the scroller strip only when the value actually
        /// changes, so repeated mouse moves over the same area cost no drawing.
        /// </summary>
        bool HoverResize
        {
            get
            {
                return this.hoverResize;
            }
            set
            {
                if (value != this.hoverResize)
                {
                    this.hoverResize = !this.hoverResize;
                    using (Graphics screen = this.CreateGraphics()) this.PaintScrollerSection(screen);
                }
            }
        }
        /// <summary>
        /// Setting repaints the link section only on change, so the insertion marker follows the
        /// pointer without a redraw on every move event.
        /// </summary>
        int moveIndex
        {
            get
            {
                return this.mvIx;
            }
            set
            {
                if (this.mvIx != value)
                {
                    this.mvIx = value;
                    using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
                }
            }
        }
        /// <summary>
        /// The setter clamps the first visible row so scrolling stops at the end of the list. mx
        /// rows fit; with fewer downloads than that the value pins to 0. Example: height 150 and
        /// pitch 20 give mx 7, and with 10 downloads a request for 5 becomes 3 while -1 becomes 0.
        /// Only a changed value repaints.
        /// </summary>
        private int firstDownloadToDraw
        {
            set
            {
                if (this.downloads == null)
                    return;
                int h = Math.Max(this.fh, 17) + margin;
                int mx = this.Height / h;
                if (this.downloads.Count < mx || value < 0)
                    value = 0;
                else if (value + mx >= this.downloads.Count)
                    value = this.downloads.Count - mx;

                if (this.fdtd != value)
                {
                    this.fdtd = value;
                    using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
                }
                return;
            }
            get
            {
                return this.fdtd;
            }
        }

        public int DownloadCount { get { return this.downloads.Count; } }

        /// <summary>
        /// fh is read before InitializeComponent and kept current by the FontChanged handler.
        /// ComputeLogic runs last so the section rectangles exist before the first paint.
        /// </summary>
        public ListBox()
        {
            fh = Font.Height;
            this.AllowDrop = true;
            InitializeComponent();
            this.mvIx = -1;
            this.Size = new System.Drawing.Size(500, 150);
            this.resizing = false;
            this.hoverResize = false;
            this.BackColor = Color.White;
            this.selection = Rectangle.Empty;
            this.isSomethingSelected = false;
            this.downloads = new List<downLink>();
            this.activeServers = new List<string>();
            this.ResizeRedraw = true;
            this.selected = new ContextMenuStrip();
            this.unselected = new ContextMenuStrip();
            // Item order here fixes the indices loadLangs uses to relabel the items, so adding or
            // reordering items must be mirrored there.
            this.selected.Items.AddRange(new ToolStripItem[]{
                new ToolStripMenuItem("Copia",null,new EventHandler((c,d)=> this.copyDownloadToClipboard())),
                new ToolStripMenuItem("Elimina",null,new EventHandler((c,d)=> this.deleteSelectedDownload())),
                new ToolStripMenuItem("Apri",null,new EventHandler((c,d)=>{
                    // Starts each selected completed download whose Name is non-empty, using its
                    // path under the download folder and the argument shown.
                    foreach(downLink l in this.downloads)
                        if(l.selected && l.down.State==Download.Stato.Complete && l.down.Name!="")
                            Process.Start(Settings.Default.downDir+l.down.Name,"/selectp.txt");
                })),
                new ToolStripMenuItem("Apri Cartella",null,new EventHandler((c,d)=>{
                    // Opens Explorer with its /select switch on the first selected completed file
                    // that exists on disk, then stops. If no row qualifies, the download folder
                    // itself is opened.
                    foreach (downLink l in this.downloads)
                        if (l.selected && l.down.State==Download.Stato.Complete && l.down.Name != "" && File.Exists(Settings.Default.downDir + l.down.Name))
                        {
                            new Process()
                            {
                                StartInfo =
                                {
                                    FileName = "explorer.exe",
                                    Arguments = "/select, "+Path.GetFullPath(Settings.Default.downDir + l.down.Name)
                                }
                            }.Start();
                            return;
                        }
                    Process.Start(Settings.Default.downDir);
                })),
                new ToolStripMenuItem("Start",null,new EventHandler((c,d)=>this.startSelectedDownload())),
                new ToolStripMenuItem("Pause",null,new EventHandler((c,d)=>this.pauseSelectedDownload())),
                new ToolStripMenuItem("Stop",null,new EventHandler((c,d)=>this.stopSelectedDownload())),
                new ToolStripMenuItem("Controlla",null,new EventHandler((c,d)=>{
                    // Re-runs validation for each selected download that is not complete.
                    foreach(downLink l in this.downloads)
                        if(l.selected && l.down.State != Download.Stato.Complete)
                            l.down.isValid(true);
                }))
            });
            this.unselected.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("Incolla",null,new EventHandler((c,d)=>this.pasteLinkFromClipboard())),
                new ToolStripMenuItem("Apri Cartella", null,new EventHandler((c,d)=> Process.Start(Settings.Default.downDir))),
                new ToolStripMenuItem("Start",null,new EventHandler((c,d)=>this.startSelectedDownload()))
            });

            // fh feeds the row pitch and the vertical text centring in PaintLinkSection.
            this.FontChanged += new EventHandler((c, d) => { this.fh = this.Font.Height; });
            this.OnInfoUpdate += new genericHandler(delegate { });
            // Timer callback: repaints the info panel unless the parent form is minimized, then
            // raises OnInfoUpdate so listeners can refresh their own summaries. Its four
            // parameters are ignored.
            this.tc = (c, d, e, g) =>
            {
                if (this.ParentForm.WindowState != FormWindowState.Minimized)
                    using (Graphics screen = this.CreateGraphics()) this.PaintInfoSection(screen);
                this.OnInfoUpdate();
            };
            // Restores saved entries once the control has loaded. checkOnAdd is switched off
            // meanwhile so addDownload does not validate each restored link, and it is put back at
            // the end. A non-complete entry whose temp file still exists in the temp folder comes
            // back as Paused. The timer is bound to the parent's handle, which exists by now, and
            // quickStart starts queued downloads at once.
            this.Load += new EventHandler((c, d) =>
            {
                bool checkAdd = Settings.Default.checkOnAdd;
                Settings.Default.checkOnAdd = false;
                Download down;
                foreach (Func.DEntry d2 in Func.getDownloadEntries())
                {
                    down = new Download(d2.url, this);
                    if (d2.complete)
                        down.State = Download.Stato.Complete;
                    down.Name = d2.pointer;
                    down.TempName = d2.tpointer;
                    if (File.Exists(Settings.Default.tempDir + down.TempName) && down.State != Download.Stato.Complete)
                        down.State = Download.Stato.Paused;
                    this.addDownload(ref down);
                }
                IntPtr ip = Parent.Handle;
                User32.SetTimer(ip, IntPtr.Zero, 500, tc, true);
                if (Settings.Default.quickStart)
                    startDownloads();
                Settings.Default.checkOnAdd = checkAdd;
            });
            this.ComputeLogic();
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// The form normally uses Up and Down for focus navigation before they reach OnKeyDown;
        /// forwarding them here and returning true lets the list handle them.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Cancel)
            {
                OnKeyDown(new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        
        /// <summary>
        /// Draws the border first, then the three sections. Each painter renders into its own
        /// bitmap and blits it, so each can also be called alone on a CreateGraphics surface.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(MDRenderer.downline,
                0, 0, this.Width - 1, this.Height - 1);
            this.PaintInfoSection(e.Graphics);
            this.PaintLinkSection(e.Graphics);
            this.PaintScrollerSection(e.Graphics);
        }

        /// <summary>
        /// Keyboard handling runs only when the hotKey setting is on, which also means ctrl and
        /// shift are only tracked then.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!Settings.Default.hotKey)
                return;
            if (e.KeyCode == Keys.Delete)
                this.deleteSelectedDownload();
            else if (e.KeyCode == Keys.Up)
            {
                // Plain Up selects only the row above the last selected one. With no selection pl
                // stays 0 and the first row is selected. Example: with rows 2 and 5 selected, pl
                // ends as 4.
                int pl = 0;
                if (e.Control && e.Shift)
                    this.moveToTopSelected();
                else if (e.Control)
                    this.moveUpSelected();
                else
                {
                    for (int i = 1; i < this.downloads.Count; ++i)
                        if (this.downloads[i].selected)
                            pl = i - 1;
                    foreach (downLink dl in this.downloads)
                        dl.selected = false;
                    if (this.downloads.Count > 0)
                        this.downloads[pl].selected = true;
                }
                using (Graphics screen = this.CreateGraphics()) PaintLinkSection(screen);
            }
            else if (e.KeyCode == Keys.Down)
            {
                // Plain Down selects the row after the last selected one, capped at the end; with
                // no selection the last row is taken. An empty list leaves pl at -1, which the
                // guard below skips.
                int pl = this.downloads.Count - 1;
                if (e.Control && e.Shift)
                    this.moveToBottomSelected();
                else if (e.Control)
                    this.moveDownSelected();
                else
                {
                    for (int i = 0; i < this.downloads.Count; ++i)
                    {
                        if (this.downloads[i].selected)
                            pl = Math.Min(i + 1, this.downloads.Count - 1);
                        this.downloads[i].selected = false;
                    }
                    if (pl >= 0)
                        this.downloads[pl].selected = true;
                }
                using (Graphics screen = this.CreateGraphics()) PaintLinkSection(screen);
            }
            // Modifier states stored for the mouse handlers, which use ctrl to toggle rows and
            // shift to select ranges.
            ctrl = e.Control;
            shift = e.Shift;
            e.Handled = true;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (!Settings.Default.hotKey)
                return;
            ctrl = e.Control;
            shift = e.Shift;
        }

        /// <summary>
        /// Handles, in order: leaving the control while a move is active, dragging the split line,
        /// hover feedback over the scroller, middle-button scrolling, starting or updating a row
        /// move, and rubber-band selection.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The product is negative only when exactly one coordinate is negative, that is, the
            // pointer went past the left or top edge during a move; this is then treated as a
            // mouse leave.
            if (e.X * e.Y < 0 && this.moveIndex != -1)
                OnMouseLeave(new EventArgs());
            // While resizing, the previous split line is invalidated and a translucent line is
            // drawn at the pointer. infoWidth becomes Width - X - 20, the 20 being the scroller
            // strip. Example: width 500 and pointer at 300 give 180. Layout is recomputed only on
            // release or leave.
            if (this.resizing)
            {
                this.Invalidate(new Rectangle(this.Width - Settings.Default.infoWidth - 20, 1, 1, this.Height - 2));
                Settings.Default.infoWidth = this.Width - e.X - 20;

                this.CreateGraphics().FillRectangle(
                    new SolidBrush(Color.FromArgb(128, Color.Blue)),
                    e.X, 1, 1, this.Height - 2);
            }
            this.HoverResize = this.isInElipse(e.Location);
            // The grip rectangle sits right of the arrow image inside the scroller. It counts as
            // hit only while the ellipse is hovered and the panel is shown, and then the cursor
            // becomes a vertical splitter.
            if (this.hoverResize && !this.isInfoHidden && new Rectangle(this.scrollerSection.X + 6 + Resources.aodx.Width, (this.Height - Resources.poac.Height) / 2, Resources.poac.Width, Resources.poac.Height).Contains(e.Location))
            {
                this.hoverDragResize = true;
                using (Graphics screen = this.CreateGraphics()) this.PaintScrollerSection(screen);
                this.Cursor = Cursors.VSplit;
            }
            else if (this.hoverDragResize)
            {
                this.Cursor = Cursors.Default;
                this.hoverDragResize = false;
                using (Graphics screen = this.CreateGraphics()) this.PaintScrollerSection(screen);
            }

            // Nothing to drag: no press has been recorded in the link section and no move is
            // active.
            if (this.selection.Location == Point.Empty && this.moveIndex == -1)
                return;

            Size r = TextRenderer.MeasureText("A", this.Font);
            r.Height = Math.Max(r.Height, 17) + margin;
            // Middle-drag scrolls by whole rows and moves the anchor by the same whole rows,
            // carrying the remainder. Example: pitch 20 and a 45 px downward drag move the first
            // row back by 2 and the anchor down 40, leaving 5 px for the next event.
            if (e.Button == MouseButtons.Middle)
            {
                int ch = e.Y - this.selection.Y;
                firstDownloadToDraw -= ch / r.Height;
                selection.Y += ch - (ch % r.Height);
                return;
            }
            // r.Width now holds the row height without the gap. Within a pitch, an offset below it
            // is over a row, and an offset at or above it is in the gap. d is the row under the
            // pointer. Example: pitch 20 and y 45 give offset 5, which is row 2 past the first
            // visible one.
            r.Width = r.Height - margin;
            Point y = new Point(e.X - margin, e.Y - margin);
            int d = (y.Y - y.Y % (r.Height)) / r.Height + this.firstDownloadToDraw;

            // A left drag that begins on an already selected row, before any rubber band exists,
            // starts a move instead of a selection.
            if (this.isSomethingSelected && e.Button == MouseButtons.Left && this.selDraw.Size == Size.Empty &&
                y.Y % r.Height < r.Width && d < this.downloads.Count && this.downloads[d].selected)
            {
                this.moveIndex = d;
            }
            else if (this.moveIndex != -1)
            {
                // In the gap below a row, the insertion point is after that row.
                if (y.Y % r.Height >= r.Width)
                    d++;
                this.moveIndex = d;
            }
            else
            {
                if (e.Button != MouseButtons.Left)
                    this.moveIndex = -1;
                // Width and Height receive the current pointer; see the selection field.
                this.selection = new Rectangle(this.selection.Location.X, this.selection.Location.Y, e.X - margin, e.Y - margin);
                // Before the band is reapplied, its previous effect is undone. With ctrl the same
                // rows are toggled back, since toggling twice restores them; without ctrl every
                // row is cleared.
                if (this.selDraw.Size != Size.Empty)
                {
                    if (ctrl)
                    {
                        int ix = (selDraw.Y - selDraw.Y % r.Height) / r.Height + this.firstDownloadToDraw;
                        int ix2 = (selDraw.Bottom - selDraw.Bottom % r.Height) / r.Height + this.firstDownloadToDraw + 1;
                        if (this.selDraw.Y % r.Height >= r.Width)
                            ix++;
                        for (int i = ix < 0 ? 0 : ix; i < ix2 && i < this.downloads.Count; ++i)
                            this.downloads[i].selected = !this.downloads[i].selected;
                    }
                    else
                        foreach (downLink l in downloads)
                            l.selected = false;
                }

                // The band starts once the dragged area exceeds 9 square pixels, so slight jitter
                // during a click is ignored; after that it is updated on every move. It toggles
                // rows from the top row (or the next one if the top falls in a gap) through the
                // bottom row. Example: pitch 20 and a band from y 30 to 75 toggle rows 1 to 3.
                if (Math.Abs((selection.X - selection.Width) * (selection.Y - selection.Height)) > 9 || this.selDraw.Size != Size.Empty)
                {
                    this.selDraw = new Rectangle(Math.Min(this.selection.X, this.selection.Width), Math.Min(this.selection.Y, this.selection.Height), Math.Abs(this.selection.X - this.selection.Width), Math.Abs(this.selection.Y - this.selection.Height));
                    int ix = (selDraw.Y - selDraw.Y % r.Height) / r.Height + this.firstDownloadToDraw;
                    int ix2 = (selDraw.Bottom - selDraw.Bottom % r.Height) / r.Height + this.firstDownloadToDraw + 1;
                    if (this.selDraw.Y % r.Height >= r.Width)
                        ix++;
                    for (int i = ix < 0 ? 0 : ix; i < ix2 && i < this.downloads.Count; ++i)
                        this.downloads[i].selected = !this.downloads[i].selected;
                    // Something counts as selected when the band covers at least one existing row.
                    this.isSomethingSelected = Math.Min(ix2, this.downloads.Count) - Math.Max(ix, 0) > 0;
                    using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
                }
            }
            
        }

        /// <summary>
        /// Leaving drops the press anchor and the hover states, and finishes an active resize the
        /// same way a release would.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.selection.Location = Point.Empty;
            this.HoverResize = false;
            this.hoverDragResize = false;
            this.Cursor = Cursors.Default;
            if (resizing)
            {
                resizing = false;
                this.ComputeLogic();
                this.Refresh();
            }
        }

        /// <summary>
        /// Repainting the scroller while a button is down shows the pressed arrow, since
        /// PaintScrollerSection checks Control.MouseButtons. A press on the grip begins resizing. A
        /// press in the link section records the anchor, shifted by margin like the coordinates in
        /// the other handlers.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (this.hoverResize)
                using (Graphics screen = this.CreateGraphics()) this.PaintScrollerSection(screen);
            if (this.hoverDragResize)
            {
                this.resizing = true;
                this.Cursor = Cursors.VSplit;
            }
            else if (this.linkSection.Contains(e.Location))
                this.selection = new Rectangle(e.X - margin, e.Y - margin, 0, 0);
        }

        /// <summary>
        /// Release ends a resize and shows a context menu for the right button. When neither a band
        /// nor a move happened, it applies click selection. It then completes any pending move and
        /// clears the drag state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.resizing)
            {
                this.resizing = false;
                this.ComputeLogic();
                this.Refresh();
                this.Cursor = Cursors.Default;
            }
            if (e.Button == MouseButtons.Right)
                (this.isSomethingSelected ? this.selected : this.unselected).Show(Cursor.Position);
            else if (e.Button != MouseButtons.Middle)
            {
                if (this.linkSection.Contains(e.Location) && this.selDraw.Size == Size.Empty && moveIndex == -1)
                {
                    Point p = new Point(e.X - margin, e.Y - margin);
                    Size h = TextRenderer.MeasureText("A", this.Font);
                    h.Height = Math.Max(h.Height, 17) + margin;
                    h.Width = h.Height - margin;
                    List<int> inv = new List<int>();
                    // ip is the clicked row, or Count when the click lands in a gap, which selects
                    // nothing. fd becomes the first previously selected row and anchors a shift
                    // range. inv collects the old selected rows relative to the viewport so that
                    // only those are invalidated.
                    int ip = p.Y % h.Height < h.Width ? (p.Y - p.Y % h.Height) / h.Height + this.firstDownloadToDraw : this.downloads.Count;
                    int fd = -1;
                    for (int i = 0; i < this.downloads.Count; ++i)
                    {
                        if (this.downloads[i].selected)
                        {
                            if (fd == -1)
                                fd = i;
                            inv.Add(i - this.firstDownloadToDraw);
                        }
                        // Without ctrl the old selection is cleared, so the toggle below always
                        // selects the clicked row; with ctrl the toggle adds or removes it.
                        if (!ctrl)
                            this.downloads[i].selected = false;
                    }
                    this.isSomethingSelected = false;
                    bool ranged = false;
                    if (ip < this.downloads.Count)
                    {
                        if (fd != -1 && shift)
                        {
                            // Shift with an existing selection selects every row between the
                            // anchor and the clicked row, inclusive, in either direction.
                            for (int i = Math.Min(fd, ip); i <= Math.Max(fd, ip); ++i)
                                this.downloads[i].selected = true;
                            using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
                            ranged = true;
                        }
                        else
                        {
                            this.downloads[ip].selected = !this.downloads[ip].selected;
                            this.isSomethingSelected = true;
                        }
                    }
                    if (!ranged)
                    {
                        // Invalidates only the affected row strips; row i starts at y = 2 + pitch
                        // × i. Example: with pitch 20, row 2 is the strip from y 42, 21 px tall.
                        foreach (int i in inv)
                            this.Invalidate(new Rectangle(3, (2 + h.Height * i),
                                   this.linkSection.Width, h.Height+1));
                        this.Invalidate(new Rectangle(3, 2 + p.Y - p.Y % h.Height, this.linkSection.Width, h.Height+1));
                    }
                }
            }
            // Moves the selected rows. They are removed from the end backwards, and the target
            // index drops by one for each removed row before it, so it still points at the same
            // place in the shorter list. Reversing then restores their order. Example: A B C D E
            // with B and D selected and target 5 gives A C E B D.
            if (this.moveIndex != -1 && e.Button != MouseButtons.Middle)
            {
                int index = Math.Min(this.moveIndex, this.downloads.Count);

                List<downLink> mv = new List<downLink>();
                for (int i = this.downloads.Count - 1; i >= 0; --i) if (this.downloads[i].selected)
                    {
                        mv.Add(this.downloads[i]);
                        this.downloads.RemoveAt(i);
                        if (i < index)
                            index--;
                    }
                mv.Reverse();
                this.downloads.InsertRange(index, mv);

                this.moveIndex = -1;
            }
            // Clears both the anchor and the band, then repaints the rows and the info panel to
            // show the final selection.
            this.selection = this.selDraw = Rectangle.Empty;
            Graphics gr = this.CreateGraphics();
            this.PaintLinkSection(gr);
            this.PaintInfoSection(gr);
            gr.Dispose();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Focus is taken so keyboard handling works after a click. A left click inside the
            // scroller ellipse toggles the info panel with a 1500 ms slide; the first argument is
            // true when the panel is shown and should vanish.
            this.Focus();
            if (e.Button == MouseButtons.Left)
                if (this.scrollerSection.Contains(e.Location) && this.isInElipse(e.Location))
                    this.startAnimation(!this.isInfoHidden, 1500, this.CreateGraphics());
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Re-assigning the first visible row reruns its clamping for the new height before the
            // layout is recomputed.
            this.firstDownloadToDraw = this.fdtd;
            this.ComputeLogic();
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // Only text and file drops are accepted, and only as copies.
            if (drgevent.Data.GetDataPresent(DataFormats.StringFormat) || drgevent.Data.GetDataPresent(DataFormats.FileDrop))
                drgevent.Effect = DragDropEffects.Copy;
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // Drag coordinates arrive in screen space and are converted to client space. The
            // insertion index follows the same row-or-gap rule as a mouse move, so the marker
            // tracks the drag.
            Point p = this.PointToClient(new Point(drgevent.X - margin, drgevent.Y - margin));
            Size h = TextRenderer.MeasureText("A", this.Font);
            h.Height = Math.Max(h.Height, 17) + margin;
            h.Width = h.Height - margin;
            int ix = (p.Y - p.Y % h.Height) / h.Height + this.firstDownloadToDraw;
            if (p.Y % h.Height >= h.Width)
                ix++;
            this.moveIndex = ix;
            base.OnDragOver(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            this.moveIndex = -1;
            base.OnDragLeave(e);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // The insertion index is read before the marker is cleared; it is -1 when no marker
            // was shown.
            int ix = this.moveIndex;
            this.moveIndex = -1;
            last = drgevent;
            String s = "";
            // HTML clipboard-format data carries StartHTML and EndHTML offsets in its header, and
            // only the fragment between them is scanned for links.
            if (drgevent.Data.GetDataPresent(DataFormats.Html))
            {
                s = (string)drgevent.Data.GetData(DataFormats.Html);
                Match m = Regex.Match(s, "StartHTML\\:([0-9]*)(.)*EndHTML\\:([0-9]*)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                int hpos = int.Parse(m.Groups[1].Value), eh = int.Parse(m.Groups[3].Value);
                s = s.Substring(hpos, eh - hpos);
            }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Each dropped file contributes its whole text, joined with line breaks.
                s = "";
                foreach (string t in (string[])drgevent.Data.GetData(DataFormats.FileDrop))
                    s += "\r\n" + File.ReadAllText(t);
            }
            else if (drgevent.Data.GetDataPresent(DataFormats.StringFormat))
                s = (string)drgevent.Data.GetData(DataFormats.StringFormat);
            // Each string from Func.getLinks becomes a download, inserted one after another from the
            // drop position.
            foreach (string links in Func.getLinks(s))
            {
                Download dl = new Download(links, this);
                this.addDownload(ref dl, ix);
                ix++;
            }
            base.OnDragDrop(drgevent);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            // For each selected row: a complete one is opened with the shell, and if that throws,
            // for instance because the file no longer exists, the user is asked whether to stop
            // it. A stopped one triggers startSelectedDownload.
            foreach (downLink l in this.downloads)
            {
                if (l.selected)
                {
                    if (l.down.State == Download.Stato.Complete)
                    {
                        try
                        {
                            Process.Start(Settings.Default.downDir + l.down.Name);
                        }
                        catch
                        {
                            if(MessageBox.Show(Program.Lang["FileDeleted"].Replace("%d",l.down.BaseUrl),Program.Lang["FileDeleted"],MessageBoxButtons.YesNo,MessageBoxIcon.Asterisk)==DialogResult.Yes)
                                l.down.stopDownload();
                        }
                    }
                    else if (l.down.State == Download.Stato.Stopped)
                        this.startSelectedDownload();
                }
            }
            base.OnDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Scrolls one row per wheel notch of 120 units. Scrolling down gives a negative Delta
            // and so advances the first row. Example: Delta -240 moves two rows down.
            this.firstDownloadToDraw -= e.Delta / 120;
            base.OnMouseWheel(e);
        }

        public void loadLangs()
        {
            // Relabels menu items by position, so these indices must match the order in which the
            // constructor adds the items.
            Lang l = Program.Lang;
            this.selected.Items[0].Text = l["CopyLink"];
            this.selected.Items[1].Text = l["DeleteLink"];
            this.selected.Items[2].Text = l["Open"];
            this.selected.Items[3].Text = l["OpenDownloadFolder"];
            this.selected.Items[4].Text = l["DownloadStart"];
            this.selected.Items[5].Text = l["DownloadPause"];
            this.selected.Items[6].Text = l["DownloadStop"];
            this.selected.Items[7].Text = l["DownloadCheck"];
            this.unselected.Items[0].Text = l["PasteLink"];
            this.unselected.Items[1].Text = l["OpenDownloadFolder"];
            this.unselected.Items[2].Text = l["DownloadStart"];
        }

        public string[] GetInfoString()
        {
            // Returns three strings: the number of downloads Waiting or Downloading, the sum of
            // all speeds as formatted by Func.getByteFormat, and the total error count.
            long tot = 0;
            int counter = 0;
            int er = 0;
            foreach (downLink l in this.downloads)
            {
                if (l.down.State == Download.Stato.Waiting || l.down.State == Download.Stato.Downloading)
                    counter++;
                er += l.down.Error;
                tot += (long)l.down.Speed;
            }
            return new string[]{
                counter.ToString(),
                Func.getByteFormat(tot),
                er.ToString()
            };
        }

        private void anim(params object[] o)
        {
            // The animation runs in two calls. The first comes on a thread-pool thread through
            // BeginInvoke with four arguments and only marshals itself to the UI thread via
            // Invoke, passing the first three. The second call performs the slide there and keeps
            // the UI thread busy for the whole duration.
            if (o.Length == 4)
            {
                this.Invoke(new multiArgumentedHandler(this.anim), new object[] { new object[] { o[0], o[1], o[2] } });
                return;
            }
            // Marking the panel hidden makes the OnPaint call below skip the info section, so the
            // background snapshot holds only the border, links and scroller. The panel is drawn
            // from its own snapshot as it slides.
            this.isInfoHidden = true;

            Bitmap info = new Bitmap(this.infoSection.Width, this.infoSection.Height);
            Bitmap all = new Bitmap(this.Width, this.Height);

            this.PaintInfoSection(Graphics.FromImage(info), new Rectangle(Point.Empty, info.Size));

            bool vanish = (bool)o[0];

            Graphics gr = Graphics.FromImage(all);
            this.OnPaint(new PaintEventArgs(gr, new Rectangle(Point.Empty, this.Size)));

            int time = (int)o[1];

            int timez = 0;
            int origin = Environment.TickCount;
            double d = 0.0;
            // d follows a quarter sine from 0 to 1 over time milliseconds and is inverted when
            // vanishing; it is the open fraction of the panel. Example: time 1500 and 750 ms in
            // give d ≈ 0.707 when opening (0.293 when vanishing). With width 500 and infoWidth
            // 200, the scroller then sits at about 337 or 420.
            while (timez < time)
            {
                timez = Environment.TickCount - origin;
                if (timez > time)
                    timez = time;
                d = Math.Sin((timez * (Math.PI) / (time * 2)));
                if (vanish)
                    d = 1 - d;
                gr.SetClip(new Rectangle(this.scrollerSection.X - 63, this.scrollerSection.Y, this.Width, this.Height));
                this.scrollerSection.X = (int)((this.Width - 21) - d * Settings.Default.infoWidth);
                this.linkSection.Width = this.scrollerSection.X - 3;
                this.infoSection.X = this.scrollerSection.Right;
                gr.DrawImage(info, this.scrollerSection.Right, this.infoSection.Y, Settings.Default.infoWidth, this.infoSection.Height);

                // A white overlay whose opacity falls as d rises fades the panel in while it opens
                // and out while it closes.
                gr.FillRectangle(
                    new SolidBrush(Color.FromArgb(
                    (int)((1 - d) * 255), 
                    Color.White)), 
                    this.infoSection);

                this.PaintLinkSection(gr);
                this.PaintScrollerSection(gr);
                
                (o[2] as Graphics).DrawImage(all, 0, 0, this.Width, this.Height);
                    // Sleeps 0 to 29 ms between frames, derived from the elapsed time.
                    Thread.Sleep(timez % 30);
            }
            // The hidden flag then takes its final value, and the layout is recomputed from it,
            // replacing the rectangles shifted frame by frame.
            gr.ResetClip();
            this.isInfoHidden = vanish;
            this.ComputeLogic();
            this.Refresh();
        }
        private void startAnimation(bool p, int p2, Graphics graphics)
        {
            // The fourth null argument lets anim recognise its first, off-thread call. Every frame
            // is drawn on the Graphics passed in.
            multiArgumentedHandler d = new multiArgumentedHandler(this.anim);
            d.BeginInvoke(new object[] { p, p2, graphics, null }, null, null);
        }

        public void saveDownloadList(string file)
        {
            // Writes each download's BaseUrl on its own line, overwriting the file.
            string res = "";
            foreach (downLink l in this.downloads)
                res += l.down.BaseUrl + "\n";
            File.WriteAllText(file, res);
        }

        private void PaintLinkSection(Graphics gr)
        {
            // If the first row lies past the end, the setter clamps it. With a non-empty list the
            // clamped value always differs, so the setter repaints and this call stops. An empty
            // list continues and draws a blank area.
            if (this.firstDownloadToDraw >= this.downloads.Count)
            {
                this.firstDownloadToDraw = this.downloads.Count - 1;
                if (this.downloads.Count != 0)
                    return;
            }
            Size h = TextRenderer.MeasureText("A", this.Font);
            // Rows are drawn into an off-screen bitmap the size of the link section and blitted in
            // one call.
            Bitmap all = new Bitmap(this.linkSection.Width, this.linkSection.Height);
            Graphics gr2 = Graphics.FromImage(all);
            h.Height = Math.Max(h.Height, 17);
            int p = 0;
            // Vertical offset that centres the text in a row. Example: a 17 px row and a 13 px
            // font give 2.
            int off = (h.Height - this.fh) / 2;
            gr2.Clear(this.BackColor);
            Pen p2 = Pens.LightGray;
            // Enough rows to fill the section, cut to those remaining after the first visible row.
            int mvz = (int)Math.Ceiling((float)this.linkSection.Height / (float)h.Height); 
            foreach (downLink l in this.downloads.GetRange(this.firstDownloadToDraw, mvz > downloads.Count - firstDownloadToDraw ? downloads.Count - firstDownloadToDraw : mvz))
            {
                if (l.selected)
                    gr2.FillRectangle(new SolidBrush(Color.FromArgb(238, 249, 255)),
                        new Rectangle(0, p, (int)gr2.ClipBounds.Width - 1, h.Height));
                if (l.down.State == Download.Stato.Complete)
                    gr2.DrawImage(Resources.accept, 1, p + 1, 16, 16);
                else if (l.down.State == Download.Stato.Downloading)
                    gr2.DrawImage(Resources.download, 1, p + 1, 16, 16);
                else if (l.down.State == Download.Stato.Stopped)
                {
                    if (l.down.Validated)
                        gr2.DrawImage(Resources.link_ok, 1, p + 1, 16, 16);
                    else
                        gr2.DrawImage(Resources.stop, 1, p + 1, 16, 16);
                }
                else if (l.down.State == Download.Stato.Paused)
                {
                    gr2.DrawImage(Resources.pause, 1, p + 1, 16, 16);
                }
                else if (l.down.State == Download.Stato.Broken)
                {
                    gr2.DrawImage(Resources.link_broken, 1, p + 1, 16, 16);
                }
                else
                    gr2.DrawImage(Resources.wait, 1, p + 1, 16, 16);
                gr2.DrawString(l.down.BaseUrl, this.Font, Brushes.Black, 18, p + off);
                if (l.selected)
                    gr2.DrawRectangle(p2, 0, p, (int)gr2.ClipBounds.Width - 1, h.Height);
                p += h.Height + margin;
            }
            // A 50 px gradient followed by a 10 px white strip fades long URLs out at the right
            // edge.
            Rectangle inv = new Rectangle(this.linkSection.Width - 60, 0, 50, this.linkSection.Height);
            gr2.FillRectangle(new LinearGradientBrush(inv, Color.Transparent, Color.White, LinearGradientMode.Horizontal), inv);
            gr2.FillRectangle(Brushes.White, this.linkSection.Width - 10, 0, 10, this.linkSection.Height);
            // The insertion marker is a horizontal line at the top edge of row ind, with small
            // arrowheads at both ends; its y is pitch × ind − 1. Example: pitch 20 and ind 2 give
            // 39.
            if (this.moveIndex != -1 && moveIndex < this.downloads.Count)
            {
                int ind = moveIndex - this.firstDownloadToDraw;
                int wid = 3;
                if (wid % 2 == 0)
                    wid--;
                int odd = (h.Height + margin) * ind - (int)(wid * 0.5);
                gr2.DrawLine(Pens.Black, wid, odd, this.linkSection.Width - wid, odd);
                gr2.SmoothingMode = SmoothingMode.AntiAlias;
                gr2.FillPolygon(Brushes.Black, new Point[] { new Point(wid, odd), new Point(0, odd + wid), new Point(0, odd - wid) });
                gr2.FillPolygon(Brushes.Black, new Point[] { new Point(this.linkSection.Width - wid, odd), new Point(this.linkSection.Width, odd + wid), new Point(this.linkSection.Width, odd - wid) });
                gr2.SmoothingMode = SmoothingMode.Default;
            }
            if (selDraw.Size != Size.Empty)
            {
                // The rubber band is drawn translucent over the rows.
                gr2.FillRectangle(new Pen(Color.FromArgb(60, Color.Blue)).Brush, selDraw);
                gr2.DrawRectangle(Pens.Blue, selDraw);
            }
            gr.DrawImage(all, this.linkSection);
            gr2.Dispose();
            all.Dispose();
        }

        private void PaintScrollerSection(Graphics g)
        {
            // Draws the 20 px strip between the rows and the info panel into a bitmap. It contains
            // a separator at x 19 and the left part of an 80 px wide ellipse, filled white and
            // outlined by an arc of 2 × angle degrees centred on its leftmost point. The arrow
            // image and, when the panel is shown, the grip go on top.
            Bitmap all = new Bitmap(this.scrollerSection.Width, this.scrollerSection.Height);
            Graphics gr = Graphics.FromImage(all);

            gr.Clear(this.BackColor);
            gr.DrawLine(MDRenderer.downline, 19, 0, 19, this.scrollerSection.Height);

            gr.SmoothingMode = SmoothingMode.AntiAlias;
            gr.FillEllipse(Brushes.White, 0, 0, 80, this.Height);
            gr.DrawArc(MDRenderer.downline, 0, 0, 80, this.Height, 180 - angle, angle * 2);
            gr.SmoothingMode = SmoothingMode.None;

            Rectangle inv = new Rectangle(3, (this.Height - Resources.acsx.Height) / 2,
                Resources.acsx.Width, Resources.acsx.Height);

            // Each arrow has three images: pressed when a mouse button is down over the ellipse,
            // hovered, and normal. The hidden and shown states use separate sets.
            if (this.isInfoHidden)
            {
                if (Control.MouseButtons != MouseButtons.None && this.hoverResize)
                    gr.DrawImage(Resources.acsx, inv);
                else if (this.hoverResize)
                    gr.DrawImage(Resources.aosx, inv);
                else gr.DrawImage(Resources.asx, inv);
            }
            else
            {
                if (Control.MouseButtons != MouseButtons.None && this.hoverResize)
                    gr.DrawImage(Resources.acdx, inv);
                else if (this.hoverResize)
                    gr.DrawImage(Resources.aodx, inv);
                else gr.DrawImage(Resources.adx, inv);
                gr.DrawImage(this.hoverDragResize?
                    Resources.poac :
                    Resources.pnts, 
                    new Rectangle(
                    Resources.acsx.Width+4, 
                    (this.Height - Resources.poac.Height) / 2,
                    Resources.poac.Width, 
                    Resources.poac.Height));
            }

            g.DrawImage(all, this.scrollerSection);
            gr.Dispose();
            all.Dispose();
        }

        private void PaintInfoSection(Graphics g)
        {
            // Nothing is drawn while the panel is hidden; the animation draws the panel through
            // the overload that takes an explicit rectangle.
            if (this.isInfoHidden)
                return;
            this.PaintInfoSection(g, this.infoSection);
        }

        private void PaintInfoSection(Graphics g, Rectangle r)
        {
            // Summarises the selected rows. For several rows it shows the counts of complete and
            // broken rows and the average percentage, where complete and broken rows count as 100;
            // one complete row and one half-done row give 75. For a single row it shows its icon,
            // name, type, size and a labelled table of its properties.
            Bitmap all = new Bitmap(r.Width, r.Height);
            Graphics gr = Graphics.FromImage(all);
            gr.Clear(Color.White);
            Download show = null;
            int howmany = 0;
            int comp = 0;
            int compo = 0;
            int bad = 0;
            int error = 0;
            // An unfinished row's percentage is Downloaded × 100 / DownloadLength with integer
            // division, or 0 while the length is unknown. show ends as the last selected download
            // and is used only when exactly one row is selected.
            foreach (downLink l in this.downloads)
                if (l.selected)
                {
                    show = l.down;
                    if (l.down.State == Download.Stato.Complete)
                    {
                        compo += 100;
                        comp++;
                    }
                    else if (l.down.State == Download.Stato.Broken)
                    {
                        bad++;
                        compo += 100;
                    }
                    else
                        compo += (int)(l.down.DownloadLength == 0 ? 0 : (l.down.Downloaded * 100) / l.down.DownloadLength);
                    error += show.Error;
                    howmany++;
                }
            if (howmany != 0)
            {
                Lang l = Program.Lang;
                Font f = new Font("Courier", 8), bold = new Font("Courier", 10, FontStyle.Bold);
                StringFormat sf = new StringFormat();
                sf.Trimming = StringTrimming.EllipsisCharacter;
                if (howmany > 1)
                {
                    gr.DrawImage(MIME.mimeImages[(int)MIME.Kind.File], 16, 14, 70, 70);
                    gr.DrawImage(MIME.mimeImages[(int)MIME.Kind.File], 14, 12, 70, 70);
                    gr.DrawImage(MIME.mimeImages[(int)MIME.Kind.File], 12, 10, 70, 70);
                    Func.DrawFixedFileString(l["MultiFileSelected"].Replace("%d", howmany.ToString()),
                        new Rectangle(97, 20, this.infoSection.Width - 105, (int)(this.Font.Height * 1.3)),
                        gr, bold,
                        Brushes.Black);
                    string g2 = l["MultiFileInfo"].Replace("%a", comp.ToString()).Replace("%b", bad.ToString()).Replace("%c", (compo / howmany).ToString());
                    gr.DrawString(g2, f, Brushes.DarkGray,
                        new Rectangle(97, 43, this.infoSection.Width - 105, this.Font.Height), sf);
                    gr.DrawString(error.ToString() + " " + l["Errors"].ToLower(),
                        f, Brushes.DarkGray,
                        new Rectangle(97, 63, this.infoSection.Width - 105, this.Font.Height), sf);
                    
                }
                else
                {
                    gr.DrawImage(MIME.mimeImages[(int)show.Mime.Type], 12, 10, 70, 70);
                    Func.DrawFixedFileString(show.Name == "" ? "N/A" : show.Name,
                        new Rectangle(97, 20, this.infoSection.Width - 105, (int)(this.Font.Height * 1.3)),
                        gr, bold,
                        Brushes.Black);
                    gr.DrawString(show.Mime.Type.ToString(), f, Brushes.DarkGray,
                        new Rectangle(97, 43, this.infoSection.Width - 105, this.Font.Height), sf);
                    gr.DrawString(
                        show.DownloadLength == 0 ? "N/A" : Func.getByteFormat(show.DownloadLength),
                        f,
                        Brushes.DarkGray,
                        new Rectangle(97, 63, this.infoSection.Width - 105, this.Font.Height), sf);
                    string[] names = new string[]{
                        "URL",
                        l["LinkState"],
                        l["State"],
                        l["Progress"],
                        l["Speed"],
                        l["TimeLeft"],
                        l["ElapsedTime"],
                        l["Downloaded"],
                        l["Errors"]
                    };
                    // Labels are drawn first while the widest label width is tracked. Values then
                    // start 15 px right of it, one text line plus margin per row.
                    int mgx = 0;
                    int off = (int)gr.MeasureString("Ag", f).Height;
                    int y = 90;
                    foreach (string s in names)
                    {
                        SizeF sx = gr.MeasureString(s, f);
                        mgx = Math.Max((int)sx.Width, mgx);
                        gr.DrawString(s, f, Brushes.Black, 12, y);
                        y += off + margin;
                    }
                    y = 90;
                    Point inv = new Point(mgx + 15, y);
                    Size dim = new Size(this.infoSection.Width - inv.X - 8, off);
                    gr.DrawString(show.BaseUrl, f, Brushes.Black, new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    gr.DrawString(show.State == Download.Stato.Broken ?
                        l["NotValid"] :
                        (show.Validated ? l["Valid"] : l["NotChecked"]), f,
                        Brushes.Black, new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    gr.DrawString(show.getStateString(), f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    gr.DrawString(show.DownloadLength > 0 ? ((show.Downloaded*100)/show.DownloadLength).ToString()+"%" : "N/A", f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    gr.DrawString(Func.getByteFormat((long)show.Speed)+"/s", f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    // Remaining bytes divided by bytes per second; needs a known length, non-zero
                    // speed and a state other than Stopped.
                    gr.DrawString(show.Speed > 0 && show.DownloadLength > 0 && show.State != Download.Stato.Stopped ? Func.getSecondsFormat((int)((show.DownloadLength-show.Downloaded) / show.Speed)) : "N/A",
                        f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    // For complete, broken and stopped downloads StartTime is shown as is;
                    // otherwise the time since it is measured with TickCount. Both are
                    // milliseconds, hence the /1000.
                    gr.DrawString(Func.getSecondsFormat(
                        (show.State == Download.Stato.Complete ||
                        show.State == Download.Stato.Broken ||
                        show.State == Download.Stato.Stopped ?
                        show.StartTime :
                        Environment.TickCount - show.StartTime) / 1000), 
                        f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    gr.DrawString(Func.getByteFormat(show.Downloaded), f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                    gr.DrawString(show.Error.ToString(), f, Brushes.Black,
                        new Rectangle(inv, dim), sf);
                    inv.Y += off + margin;
                }
                f.Dispose();
                bold.Dispose();
            }
            gr.Dispose();
            g.DrawImage(all, r);
            all.Dispose();
        }

        private bool isInElipse(Point p)
        {
            // Hit test for the collapse ellipse. The point is moved into scroller coordinates, and
            // anything right of x 20 or within 20 px of the top or bottom is rejected. y is then
            // scaled so the ellipse, 80 wide and Height tall, becomes a circle of radius 40
            // centred at (40, 40). Example with height 150: local (10, 75) maps to (−30, 0),
            // inside; (0, 30) maps to (−40, −24), outside.
            p.X = p.X - this.scrollerSection.Location.X;
            p.Y = p.Y - this.scrollerSection.Location.Y;
            if (p.X > 20 || p.Y < 20 || p.Y > (this.Height - 20))
                return false;
            const float r = 40.0f;
            PointF a = new PointF(p.X - r,
                (p.Y * 80.0f / this.Height) - r);
            return (a.X * a.X) + (a.Y * a.Y) <= r * r;
        }

        private void ComputeLogic()
        {
            // Layout is skipped while the parent form is minimized, where the clamps below would
            // act on the minimized size.
            if (this.ParentForm != null && this.ParentForm.WindowState == FormWindowState.Minimized)
                return;
            // infoWidth is kept at most Width − 60 and at least 150, and the minimum wins in a
            // narrow control. Example: width 500 and infoWidth 200 put the panel at x 299 and the
            // scroller at 279, and the link section spans x 3 to 279.
            if (this.Width - 60 < Settings.Default.infoWidth)
                Settings.Default.infoWidth = this.Width - 60;
            if (Settings.Default.infoWidth<150)
                Settings.Default.infoWidth=  150;
            this.infoSection = new Rectangle(this.Width - 1 - Settings.Default.infoWidth, 1,
                Settings.Default.infoWidth, this.Height - 2);
            // With the panel hidden, the scroller sits at the right edge and the link section
            // widens to meet it.
            if (!this.isInfoHidden)
                this.scrollerSection = new Rectangle(this.infoSection.X - 20,
                    this.infoSection.Y, 20, this.infoSection.Height);
            else
                this.scrollerSection = new Rectangle(this.Width - 20,
                    this.infoSection.Y, 20, this.infoSection.Height);
            this.linkSection = new Rectangle(3, 2, this.scrollerSection.X - 3, this.Height - 4);

            // Func.toGrad converts radians to degrees for DrawArc. With height 150: 3200 + 150 × 70
            // = 13700, its root ≈ 117.05, l ≈ 0.342, angle ≈ 70°.
            double l = 40 / Math.Sqrt(3200 + this.Height * (this.Height - 80));
            angle = (float)(Math.Acos(l) * Func.toGrad);
        }

        public void addDownload(ref Download d)
        {
            addDownload(ref d, -1);
        }
        public void addDownload(ref Download d, int index)
        {
            // A URL already in the list is not added again: its new Download is disposed and the
            // call returns. An index outside the list, including -1, appends.
            foreach (downLink l in this.downloads)
                if (l.down.BaseUrl == d.BaseUrl)
                {
                    d.Dispose();
                    return;
                }
            // Completion and abort refresh the busy hosts and save the list again; state changes
            // repaint the rows unless the parent form is minimized.
            d.OnDownloadComplete += new argumentedHandler(d_OnDownloadComplete);
            d.OnDownloadAbort += new argumentedHandler(d_OnDownloadAbort);
            d.OnStateChange += delegate
            {
                if (this.ParentForm.WindowState != FormWindowState.Minimized)
                    using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
            };
            d.OnRedirect += new Download.RedirectHandler(d_OnRedirect);
            downLink ix = new downLink(ref d);
            if (index < 0 || index >= this.downloads.Count)
                this.downloads.Add(ix);
            else
                this.downloads.Insert(index, ix);
            using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
            // With checkOnAdd set, the new link is validated at once.
            if (Settings.Default.checkOnAdd)
                d.isValid(true);
        }

        private void d_OnRedirect(object sender, Download.RedirectEventArgs e)
        {
            // Redirects are always allowed; Start is set only when the redirect's host is not
            // listed in activeServers.
            e.AllowRedirect = true;
            e.Start = !this.activeServers.Contains(e.URL.Host);
        }

        private void openDownLink(object sender, EventArgs e)
        {
            // Opens each selected complete download with a non-empty name through the shell.
            foreach (downLink l in this.downloads)
                if (l.selected && l.down.State == Download.Stato.Complete && l.down.Name != "")
                {
                    Process.Start(Settings.Default.downDir + l.down.Name);
                }
        }

        public void moveUpSelected()
        {
            // Each selected row swaps with the one above it: a copy is inserted at i − 1 and the
            // original, now at i + 1, is removed. A selected top row stays put. Example: A B C
            // with B and C selected becomes B C A.
            for (int i = 1; i < this.downloads.Count; ++i)
                if (this.downloads[i].selected)
                {
                    this.downloads.Insert(i - 1, this.downloads[i]);
                    this.downloads.RemoveAt(i + 1);
                }
            using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
        }

        public void moveDownSelected()
        {
            // Works from the second-to-last row backwards, inserting at i + 2 and removing at i,
            // so a selected last row stays put. Example: A B C with A and B selected becomes C A
            // B.
            for (int i = this.downloads.Count - 2; i >= 0; --i)
                if (this.downloads[i].selected)
                {
                    this.downloads.Insert(i + 2, this.downloads[i]);
                    this.downloads.RemoveAt(i);
                }
            using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
        }

        public void moveToBottomSelected()
        {
            // c counts the rows already moved, which sit at the end. Each further selected row,
            // met from the back, is inserted before them, so the original order is kept. Example:
            // A B C D with B and D selected becomes A C B D.
            int c = 0;
            for (int i = this.downloads.Count - 1; i >= 0; --i)
                if (this.downloads[i].selected)
                {
                    this.downloads.Insert(this.downloads.Count - c, this.downloads[i]);
                    this.downloads.RemoveAt(i);
                    c++;
                }
            using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
        }

        public void moveToTopSelected()
        {
            // c is the next top slot. Each selected row met from the front is inserted there, and
            // its original, shifted to i + 1, is removed. Example: A B C D with B and D selected
            // becomes B D A C.
            int c = 0;
            for (int i = 0; i < this.downloads.Count; ++i)
                if (this.downloads[i].selected)
                {
                    this.downloads.Insert(c, this.downloads[i]);
                    this.downloads.RemoveAt(i + 1);
                    c++;
                }
            using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
        }

        public void copyDownloadToClipboard()
        {
            // Selected URLs are joined with line feeds, and Substring(1) drops the leading one.
            // With nothing selected the clipboard is left untouched.
            String lnk = "";
            for (int i = 0; i < this.downloads.Count; ++i)
                if (this.downloads[i].selected)
                    lnk += "\n" + this.downloads[i].down.BaseUrl;
            if (lnk != "")
                Clipboard.SetText(lnk.Substring(1));
        }

        public void deleteSelectedDownload()
        {
            // Rows are removed from the highest index down so earlier indices stay valid, and each
            // download is stopped before its row goes. With nothing selected, or when the optional
            // confirmation is declined, nothing changes.
            bool c = false;
            List<int> rem = new List<int>();
            for (int i = 0; i < this.downloads.Count; ++i)
                if (this.downloads[i].selected)
                {
                    rem.Add(i);
                    c = true;
                }
            if (!c)
                return;
            if (Settings.Default.askDelete)
                if (MessageBox.Show(
                    Program.Lang["deletingLink"].Replace("%d", rem.Count.ToString()),
                    Program.Lang["deletingLinkCaption"], 
                    MessageBoxButtons.YesNo) == DialogResult.No)
                    return;
            rem.Sort();
            rem.Reverse();
            foreach (int i in rem)
            {
                this.downloads[i].down.stopDownload();
                this.downloads.RemoveAt(i);
            }
            if (c)
                using (Graphics screen = this.CreateGraphics()) this.PaintLinkSection(screen);
        }

        public void startSelectedDownload()
        {
            // Selected downloads that are neither stopped nor complete are resumed. Stopped or
            // complete ones go through startDownloadAsync when their host is not busy, and a host
            // without multiple-download support is then marked busy. With nothing selected,
            // startDownloads runs instead.
            bool c = false;
            foreach (downLink l in this.downloads)
                if (l.selected)
                {
                    if (l.down.State != Download.Stato.Stopped && l.down.State != Download.Stato.Complete)
                        l.down.resumeDownload();
                    else if (!this.activeServers.Contains(l.down.Host))
                    {
                        l.down.startDownloadAsync();
                        if (!l.down.SupportsMultipleDownloads)
                            this.activeServers.Add(l.down.Host);
                    }
                    c = true;
                }
            if (c)
                return;
            this.startDownloads();
        }

        public void pauseSelectedDownload()
        {
            foreach (downLink l in this.downloads)
                if (l.selected)
                    l.down.pauseDownload();
        }

        public void stopSelectedDownload()
        {
            bool c = false;
            foreach (downLink l in this.downloads)
                if (l.selected)
                {
                    l.down.stopDownload();
                    c = true;
                }
            // With nothing selected, Stop applies to every download not in the Stopped state.
            if (c)
                return;
            foreach (downLink l in this.downloads)
                if (l.down.State != Download.Stato.Stopped)
                    l.down.stopDownload();
        }

        private void startDownloads()
        {
            // Stopped and paused links start in list order; a host that allows one download at a
            // time takes only the first of them in a pass.
            foreach (downLink l in downloads)
                if (l.down.State == Download.Stato.Stopped || l.down.State == Download.Stato.Paused)
                    if (!this.activeServers.Contains(l.down.Host))
                    {
                        if (!l.down.SupportsMultipleDownloads)
                            this.activeServers.Add(l.down.Host);
                        l.down.startDownloadAsync();
                    }
        }

        private void pasteLinkFromClipboard()
        {
            String text = "";
            // In HTML clipboard data the StartHTML and EndHTML offsets count UTF-8 bytes, so the
            // text is encoded and the fragment decoded from that byte range. Each link found is
            // appended through addDownload, which drops duplicates.
            if (Clipboard.GetData(DataFormats.Html) != null)
            {
                text = Clipboard.GetData(DataFormats.Html).ToString();
                Match m = Regex.Match(text, "StartHTML\\:([0-9]*)(.)*EndHTML\\:([0-9]*)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                int hpos = int.Parse(m.Groups[1].Value), eh = int.Parse(m.Groups[3].Value);
                text = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(text), hpos, eh - hpos);
            }
            else if (Clipboard.ContainsText())
                text = Clipboard.GetText();
            else
                return;
            foreach (string links in Func.getLinks(text))
            {
                Download dl = new Download(links, this);
                this.addDownload(ref dl);
            }
        }

        private void d_OnDownloadAbort(object sender)
        {
            // After an abort, the busy hosts are rebuilt and the whole list is saved as entries;
            // any exception here is discarded.
            try
            {
                this.checkServers();
                List<Func.DEntry> d = new List<Func.DEntry>();
                Func.DEntry y;
                foreach (downLink l in this.downloads)
                {
                    y = new Func.DEntry();
                    y.complete = l.down.State == Download.Stato.Complete;
                    y.pointer = l.down.Name;
                    y.tpointer = l.down.TempName;
                    y.url = l.down.BaseUrl;
                    d.Add(y);
                }
                Func.saveEntries(d.ToArray());
            }
            catch { }
        }

        private void d_OnDownloadComplete(object sender)
        {
            // Saves the list as on abort. If the main form asks to shut down when downloads end
            // and every row is complete or broken, it sets updateClosing and calls Func.ShutDown.
            // Otherwise startDownloads can pick up the next queued link now that its host may be
            // free.
            this.checkServers();
            List<Func.DEntry> d = new List<Func.DEntry>();
            Func.DEntry y;
            foreach (downLink l in this.downloads)
            {
                y = new Func.DEntry();
                y.complete = l.down.State == Download.Stato.Complete;
                y.pointer = l.down.Name;
                y.tpointer = l.down.TempName;
                y.url = l.down.BaseUrl;
                d.Add(y);
            }
            Func.saveEntries(d.ToArray());
            MegauploadDownloader main = (this.ParentForm as MegauploadDownloader);
            if (main.ShutDownOnDownloadEnd)
            {
                bool allDone = true;
                foreach (downLink l in this.downloads)
                    if (l.down.State != Download.Stato.Broken && l.down.State != Download.Stato.Complete)
                    {
                        allDone = false;
                        break;
                    }
                if (allDone)
                {
                    main.updateClosing = true;
                    Func.ShutDown();
                    return;
                }
            }
            this.startDownloads();
        }
        private void checkServers()
        {
            // Rebuilt from scratch so hosts whose downloads have ended are released. Only Waiting
            // or Downloading rows on hosts without multiple-download support count.
            this.activeServers.Clear();
            foreach (downLink l in this.downloads)
                if (l.down.State == Download.Stato.Waiting || l.down.State == Download.Stato.Downloading)
                    if (!this.activeServers.Contains(l.down.Host) && !l.down.SupportsMultipleDownloads)
                        this.activeServers.Add(l.down.Host);
        }

        public void checkLinks()
        {
            // Validates stopped rows: only the selected ones when something is selected, otherwise
            // all of them.
            if(this.isSomethingSelected)
            {
                foreach(downLink l in this.downloads)
                    if(l.down.State==Download.Stato.Stopped && l.selected)
                        l.down.isValid(true);
            }
            else
                foreach(downLink a in this.downloads)
                    if(a.down.State==Download.Stato.Stopped)
                        a.down.isValid(true);
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent always creates components, so on disposal this branch saves the
            // list, disposes every download, stores the panel width and saves the settings.
            if (disposing && (components != null))
            {
                components.Dispose();
                List<Func.DEntry> d = new List<Func.DEntry>();
                Func.DEntry y;
                foreach (downLink l in this.downloads)
                {
                    y = new Func.DEntry();
                    y.complete = l.down.State == Download.Stato.Complete;
                    y.pointer = l.down.Name;
                    y.tpointer = l.down.TempName;
                    y.url = l.down.BaseUrl;
                    d.Add(y);
                }
                Func.saveEntries(d.ToArray());
                // A download's Dispose clears its names and aborts its transfer, whose abort must not
                // save the list again over the names just saved.
                foreach (downLink l in this.downloads)
                {
                    l.down.OnDownloadAbort -= d_OnDownloadAbort;
                    l.down.Dispose();
                }
                // The width saved is the clamped one from the last layout.
                Settings.Default.infoWidth = this.infoSection.Width;
                Settings.Default.Save();
                this.downloads.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container whose presence lets Dispose run its saving code.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
