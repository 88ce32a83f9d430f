using System.Drawing;
using System.Windows.Forms;
namespace ZalviTo.WindowsForms
{
	/// <summary>
	/// Dragging/drawing class
	/// </summary>
	public class NLWinDraws
	{
		private Graphics		graphics;
		private Bitmap			memoryBitmap;
		private int				width, height;
		private bool			render_inited;
		private ViewPanel		myViewPanel;

		public event MouseEventHandler	OnMouseDown;
		public event MouseEventHandler	OnMouseUp;
		public event MouseEventHandler	OnMouseMove;
		public event MouseEventHandler	OnMouseClick;
		public event MouseEventHandler	OnMouseDoubleClick;

		public				bool	EnableDrawing=true;

		public NLWinDraws()
		{
			width	=0;
			height	=0;
		}

		/// <summary>
		/// This is where Canvas is rendered
		/// </summary>
		public ViewPanel	MyViewPanel
		{
			get	{ return myViewPanel; }
		}

		/// <summary>
		/// This is canvas
		/// </summary>
		public Graphics		Scene
		{
			get { return graphics; }
		}

		public bool			CanDrawing()
		{
			return graphics != null;
		}
		private void vp_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Each handler forwards only when a caller has subscribed.
			if (OnMouseDoubleClick == null) return;
			// pass event to caller
			OnMouseDoubleClick(sender, e);
		}

		private void vp_MouseClick(object sender, MouseEventArgs e)
		{
			if (OnMouseClick == null) return;
			// pass event to caller
			OnMouseClick(sender, e);
		}

		private void vp_MouseMove(object sender, MouseEventArgs e)
		{
			if (OnMouseMove == null) return;
			// pass event to caller
			OnMouseMove(sender, e);
		}

		private void vp_MouseUp(object sender, MouseEventArgs e)
		{
			if (OnMouseUp == null) return;
			// pass event to caller
			OnMouseUp(sender, e);
		}

		private void vp_MouseDown(object sender, MouseEventArgs e)
		{
			if (OnMouseDown == null) return;
			// pass event to caller
			OnMouseDown(sender, e);
		}

		public void CreateOnPanel(Panel fromPanel, Form form)
		{
			ViewPanel vp = new ViewPanel();
			vp.Width		= fromPanel.Width;
			vp.Height		= fromPanel.Height;
			vp.Anchor		= fromPanel.Anchor;
			vp.Location		= fromPanel.Location;

			vp.Paint	+= new PaintEventHandler(vp_Paint);

			vp.MouseDown += new MouseEventHandler(vp_MouseDown);
			vp.MouseUp += new MouseEventHandler(vp_MouseUp);
			vp.MouseMove += new MouseEventHandler(vp_MouseMove);
			vp.MouseClick += new MouseEventHandler(vp_MouseClick);
			vp.MouseDoubleClick += new MouseEventHandler(vp_MouseDoubleClick);

			// The new panel copies size, anchor and location from this one and takes its place;
			// the old panel is hidden, not removed.
			fromPanel.Visible = false; // hide dummy panel

			myViewPanel = vp; // save it
			form.Controls.Add(vp); // add new view panel to screen

			InitRendering();
			// Set only after the first buffer exists, so later InitRendering calls do nothing and
			// keep the current drawing.
			render_inited = true;
		}

		public void InitRendering()
		{
			// Initialise memory bitmaps
			if (render_inited) return;

			// The Graphics from CreateGraphics is only passed in; CreateDoubleBuffer never uses or
			// disposes it, so the buffer takes only the panel's current size.
			CreateDoubleBuffer(myViewPanel.CreateGraphics(),myViewPanel.Width,myViewPanel.Height);
		}


		public bool CreateDoubleBuffer(Graphics g, int width, int height)
		{
			// shouldn't happen, but destroy memory bitmap if already created
			if (memoryBitmap != null)
			{
				// Disposing before recreating keeps one bitmap alive per buffer; resizing means
				// calling this again with the new size.
				memoryBitmap.Dispose(); memoryBitmap = null;
			}

			// also shouldn't happen, dispose graphics (from bitmap), is already created
			// by double-buffer-creator
			if (graphics != null)
			{
				graphics.Dispose(); graphics = null;
			}

			// A zero width or height leaves no bitmap and no Scene, so CanDrawing returns false
			// and Render draws nothing.
			if (width == 0 || height == 0) return false;

			this.width	= width;
			this.height	= height;

			memoryBitmap		= new Bitmap(width,height);
			graphics			= Graphics.FromImage(memoryBitmap);
			return true;
		}

		public void Render(Graphics g)
		{
			// only draw to render window if bitmap memoryBitmap is where rendering should happen
			if (memoryBitmap != null)
			{
				// Copies pixel for pixel at the size stored when the buffer was made, e.g. a
				// 300x200 buffer fills only 300x200 even if the panel has grown.
				g.DrawImage(memoryBitmap, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// Clear rendering area with white
		/// </summary>
		public void SceneClear(Color col)
		{
			if (graphics == null) return;
			graphics.Clear(col);
		}

		public void SceneClear()
		{
			SceneClear(Color.White);
		}

		
		public void	Refresh()
		{
			// Requires CreateOnPanel to have run first, since the view panel is otherwise null.
			myViewPanel.Invalidate();
		}

		private void vp_Paint(object sender, PaintEventArgs e)
		{
			// With drawing off, the panel paints only its own background until EnableDrawing is
			// set and Refresh is called.
			if (!EnableDrawing) return;
			Render(e.Graphics);
		}
	}
}
