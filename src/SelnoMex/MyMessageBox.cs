/*
 * The program's own message box: the text in a chosen colour on the black of the other forms,
 * and an OK button, with Cancel beside it where the caller asks for both. ShowBox blocks until
 * the user answers and returns "1" for OK, "2" for Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CustomMessageBox
{
    public class MyMessageBox : Form
    {
        private string _answer;

        private MyMessageBox(string text, Color color, bool withCancel)
        {
            _answer = withCancel ? "2" : "1";
            Text = "Lanravan HotWire";
            BackColor = SystemColors.ControlText;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 160);

            Label label = new Label();
            label.Text = text;
            label.ForeColor = color;
            label.Location = new Point(12, 12);
            label.Size = new Size(336, 100);
            Controls.Add(label);

            AcceptButton = AddButton("OK", "1", withCancel ? 192 : 273);
            if (withCancel)
                CancelButton = AddButton("Cancel", "2", 273);
        }

        private Button AddButton(string text, string answer, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.BackColor = SystemColors.Control;
            button.Location = new Point(left, 124);
            button.Size = new Size(75, 25);
            button.Click += (s, e) => { _answer = answer; Close(); };
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Shows the text with OK and Cancel.
        /// </summary>
        public static string ShowBox(string text, int r, int g, int b)
        {
            return ShowBox(7, text, r, g, b);
        }

        /// <summary>
        /// Type 7 shows OK and Cancel; every other type shows OK alone.
        /// </summary>
        public static string ShowBox(int type, string text, int r, int g, int b)
        {
            using (MyMessageBox box = new MyMessageBox(text, Color.FromArgb(r, g, b), type == 7))
            {
                box.ShowDialog();
                return box._answer;
            }
        }
    }
}
