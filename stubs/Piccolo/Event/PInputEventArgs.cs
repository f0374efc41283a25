/*
 * Stand-in for Piccolo.NET's input event arguments and handler delegate. Every event here comes
 * from the mouse: enter, leave, start-drag, drag and wheel. Position is in view coordinates (the
 * layers' coordinates, through the inverse of the camera's view transform). There are no keyboard
 * events and no coordinate conversions to other nodes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UMD.HCIL.Piccolo.Event
{
    public delegate void PInputEventHandler(object sender, PInputEventArgs e);

    internal enum PInputType
    {
        Enter,
        Leave,
        StartDrag,
        Drag,
        Wheel
    }

    public class PInputEventArgs : EventArgs
    {
        internal PInputEventArgs(PInputType type, PNode pickedNode, MouseButtons button, PointF position)
        {
            Type = type;
            PickedNode = pickedNode;
            Button = button;
            Position = position;
        }

        internal PInputType Type { get; }

        /// <summary>The pointer's travel since the previous drag event, in view coordinates.</summary>
        internal SizeF Delta { get; set; }

        /// <summary>Always true: this stand-in raises mouse events only.</summary>
        public bool IsMouseEvent
        {
            get { return true; }
        }

        public bool IsMouseEnterOrMouseLeave
        {
            get { return Type == PInputType.Enter || Type == PInputType.Leave; }
        }

        /// <summary>The mouse buttons held when the event happened.</summary>
        public MouseButtons Button { get; }

        /// <summary>The node under the pointer: the node entered or left, or the node being dragged.</summary>
        public PNode PickedNode { get; }

        public PointF Position { get; }

        /// <summary>For wheel events, the wheel's turn: 120 per notch, positive away from the user.</summary>
        public int WheelDelta { get; internal set; }

        /// <summary>Set by a handler to keep the event from the handlers after it.</summary>
        public bool Handled { get; set; }
    }
}
