/*
 * Stand-in for Piccolo.NET's PPath: a node whose shape is a GDI+ path, filled with its Brush
 * (white unless changed) and outlined with a one-pixel black pen. A point is on it when it lies
 * inside the filled area, so a path of bare lines cannot be picked. There is no pen choice and no
 * shape other than ellipses and lines.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace UMD.HCIL.Piccolo.Nodes
{
    public class PPath : PNode
    {
        private readonly GraphicsPath path = new GraphicsPath();

        public PPath()
        {
            Brush = Brushes.White;
        }

        public static PPath CreateEllipse(float x, float y, float width, float height)
        {
            PPath result = new PPath();
            result.path.AddEllipse(x, y, width, height);
            return result;
        }

        /// <summary>Removes all lines and shapes from the path.</summary>
        public void Reset()
        {
            path.Reset();
        }

        public void AddLine(float x1, float y1, float x2, float y2)
        {
            path.AddLine(x1, y1, x2, y2);
        }

        protected override RectangleF Bounds
        {
            get { return path.PointCount == 0 ? RectangleF.Empty : path.GetBounds(); }
        }

        protected override void PaintSelf(Graphics g)
        {
            if (path.PointCount == 0) return;
            if (Brush != null) g.FillPath(Brush, path);
            g.DrawPath(Pens.Black, path);
        }

        protected override bool HitTest(PointF p)
        {
            return path.PointCount > 0 && path.IsVisible(p);
        }
    }
}
