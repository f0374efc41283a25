/*
 * The settings form of a connected ESC, built on the StateManager that holds the adapter. It
 * registers itself there, shows which controller is connected (its bootloader string), and when
 * it closes it brings the main window back. Form2, FormFX and FormMR are the same form for the
 * other controller families; only the family in the title differs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SelnoMex
{
    public class FormR1 : Form
    {
        private StateManager _statemgr;

        public FormR1(StateManager sm) : this(sm, "R1")
        {
        }

        protected FormR1(StateManager sm, string family)
        {
            _statemgr = sm;
            Text = "Lanravan " + family + " Settings";
            BackColor = SystemColors.ControlText;
            ClientSize = new Size(360, 100);

            Label label = new Label();
            label.Name = "labelController";
            label.AutoSize = true;
            label.ForeColor = SystemColors.ButtonHighlight;
            label.Location = new Point(12, 12);
            label.Text = "Connected controller: " + sm.GetCommDev().GetBootloaderVersion();
            Controls.Add(label);

            _statemgr.AddFormReference(this);
            FormClosed += (s, e) => _statemgr.GetFormReference().TurnOnTimerToLookForESC();
        }
    }

    public class Form2 : FormR1
    {
        public Form2(StateManager sm) : base(sm, "B1")
        {
        }
    }

    public class FormFX : FormR1
    {
        public FormFX(StateManager sm) : base(sm, "FX")
        {
        }
    }

    public class FormMR : FormR1
    {
        public FormMR(StateManager sm) : base(sm, "Mini Rage")
        {
        }
    }
}
