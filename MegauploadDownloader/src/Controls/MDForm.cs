/*
 * Draws a borderless window with its own title bar and border, and adds a tray icon, edge resizing
 * and an optional clipboard-viewer hook. The constructor reads title bar colours from a bitmap
 * into barra, which OnPaintBackground uses on each paint and on each resize. WndProc answers hit
 * tests so the edges resize and the rest of the window drags, and passes clipboard messages along
 * the viewer chain whose next window nextListener holds, raising ClipboardDraw on each change. The
 * Text and Icon setters copy their values to the tray icon, and TrayOnly makes minimizing hide the
 * window to the tray.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Megaupload_Downloader.Properties;

namespace Megaupload_Downloader.Controls {
	public class MDForm : Form {
		private void InitializeComponent() {
			this.text = new System.Windows.Forms.Label();
			this.upperIcons1 = new Megaupload_Downloader.UpperIcons();
			this.SuspendLayout();
			// 
			// text
			// 
			this.text.AutoSize = true;
			this.text.BackColor = System.Drawing.Color.Transparent;
			this.text.Location = new System.Drawing.Point(25, 6);
			this.text.Name = "text";
			this.text.Size = new System.Drawing.Size(0, 13);
			this.text.TabIndex = 0;
			// 
			// upperIcons1
			// 
			this.upperIcons1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.upperIcons1.BackColor = System.Drawing.Color.Transparent;
			this.upperIcons1.Location = new System.Drawing.Point(563, 6);
			this.upperIcons1.MaximumSize = new System.Drawing.Size(50, 10);
			this.upperIcons1.MinimumSize = new System.Drawing.Size(50, 10);
			this.upperIcons1.Name = "upperIcons1";
			this.upperIcons1.Size = new System.Drawing.Size(50, 10);
			this.upperIcons1.TabIndex = 1;
			// 
			// MDForm
			// 
			this.ClientSize = new System.Drawing.Size(619, 227);
			this.Controls.Add(this.upperIcons1);
			this.Controls.Add(this.text);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MDForm";
			this.Padding = new System.Windows.Forms.Padding(3, 26, 3, 3);
			this.Text = "MDForm";
			this.TransparencyKey = System.Drawing.Color.Violet;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		protected override void Dispose(bool disposing) {
			this.tray.Dispose();

			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components;
		private Label text;
		private UpperIcons upperIcons1;
	    

		/// <summary>
		/// Holds one colour per title bar row 0–25, taken from pixel column 0 of the atd resource
		/// bitmap.
		/// </summary>
		Color[] barra = new Color[26];
		static public readonly Pen borderPen = new Pen(Color.FromArgb(255, 68, 154, 255), 1); 
		private bool resize = true;
		private Icon smallIcon;
		private bool useSmallIcon;
		private bool trayOnly;
		private bool clipListener;
		private IntPtr nextListener;
        NotifyIcon tray; 

		/// <summary>
		/// CS_DROPSHADOW and WS_MINIMIZEBOX share the value 0x20000 but go into different fields:
		/// ClassStyle and Style.
		/// </summary>
		private const int CS_DBLCLKS = 0x8;
		private const int CS_DROPSHADOW = 0x20000;
		private const int WS_MINIMIZEBOX = 0x20000;
				
		public MDForm() {
			this.tray = new NotifyIcon();
			this.tray.DoubleClick += delegate {
				if(!this.Visible) this.Show();
				
				if(!this.Focused) this.Activate();
				
				// Toggles the state, so one double-click restores a minimized window and the next
				// minimizes it again.
				this.WindowState = this.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : FormWindowState.Minimized;
			};

			// The empty handler keeps clipboardDraw non-null, so OnClipboardDraw can invoke it
			// without a check.
			ClipboardDraw += delegate { };

			tray.ContextMenuStrip = new ContextMenuStrip();
			tray.ContextMenuStrip.Items.Add(Program.Lang["Exit"], null, delegate { Close(); });
	        
			TrayOnly = false;
			ClipboardListener = false;

			for(int i = 0; i < 26; i++) barra[i] = Resources.atd.GetPixel(0, i);
			
			this.BackColor = Color.FromArgb(224, 244, 255);      
			InitializeComponent();

			// Keeps a maximized borderless window within the primary screen's working area instead
			// of the whole screen.
			this.MaximizedBounds = Screen.PrimaryScreen.WorkingArea;
		}

		private EventHandler clipboardDraw;
		public event EventHandler ClipboardDraw {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				clipboardDraw += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				clipboardDraw -= value;
			}
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				if((cp.ClassStyle & CS_DBLCLKS) == 0) cp.ClassStyle |= CS_DBLCLKS;
				// Major*10+Minor turns version 5.1 into 51 and 6.0 into 60, so the drop shadow is
				// requested from 5.1 up.
				if(Environment.OSVersion.Version.Major * 10 + Environment.OSVersion.Version.Minor >= 51 && (cp.ClassStyle & CS_DROPSHADOW) == 0) cp.ClassStyle |= CS_DROPSHADOW;
				if((cp.Style & WS_MINIMIZEBOX) == 0) cp.Style |= WS_MINIMIZEBOX;
				return cp;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e) {            
			// Violet equals TransparencyKey, so any part of the top 26 rows left unpainted shows
			// through, which cuts the top corners.
			e.Graphics.FillRectangle(Brushes.Violet, 0, 0, this.Width, 26);
			using(SolidBrush back = new SolidBrush(BackColor)) e.Graphics.FillRectangle(back, 0, 2, this.Width-1, this.Height-3);
			// Paints title bar rows 3–25 one line each, using the matching barra colour.
			for(int f = 3; f < 26; f++) using(Pen line = new Pen(barra[f])) e.Graphics.DrawLine(line, 0, f, this.Width, f);
			e.Graphics.DrawRectangle(borderPen, 0, 2, this.Width - 1, this.Height - 3);
			// Rows 0–2 start 3, 2 and 1 pixels in, leaving the violet corner notches that the
			// diagonal border lines below outline.
			using(Pen line = new Pen(barra[0])) e.Graphics.DrawLine(line, 3, 0, this.Width-3, 0);
			using(Pen line = new Pen(barra[1])) e.Graphics.DrawLine(line, 2, 1, this.Width - 2, 1);
			using(Pen line = new Pen(barra[1])) e.Graphics.DrawLine(line, 1, 2, this.Width - 1, 2);
			e.Graphics.DrawLine(borderPen, 0, 2, 2, 0);
			e.Graphics.DrawLine(borderPen, this.Width - 3, 0, this.Width - 1, 2);
			if(ShowIcon) e.Graphics.DrawIcon(this.useSmallIcon ? smallIcon : Icon, new Rectangle(5, 5, 16, 16));
		}

		protected override void WndProc(ref Message m) {
			switch((WndConstants.WindowsMessages)m.Msg) {
				case WndConstants.WindowsMessages.WM_NCHITTEST: {
					//Normal any, esquerda supes, dreta supes, esquerda baix, dreta baix, esquerda, dreta, sotamunt, amunt
					//2, 13, 14, 16, 17, 10, 11, 15, 12
					if(!Resizable) {
						// Value 2 means caption, so the whole window drags and never resizes.
						m.Result = new IntPtr(2);
						return;
					}
					System.Drawing.Point cursor = PointToClient(System.Windows.Forms.Cursor.Position);
					// The edge bands are about 3 pixels wide; with Width 619, an X above 615
					// counts as the right edge.
					if(cursor.X < 3) {
						if(cursor.Y < 3) {
							m.Result = new IntPtr(13);
							return;
						}
						else {
							if(cursor.Y > this.Height - 4) {
								m.Result = new IntPtr(16);
								return;
							}
							m.Result = new IntPtr(10);
							return;
						}
					}
					else if(cursor.X > this.Width - 4) {
						if(cursor.Y < 3) {
							m.Result = new IntPtr(14);
							return;
						}
						else {
							if(cursor.Y > this.Height - 4) {
								m.Result = new IntPtr(17);
								return;
							}
							m.Result = new IntPtr(11);
							return;
						}
					}
					if(cursor.Y < 3) {
						m.Result = new IntPtr(12);
						return;
					}
					if(cursor.Y > this.Height - 4) {
						m.Result = new IntPtr(15);
						return;
					}
					m.Result = new IntPtr(2);
					return;
				}
				case WndConstants.WindowsMessages.WM_DRAWCLIPBOARD: {
					// The event's sender is the clipboard data object, not the form.
					OnClipboardDraw(new EventArgs());
					User32.SendMessage(nextListener, (WndConstants.WindowsMessages)m.Msg, m.WParam, m.LParam);
					break;
				}
				case WndConstants.WindowsMessages.WM_CHANGECBCHAIN: {
					// When the removed window is our successor, the new successor in LParam takes
					// its place; otherwise the message travels on down the chain.
					if(m.WParam == nextListener) {
						nextListener = m.LParam;
						break;
					}
					User32.SendMessage(nextListener, (WndConstants.WindowsMessages)m.Msg, m.WParam, m.LParam);
					break;
				}
				case WndConstants.WindowsMessages.MUD_SHOWWINDOW: {
					this.Show();
					// Restores a minimized window, since Show alone leaves it minimized.
					if(this.WindowState == FormWindowState.Minimized) this.WindowState = FormWindowState.Normal;
					this.Activate();
					break;

				}
				default: {
					base.WndProc(ref m);
					break;
				}
			}
		}

		protected virtual void OnClipboardDraw(EventArgs e) {
			this.clipboardDraw(Clipboard.GetDataObject(), e);
		}

		public override string Text {
			get { return base.Text; }
			set { this.tray.Text = this.text.Text = base.Text = value; }
		}
		public new Icon Icon {
			get { return base.Icon; }
			set { base.Icon = tray.Icon = value; }
		}

		public virtual Icon SmallIcon {
			get { return smallIcon; }
			set {
				this.smallIcon = value;
				if(value == null) {
					this.useSmallIcon = false;
					this.tray.Icon = Icon;
				}
				else {
					this.useSmallIcon = true;
					this.tray.Icon = value;
				}
			}
		}
		public bool UseSmallIcon {
			get { return useSmallIcon; }
			set { useSmallIcon = value; }
		}
		public NotifyIcon TrayIcon {
			get { return tray; }
			set {
				if(value == null) throw new NullReferenceException("This field cannot be null");
				tray = value;
				if(TrayOnly) if(!tray.Visible) tray.Visible = true;
			}
		}
		public bool Resizable {
			get { return resize; }
			set { resize = value; }
		}

		public bool ClipboardListener {
			get { return clipListener; }
			set {
				// Returning early prevents a second registration, which would overwrite
				// nextListener and break the chain.
				if(value == clipListener) return;
				if(value) {
					// SetClipboardViewer returns the previous first viewer, which becomes the
					// window this form forwards to.
					nextListener = User32.SetClipboardViewer(this.Handle);
				}
				else {
					// Removes this window and links its successor in, so the chain stays whole.
					User32.ChangeClipboardChain(this.Handle, nextListener);
					nextListener = IntPtr.Zero;
				}
				clipListener = value;
			}
		}

		public bool TrayOnly {
			get { return trayOnly; }
			set {
				// Setting false leaves the tray icon visible.
				if(value) tray.Visible = true;
				trayOnly = value;
			}
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			if(this.WindowState == FormWindowState.Minimized && TrayOnly) {
				// Hiding removes the minimized window from the taskbar, so only the tray icon
				// remains.
				this.Hide();
				this.TrayIcon.Visible = true;
			}
			// Repaints the custom frame immediately at the new size.
			using(Graphics g = this.CreateGraphics()) this.OnPaintBackground(new PaintEventArgs(g, this.Bounds));
		}

		protected override void OnLoad(EventArgs e) {
			// Puts the icon strip 62 pixels in from the right edge once the final width is known.
			this.upperIcons1.Location = new Point(this.Width - 62, 8);

			base.OnLoad(e);
		}
	}
}
