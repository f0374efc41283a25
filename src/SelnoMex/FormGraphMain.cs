/*
 * The Data Logs window: hosts the GraphEditor canvas, and brings the main window back through
 * the StateManager when it closes.
 */
using System.Windows.Forms;

namespace SelnoMex
{
    public class FormGraphMain : Form
    {
        public FormGraphMain(StateManager sm)
        {
            Text = "Lanravan HotWire Data Logs";
            GraphEditor editor = new GraphEditor();
            ClientSize = editor.Size;
            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
            FormClosed += (s, e) => sm.GetFormReference().TurnOnTimerToLookForESC();
        }
    }
}
