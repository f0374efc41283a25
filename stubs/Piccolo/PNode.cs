/*
 * Stand-in for Piccolo.NET's PNode: a scene-graph node with ordered children, a Tag, a Brush, a
 * translation (offset) in its parent's coordinates, and drag handlers. It paints itself and then
 * its children, and picks the topmost node under a point. Nodes only translate: there is no
 * rotation or scaling per node, and no bounds caching or change events.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using UMD.HCIL.Piccolo.Event;

namespace UMD.HCIL.Piccolo
{
    public class PNode
    {
        private readonly List<PNode> children = new List<PNode>();
        private PointF offset;

        internal PNode Parent { get; private set; }

        /// <summary>The handlers added with AddInputEventListener, in the order they were added.</summary>
        internal List<PDragEventHandler> Listeners { get; } = new List<PDragEventHandler>();

        public object Tag { get; set; }

        /// <summary>Fills the node's shape; null draws no fill.</summary>
        public Brush Brush { get; set; }

        /// <summary>The i-th child; later children are drawn above earlier ones.</summary>
        public PNode this[int index]
        {
            get { return children[index]; }
        }

        public void AddChild(PNode child)
        {
            child.Parent = this;
            children.Add(child);
        }

        /// <summary>Makes this node its parent's last child, so it is drawn above its siblings.</summary>
        public void MoveToFront()
        {
            if (Parent == null) return;
            Parent.children.Remove(this);
            Parent.children.Add(this);
        }

        public void AddInputEventListener(PDragEventHandler listener)
        {
            Listeners.Add(listener);
        }

        /// <summary>The bounds of this node and all its descendants, in its parent's coordinates.</summary>
        public RectangleF FullBounds
        {
            get
            {
                RectangleF bounds = Bounds;
                foreach (PNode child in children)
                {
                    RectangleF b = child.FullBounds;
                    if (b.Size.IsEmpty) continue;  // a child with nothing to show
                    bounds = bounds.Size.IsEmpty ? b : RectangleF.Union(bounds, b);
                }
                bounds.Offset(offset);
                return bounds;
            }
        }

        /// <summary>Moves the node by dx, dy in its parent's coordinates.</summary>
        internal void OffsetBy(float dx, float dy)
        {
            offset.X += dx;
            offset.Y += dy;
        }

        /// <summary>This node's own bounds, in its own coordinates; RectangleF.Empty for a plain node.</summary>
        protected virtual RectangleF Bounds
        {
            get { return RectangleF.Empty; }
        }

        /// <summary>Draws this node's own shape, in its own coordinates; a plain node draws nothing.</summary>
        protected virtual void PaintSelf(Graphics g)
        {
        }

        /// <summary>Whether the point, in this node's coordinates, is on its own shape.</summary>
        protected virtual bool HitTest(PointF p)
        {
            return false;
        }

        /// <summary>Paints this node and then its children, with g in the parent's coordinates.</summary>
        internal void Paint(Graphics g)
        {
            GraphicsState state = g.Save();
            g.TranslateTransform(offset.X, offset.Y);
            PaintSelf(g);
            foreach (PNode child in children) child.Paint(g);
            g.Restore(state);
        }

        /// <summary>The topmost node at p (in the parent's coordinates) among this node and its descendants, or null.</summary>
        internal PNode Pick(PointF p)
        {
            PointF local = new PointF(p.X - offset.X, p.Y - offset.Y);
            for (int i = children.Count - 1; i >= 0; i--)
            {
                PNode picked = children[i].Pick(local);
                if (picked != null) return picked;
            }
            return HitTest(local) ? this : null;
        }
    }
}
