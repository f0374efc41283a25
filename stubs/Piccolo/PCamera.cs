/*
 * Stand-in for Piccolo.NET's PCamera: it shows an ordered list of layers through a view transform
 * (a uniform scale and a translation) and raises MouseWheel for wheel events on its canvas. It is
 * not a node itself, so it cannot be placed in the scene or carry sticky children.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using UMD.HCIL.Piccolo.Event;

namespace UMD.HCIL.Piccolo
{
    public class PCamera
    {
        private readonly List<PLayer> layers = new List<PLayer>();
        // A view point (x, y) appears on the canvas at (x * scale + dx, y * scale + dy).
        private float scale = 1;
        private float dx;
        private float dy;

        internal PCamera(PCanvas canvas)
        {
            Canvas = canvas;
        }

        public PCanvas Canvas { get; }

        public event PInputEventHandler MouseWheel;

        /// <summary>Inserts a layer at index; layers are painted in list order, so index 0 is drawn lowest.</summary>
        public void AddLayer(int index, PLayer layer)
        {
            layers.Insert(index, layer);
        }

        /// <summary>The view's scale; setting it scales about the view origin.</summary>
        public float ViewScale
        {
            get { return scale; }
            set { ScaleViewBy(value / scale, 0, 0); }
        }

        /// <summary>Multiplies the view's scale by factor, keeping the view point (x, y) where it is on the canvas.</summary>
        public void ScaleViewBy(float factor, float x, float y)
        {
            dx += x * scale * (1 - factor);
            dy += y * scale * (1 - factor);
            scale *= factor;
        }

        /// <summary>Converts a canvas point to view coordinates (the inverse of the view transform).</summary>
        internal PointF ToView(PointF p)
        {
            return new PointF((p.X - dx) / scale, (p.Y - dy) / scale);
        }

        internal void Paint(Graphics g)
        {
            GraphicsState state = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TranslateTransform(dx, dy);
            g.ScaleTransform(scale, scale);
            foreach (PLayer layer in layers) layer.Paint(g);
            g.Restore(state);
        }

        /// <summary>The topmost node under a canvas point, searching the last layer first, or null.</summary>
        internal PNode Pick(PointF canvasPoint)
        {
            PointF p = ToView(canvasPoint);
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                PNode picked = layers[i].Pick(p);
                if (picked != null) return picked;
            }
            return null;
        }

        internal void OnMouseWheel(PInputEventArgs e)
        {
            if (MouseWheel != null) MouseWheel(this, e);
        }
    }
}
