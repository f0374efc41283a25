/*
 * Stand-in for Piccolo.NET's PCanvas: a Windows Forms control holding a root node, a default layer
 * and a camera that shows it. It paints the camera's layers, and turns mouse input into Piccolo
 * events: enter and leave as the topmost node under the pointer changes, start-drag on a button
 * press over a node and drag on each move while the button is held, sent to the drag handlers of
 * that node and its ancestors; wheel turns go to the camera's MouseWheel handlers. It has no
 * zooming or panning of its own, no keyboard events and no animation.
 */
using System.Drawing;
using System.Windows.Forms;
using UMD.HCIL.Piccolo.Event;

namespace UMD.HCIL.Piccolo
{
    public class PCanvas : Control
    {
        private PNode hovered;  // the node under the pointer, or null
        private PNode dragged;  // the node pressed on, until the button is released
        private Point last;     // the canvas point of the previous press or drag event

        public PCanvas()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            Root = new PNode();
            Layer = new PLayer();
            Root.AddChild(Layer);
            Camera = new PCamera(this);
            Camera.AddLayer(0, Layer);
        }

        public PNode Root { get; }

        /// <summary>The default layer, shown by Camera.</summary>
        public PLayer Layer { get; }

        public PCamera Camera { get; }

        /// <summary>Called on wheel turns after the camera's MouseWheel handlers; null, the default, does nothing.</summary>
        public PInputEventHandler ZoomEventHandler { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Camera.Paint(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();  // so that wheel turns come to this control
            last = e.Location;
            dragged = Camera.Pick(e.Location);
            if (dragged != null)
            {
                Send(new PInputEventArgs(PInputType.StartDrag, dragged, e.Button, Camera.ToView(e.Location)));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetHovered(Camera.Pick(e.Location), e.Button, e.Location);
            if (dragged != null && e.Button != MouseButtons.None)
            {
                PointF from = Camera.ToView(last);
                PointF to = Camera.ToView(e.Location);
                last = e.Location;
                PInputEventArgs args = new PInputEventArgs(PInputType.Drag, dragged, e.Button, to);
                args.Delta = new SizeF(to.X - from.X, to.Y - from.Y);
                Send(args);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragged = null;
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHovered(null, MouseButtons, PointToClient(MousePosition));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            PInputEventArgs args = new PInputEventArgs(PInputType.Wheel, Camera.Pick(e.Location), e.Button, Camera.ToView(e.Location));
            args.WheelDelta = e.Delta;
            Camera.OnMouseWheel(args);
            if (ZoomEventHandler != null) ZoomEventHandler(this, args);
            Invalidate();
        }

        /// <summary>Sends leave to the old hovered node and enter to the new one, if they differ.</summary>
        private void SetHovered(PNode node, MouseButtons button, Point location)
        {
            if (node == hovered) return;
            PointF position = Camera.ToView(location);
            if (hovered != null) Send(new PInputEventArgs(PInputType.Leave, hovered, button, position));
            hovered = node;
            if (hovered != null) Send(new PInputEventArgs(PInputType.Enter, hovered, button, position));
        }

        /// <summary>
        /// Offers the event to the drag handlers of its picked node, then of each ancestor in turn,
        /// until one marks it handled; then repaints.
        /// </summary>
        private void Send(PInputEventArgs e)
        {
            for (PNode node = e.PickedNode; node != null && !e.Handled; node = node.Parent)
            {
                foreach (PDragEventHandler listener in node.Listeners)
                {
                    listener.HandleEvent(node, e);
                    if (e.Handled) break;
                }
            }
            Invalidate();
        }
    }
}
