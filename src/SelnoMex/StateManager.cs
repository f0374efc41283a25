/*
 * Shared holder for the CommDevice and for one reference each to the main FormHW, a FormR1 and the
 * FormServoTest, so forms can reach each other and the device. The device is fixed at
 * construction. Form references are set through AddFormReference overloads chosen by argument
 * type, and each call replaces the earlier reference of that type; references never set stay null.
 */
namespace SelnoMex
{
	/// <summary>
	/// This class is used to keep track of what state the form
	/// application is in.
	/// </summary>
	public class StateManager
	{
		/// <summary>
		/// Initializes a new instance of the StateManager class.
		/// </summary>
		public StateManager(CommDevice cd)
		{
			_comdev = cd;
		}

		public CommDevice GetCommDev()
		{
			return _comdev;
		}

        public void AddFormReference(FormHW frmhw)
        {
            this.formhw = frmhw;
        }

        public void AddFormReference(FormR1 frmr1)
        {
            this.formr1 = frmr1;
        }

        public void AddFormReference(SelnoMex.Servo.FormServoTest frmservo)
        {
            this.formservo = frmservo;
        }

        public FormHW GetFormReference()
        {
            return formhw;
        }

        /// <summary>
        /// Every code, listed or not, returns the same formr1, which is null if no FormR1 was
        /// registered; an unlisted code only adds a debug line.
        /// </summary>
        public FormR1 GetFormReference(string devicetype)
        {
            switch (devicetype)
            {
                case "B1F0":
                    return formr1;
                case "B1R0":
                    return formr1;
                case "FXF0":
                    return formr1;
                case "FXR0":
                    return formr1;
                case "80TM":
                    return formr1;
                case "8STM":
                    return formr1;
                case "MSTM":
                    return formr1;
                case "M2TM":
                    return formr1;
                case "M3TM":
                    return formr1;
                case "M4TM":
                    return formr1;
                case "QSTM":
                    return formr1;
                case "RPTM":
                    return formr1;
                case "SPTM":
                    return formr1;
                case "8XTM":
                    return formr1;
                case "8YTM":
                    return formr1;
                case "R2TM":
                    return formr1;
                case "82TM":
                    return formr1;
                case "25S2":
                    return formr1;
                case "25S3":
                    return formr1;
                default:
                    System.Diagnostics.Debug.WriteLine("Controller Not Identified");
                    return formr1;
            }
        }

		private CommDevice _comdev;
        private FormHW formhw;
        private FormR1 formr1;
        private SelnoMex.Servo.FormServoTest formservo;

	}
}
