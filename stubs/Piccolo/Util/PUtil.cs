/*
 * Stand-in for Piccolo.NET's PUtil helpers: only the one SelnoMex calls.
 */
using System.Drawing;

namespace UMD.HCIL.Piccolo.Util
{
    public static class PUtil
    {
        public static PointF CenterOfRectangle(RectangleF r)
        {
            return new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
        }
    }
}
