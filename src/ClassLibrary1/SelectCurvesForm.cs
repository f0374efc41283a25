/*
 * Empty user control with only designer scaffolding. InitializeComponent creates the components
 * container and sets font-based scaling, and Dispose releases that container before the base
 * control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ClassLibrary1
{
	public class SelectCurvesForm : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public SelectCurvesForm()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
				/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Contained components are released only when disposing is true, that is, when Dispose
			// is called explicitly and not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
				#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
