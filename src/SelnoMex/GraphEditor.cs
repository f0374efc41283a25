/*
 * Piccolo canvas showing a chain of ten draggable ellipse nodes linked by line edges, with
 * mouse-wheel zoom about the pointer. Nodes sit on the canvas's default layer, and edges sit on a
 * second layer drawn beneath them. Each node's Tag is an ArrayList of its edges, and each edge's
 * Tag is an ArrayList of its two end nodes. While a node is dragged, the drag handler walks that
 * node's list and redraws each edge through UpdateEdge.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using UMD.HCIL.Piccolo;
using UMD.HCIL.Piccolo.Event;
using UMD.HCIL.Piccolo.Nodes;
using UMD.HCIL.Piccolo.Util;

namespace SelnoMex
{
	/// <summary>
	/// GraphEditor Example from Piccolo.net with small changes.
	/// </summary>
	public class GraphEditor : PCanvas
	{
		private static int DEFAULT_WIDTH = 500;
		private static int DEFAULT_HEIGHT = 350;

		/// <summary>
		/// A mousewheel zoomcontroller that zooms in about the mouse point
		/// </summary>
		public class MouseWheelZoomController
		{
			/// <summary>
			/// Public and static, so the limits apply to every controller; a MAX_SCALE of zero or
			/// less switches the upper limit off.
			/// </summary>
			public static float MIN_SCALE = .0001f;
			public static float MAX_SCALE = 2500;
		
			private PCamera camera;
			public MouseWheelZoomController(PCamera camera)
			{
				this.camera = camera;
				camera.MouseWheel += new PInputEventHandler(OnMouseWheel);
				camera.Canvas.ZoomEventHandler = null; // setting this to null disables the default scrollwheel/drag zooming of PCanvas	
			}
			public void OnMouseWheel(object o,PInputEventArgs ea)
			{
				float viewSc = camera.ViewScale;
				// Example: a wheel notch of 120 gives a factor of 1.12 and -120 gives 0.88, which
				// multiplies the current view scale.
				float delta = .001f * ea.WheelDelta;
				delta = 1+delta;
				float newSc = viewSc*delta;
				if(newSc < MIN_SCALE) camera.ViewScale = MIN_SCALE; //lower limit
				else if(MAX_SCALE>0 && newSc > MAX_SCALE) camera.ViewScale = MAX_SCALE; //upper limit
				else 
				{					
					PointF mp = ea.Position;
					camera.ScaleViewBy(delta,mp.X,mp.Y);
				}
			}
		}

		/// <summary>
		/// A drag controller that does that does the appropriate thing for the nodes and the edges
		/// </summary>
		class NodeDragHandler : PDragEventHandler
		{
			public override bool DoesAcceptEvent(PInputEventArgs e) 
			{
				// Mouse events count only with a button held, or as enter and leave events, so
				// hovering highlights a node without starting a drag.
				return e.IsMouseEvent && ((e.Button != MouseButtons.None) || e.IsMouseEnterOrMouseLeave);
			}
			public override void OnMouseEnter(object sender, PInputEventArgs e) 
			{
				
				base.OnMouseEnter(sender, e);
				// The color changes only when no button is held, so passing over nodes during a
				// drag does not recolor them.
				if (e.Button==MouseButtons.None)
				{
					e.PickedNode.Brush = Brushes.Red;
				} 

			}

			public override void OnMouseLeave(object sender, PInputEventArgs e) 
			{	
				
				base.OnMouseLeave(sender,e);

				if (e.Button==MouseButtons.None)
				{
					e.PickedNode.Brush = Brushes.White;
				} 
			}
		
			protected override void OnStartDrag(object sender, PInputEventArgs e) 
			{
				
				base.OnStartDrag(sender, e);
				// Marking the event handled keeps other listeners from acting on it, and
				// MoveToFront draws the dragged node above the other nodes.
				e.Handled = true;
				e.PickedNode.MoveToFront();
			}

			protected override void OnDrag(object sender, PInputEventArgs e) 
			{
				base.OnDrag(sender, e);
				// Assumes every node on the node layer has an ArrayList of edges as its Tag;
				// base.OnDrag has already moved the node, so the edges follow its new position.
				ArrayList o = (ArrayList) e.PickedNode.Tag;
				foreach (PPath p in o)
				{
					GraphEditor.UpdateEdge(p);
				}                
			}
		}

        /// <summary>
        /// Default constructor, widths and heights as defined above
        /// </summary>
        public GraphEditor() : this(DEFAULT_WIDTH, DEFAULT_HEIGHT)
		{
			
		}

		/// <summary>
		/// Updates the edge based on the current position of the two nodes on which the
		/// first child node is an arraylist of the parent nodes of the path
		/// </summary>
		/// <param name="edge"></param>
		public static void UpdateEdge(PPath edge) 
		{
			// Element 0 and element 1 are the two end nodes; the line runs between the centers of
			// their full bounds.
			ArrayList parents = (ArrayList)edge.Tag;
			PNode p1 = (PNode)parents[0];
			PNode p2 = (PNode)parents[1];
			PointF c1 = PUtil.CenterOfRectangle(p1.FullBounds);
			PointF c2 = PUtil.CenterOfRectangle(p2.FullBounds);
			// Reset clears the old geometry, so the path always holds a single line.
			edge.Reset();
			edge.AddLine(c1.X, c1.Y, c2.X, c2.Y);
		}

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Creates the graph with the given size
		/// </summary>
		public GraphEditor(int width, int height)
		{
			InitializeComponent();
			PLayer nl = Layer;			
			PLayer el = new PLayer();
			// The edge layer must be a child of the root before the camera can show it.
			Root.AddChild(el);
			
			// Index 0 places the edge layer first among the camera's layers, so edges are drawn
			// beneath the nodes.
			Camera.AddLayer(0, el);
			
			Size = new Size(width, height);
			int nc = 10;
			int ne = nc-1;
			
			//create nodes
			for (int i=0; i<nc; i++) 
			{
				// Node i sits at a tenth of the width and a twentieth of the height per step; for
				// a 500 by 350 client area, node 3 is at (150, 52.5), with each ellipse 20 by 15.
				float rx = (float)(ClientSize.Width*(.1*i));
				float ry = (float)(ClientSize.Height*(.05*i));
				PPath node = PPath.CreateEllipse(rx, ry, 20, 15);
				node.Tag = new ArrayList(); // curve slave
				nl.AddChild(node);
			}
			
			//create edges between nodes
			for (int i=0; i<ne; i++) 
			{
				int iFrom = i;
				int iTo = i+1;
				PNode from = nl[iFrom];
				PNode to = nl[iTo];
				PPath edge = new PPath();
				((ArrayList)from.Tag).Add(edge);
				((ArrayList)to.Tag).Add(edge);
				// Each edge is listed in both end nodes' Tags and holds both nodes in its own Tag,
				// so dragging either end updates it.
				edge.Tag = new ArrayList();
				((ArrayList)edge.Tag).Add(from);
				((ArrayList)edge.Tag).Add(to);
				el.AddChild(edge);
				UpdateEdge(edge);
			}

			// add listeners
            NodeDragHandler dragger = new NodeDragHandler();
            // The listener is attached to the node layer only, so edges cannot be dragged or
            // highlighted.
            nl.AddInputEventListener(dragger);
			// The controller is not stored; the camera's MouseWheel subscription holds the only
			// reference to it.
			MouseWheelZoomController zoomer = new MouseWheelZoomController(Camera);
		}


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e) 
		{			
			base.OnPaint(e);
			// The width and height minus one keep the one-pixel border inside the client area.
			e.Graphics.DrawRectangle(Pens.Black, 0, 0, ClientSize.Width-1, ClientSize.Height-1);
		}
	}
}
