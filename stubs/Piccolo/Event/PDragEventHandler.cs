/*
 * Stand-in for Piccolo.NET's PDragEventHandler: added to a node, it receives the mouse events of
 * that node and its descendants that DoesAcceptEvent lets through. Its OnDrag moves the dragged
 * node by the pointer's travel; the other handlers do nothing until overridden. There is no
 * minimum drag distance, no end-of-drag callback and no auto-panning.
 */
using System.Windows.Forms;

namespace UMD.HCIL.Piccolo.Event
{
    public class PDragEventHandler
    {
        /// <summary>By default, only events with a mouse button held.</summary>
        public virtual bool DoesAcceptEvent(PInputEventArgs e)
        {
            return e.IsMouseEvent && e.Button != MouseButtons.None;
        }

        public virtual void OnMouseEnter(object sender, PInputEventArgs e)
        {
        }

        public virtual void OnMouseLeave(object sender, PInputEventArgs e)
        {
        }

        protected virtual void OnStartDrag(object sender, PInputEventArgs e)
        {
        }

        /// <summary>Moves the dragged node by the pointer's travel since the previous drag event.</summary>
        protected virtual void OnDrag(object sender, PInputEventArgs e)
        {
            e.PickedNode.OffsetBy(e.Delta.Width, e.Delta.Height);
        }

        /// <summary>Calls the method for the event's kind, if DoesAcceptEvent accepts it.</summary>
        internal void HandleEvent(object sender, PInputEventArgs e)
        {
            if (!DoesAcceptEvent(e)) return;
            switch (e.Type)
            {
                case PInputType.Enter: OnMouseEnter(sender, e); break;
                case PInputType.Leave: OnMouseLeave(sender, e); break;
                case PInputType.StartDrag: OnStartDrag(sender, e); break;
                case PInputType.Drag: OnDrag(sender, e); break;
            }
        }
    }
}
