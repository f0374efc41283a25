/*
 * Windows Forms test window for a HotWire USB device that sends one byte to a servo, reads one
 * back, shows the firmware version and reflashes the device. On load it registers with the
 * StateManager and reads the Jet OLE DB database for the newest version numbers and hex file
 * paths. It then applies a skin and reads the device version, and it closes the main form when
 * that version starts with 3. Update and Rollback both call UpdateHotWireToNewFirmware, which
 * takes hex records from GetFlash, erases, uploads and installs them, then waits for the device to
 * come back. Closing this form exits the whole process.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using System.Diagnostics;
using DMSoft;
using CustomMessageBox;
namespace SelnoMex.Servo
{
	public class FormServoTest : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelConnect;
		private System.Windows.Forms.Button buttonSendData;
		private System.Windows.Forms.Button buttonUpdate;
		private System.Windows.Forms.Button buttonRollback;
		private System.Windows.Forms.TextBox textBoxDataToSend;
		private System.Windows.Forms.TextBox textBoxDataReceived;
		private System.Windows.Forms.Button buttonGetData;
		private System.Windows.Forms.Label labelUpdateInfo;
/// <summary>
/// Required designer variable.
/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelExplainer;
		/// <summary>
		/// Only LookForHotWire sets this; it is true when exactly one device was found or a device
		/// already held answered.
		/// </summary>
		private bool hotWireConnected = false;
		public CommDevice _commDev;
		private CommDevice []devices;
		public StateManager _stateMgr;
		private FormHW frmhw;
		/// <summary>
		/// Holds the highest minor_version found in the Application table, not the version read
		/// from the device, and also seeds the comparison inside CheckDBForHotWireVersion.
		/// </summary>
		private int hotwireVersion = 0;
		/// <summary>
		/// Key of the last Hotwire table row read; a key of 2 or less selects the Gen2 fields and
		/// anything higher selects the Gen3 fields.
		/// </summary>
		private int updatekey = 1;
		/// <summary>
		/// Version numbers from the Hotwire table; after flashing, the device must report one of
		/// these two or the update counts as failed.
		/// </summary>
		private int newUSBversion;
		private int newBLEversion;
		/// <summary>
		/// Hex file sources from the Hotwire table's usbfirmware column, handed to
		/// HexRecord.CreateHexRecords by GetFlash; each stays null until CheckDBForHotWireVersion
		/// reads a row of that kind.
		/// </summary>
		private string _softwareToUpdateHotWireToGen2;
		private string _softwareToUpdateHotWireToGen3;
		/// <summary>
		/// True when the device version, written in decimal, begins with the digit 3.
		/// </summary>
		private bool isGen3 = false;
		/// <summary>
		/// Background thread that shows the progress message box while the flashing runs on the UI
		/// thread.
		/// </summary>
		private Thread trd4;
		private Thread trd5;
		private SkinCrafter SkinOb;
		private MyMessageBox msgBox;

        public FormServoTest()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

		public FormServoTest(CommDevice cd)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            _commDev = cd;
		}

		/// <summary>
		/// Load calls _stateMgr.AddFormReference, and only this overload sets _stateMgr, so the
		/// form is meant to be built from a StateManager that already holds the device.
		/// </summary>
		public FormServoTest(StateManager sm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_stateMgr = sm;
			_commDev = _stateMgr.GetCommDev();

			// Double buffering with all painting done in WM_PAINT draws the form off-screen first,
			// which avoids flicker once the skin is drawn.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

        private void FormServoTest_Load(object sender, System.EventArgs e)
        {
			try
			{
                // Closing the form in any way ends the process through FormServoTest_Closing,
                // including the Close at the end of an update.
                this.Closing += new System.ComponentModel.CancelEventHandler(this.FormServoTest_Closing);

				_stateMgr.AddFormReference(this);

				// If the database read throws, the catch below shows the database message, and the
				// skin and device version steps are skipped.
				hotwireVersion = CheckDBForHotWireVersion();
				LoadGUISkins();

				if (_commDev != null)
				{
					int deviceVersion = _commDev.USBGetVersion();
					Debug.Write("HotWire Version is ");
					Debug.WriteLine(deviceVersion);
					labelUpdateInfo.Text = "Current Firmware: " + deviceVersion;

					string hwVersionNumber = deviceVersion.ToString();
					// Example: version 312 becomes "312" and counts as Gen3, while 25 does not.
					// Closing the FormHW reference, which Program runs as the main form, ends the
					// application's message loop.
					if (hwVersionNumber.StartsWith("3"))
					{
						isGen3 = true;
                        int MessageType = 6; //Big message type
                        string msgText = MyMessageBox.ShowBox(MessageType, "Gen3 HotWire is incompatible!", 255, 0, 0);
						frmhw = _stateMgr.GetFormReference();
						_commDev = null;
						frmhw.Close();
					}
					else
					{
						isGen3 = false;
					}
				}

			}
			catch
			{
                int MessageType = 6;
                string temp = MyMessageBox.ShowBox(MessageType, "Unable to access Firmware in DB!", 255, 0, 0);
			}
        }

			private void FormServoTest_Closing(object sender,System.ComponentModel.CancelEventArgs e)
			{
				// Exit(0) ends the process with code 0 at once, so closing this window also ends
				// the main FormHW window.
				System.Environment.Exit(0);
			}


		public void LoadGUISkins()
		{
			// Read the skf file in the local path to change the calibration form and hotwire forms appearance.
			string sAppPath = System.Windows.Forms.Application.StartupPath;
			// The skin file is read from an skf folder beside the executable; this form loads
			// Mechanics.skf while Program loads hw.skf.
			string filename = sAppPath + @"\skf\Mechanics.skf";

			// Initialize SkinCrafter.
			SkinCrafter.Init();

			// Get a skin from pool.
			SkinOb = new SkinCrafter();
			// Initialize your license key.
			SkinOb.InitLicenKeys("Sample Licensee","","licensee@mail.example","YOUR-SKINCRAFTER-LICENSE-KEY");

			// Initialize decoration.
			SkinOb.InitDecoration(false);		

			// Load skin from file if required.
			SkinOb.LoadSkinFromFile(filename);

			// Apply the skin.
			SkinOb.ApplySkin();
			// The outer size is set after the skin is applied and replaces the 334 by 325 client
			// size from InitializeComponent.
			Height = 450;
			Width = 500;
		}

/// <summary>
/// Clean up any resources being used.
/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormServoTest));
            this.labelConnect = new System.Windows.Forms.Label();
            this.buttonSendData = new System.Windows.Forms.Button();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonRollback = new System.Windows.Forms.Button();
            this.textBoxDataToSend = new System.Windows.Forms.TextBox();
            this.textBoxDataReceived = new System.Windows.Forms.TextBox();
            this.buttonGetData = new System.Windows.Forms.Button();
            this.labelUpdateInfo = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelExplainer = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelConnect
            // 
            this.labelConnect.AutoSize = true;
            this.labelConnect.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.labelConnect.Location = new System.Drawing.Point(20, 276);
            this.labelConnect.Name = "labelConnect";
            this.labelConnect.Size = new System.Drawing.Size(0, 13);
            this.labelConnect.TabIndex = 0;
            // 
            // buttonSendData
            // 
            this.buttonSendData.Location = new System.Drawing.Point(12, 213);
            this.buttonSendData.Name = "buttonSendData";
            this.buttonSendData.Size = new System.Drawing.Size(75, 23);
            this.buttonSendData.TabIndex = 1;
            this.buttonSendData.Text = "Send Byte";
            this.buttonSendData.UseVisualStyleBackColor = true;
            this.buttonSendData.Click += new System.EventHandler(this.buttonSendData_Click);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(180, 293);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(131, 23);
            this.buttonUpdate.TabIndex = 3;
            this.buttonUpdate.Text = "Update HotWire";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // buttonRollback
            // 
            this.buttonRollback.Location = new System.Drawing.Point(12, 293);
            this.buttonRollback.Name = "buttonRollback";
            this.buttonRollback.Size = new System.Drawing.Size(139, 23);
            this.buttonRollback.TabIndex = 4;
            this.buttonRollback.Text = "Rollback HotWire";
            this.buttonRollback.UseVisualStyleBackColor = true;
            this.buttonRollback.Click += new System.EventHandler(this.buttonRollback_Click);
            // 
            // textBoxDataToSend
            // 
            this.textBoxDataToSend.Location = new System.Drawing.Point(12, 239);
            this.textBoxDataToSend.Multiline = true;
            this.textBoxDataToSend.Name = "textBoxDataToSend";
            this.textBoxDataToSend.Size = new System.Drawing.Size(139, 33);
            this.textBoxDataToSend.TabIndex = 5;
            // 
            // textBoxDataReceived
            // 
            this.textBoxDataReceived.Location = new System.Drawing.Point(180, 239);
            this.textBoxDataReceived.Multiline = true;
            this.textBoxDataReceived.Name = "textBoxDataReceived";
            this.textBoxDataReceived.Size = new System.Drawing.Size(131, 33);
            this.textBoxDataReceived.TabIndex = 6;
            // 
            // buttonGetData
            // 
            this.buttonGetData.Location = new System.Drawing.Point(180, 213);
            this.buttonGetData.Name = "buttonGetData";
            this.buttonGetData.Size = new System.Drawing.Size(75, 23);
            this.buttonGetData.TabIndex = 7;
            this.buttonGetData.Text = "Get Byte";
            this.buttonGetData.UseVisualStyleBackColor = true;
            this.buttonGetData.Click += new System.EventHandler(this.buttonGetData_Click);
            // 
            // labelUpdateInfo
            // 
            this.labelUpdateInfo.AutoSize = true;
            this.labelUpdateInfo.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.labelUpdateInfo.Location = new System.Drawing.Point(182, 277);
            this.labelUpdateInfo.Name = "labelUpdateInfo";
            this.labelUpdateInfo.Size = new System.Drawing.Size(138, 13);
            this.labelUpdateInfo.TabIndex = 8;
            this.labelUpdateInfo.Text = "Current Version Unavailable";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "label1";
            // 
            // labelExplainer
            // 
            this.labelExplainer.AutoSize = true;
            this.labelExplainer.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.labelExplainer.Location = new System.Drawing.Point(3, 4);
            this.labelExplainer.Name = "labelExplainer";
            this.labelExplainer.Size = new System.Drawing.Size(340, 208);
            this.labelExplainer.TabIndex = 10;
            this.labelExplainer.Text = resources.GetString("labelExplainer.Text");
            // 
            // FormServoTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.ClientSize = new System.Drawing.Size(334, 325);
            this.Controls.Add(this.labelExplainer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelUpdateInfo);
            this.Controls.Add(this.buttonGetData);
            this.Controls.Add(this.textBoxDataReceived);
            this.Controls.Add(this.textBoxDataToSend);
            this.Controls.Add(this.buttonRollback);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonSendData);
            this.Controls.Add(this.labelConnect);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormServoTest";
            this.Text = "HotWire Servo Test";
            this.Load += new System.EventHandler(this.FormServoTest_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// With no device held, it enumerates devices and adopts one only if exactly one is
		/// present; with a device already held, it only re-reads the version. Any exception drops
		/// _commDev, so later clicks report the device as missing.
		/// </summary>
		private void LookForHotWire()
		{
			if (_commDev==null)
			{
				try
				{
					devices = CommDevice.GetDevices();
					Debug.WriteLine(devices.Length);
					if (devices.Length==1)
					{
						hotWireConnected = true;
						labelConnect.Text = "Connected!";
						_commDev=devices[0];
						// A new StateManager replaces the one passed to the constructor, so form
						// references registered on the old one are not carried over.
						_stateMgr = new StateManager(_commDev);
						// The two-argument Debug.WriteLine treats the device name as the category,
						// so the output shows the name followed by this message.
						Debug.WriteLine(" is my device name",_commDev.GetName());

						int deviceVersion = _commDev.USBGetVersion();
						Debug.Write("HotWire Version is ");
						Debug.WriteLine(deviceVersion);
						labelUpdateInfo.Text = "Current Firmware: " + deviceVersion;

						string hwVersionNumber = deviceVersion.ToString();
						if (hwVersionNumber.StartsWith("3"))
						{
							isGen3 = true;
						}
						else
						{
							isGen3 = false;
						}

					}
					else if (devices.Length == 0)
					{
						hotWireConnected = false;
						Debug.WriteLine("HotWire not found");
						labelConnect.Text = "Not Connected";
					}
					else
					{
						hotWireConnected = false;
						Debug.WriteLine("Found too many HotWires, disconnect one.");
						labelConnect.Text = "Found Multiple HotWires!";
					}
				}
				catch (Exception err)
				{
					hotWireConnected = false;
					Debug.WriteLine("No device connected, caught exception.");
					_commDev = null;
				}
			}
			else
			{
				hotWireConnected=true;
				Debug.WriteLine("Comm device already connected");
				labelConnect.Text = "HotWire Connected!";
				try
				{
					Debug.WriteLine(" is my device name",_commDev.GetName());
					int deviceVersion = _commDev.USBGetVersion();
					Debug.Write("HotWire Version is ");
					Debug.WriteLine(deviceVersion);
					labelUpdateInfo.Text = "Current Firmware: " + deviceVersion;

					string hwVersionNumber = deviceVersion.ToString();									
					if (hwVersionNumber.StartsWith("3"))
					{
						isGen3 = true;
					}
					else
					{
						isGen3 = false;
					}
				}
				catch (Exception err)
				{
					hotWireConnected = false;
					Debug.WriteLine("Error communicating with HotWire");
					_commDev = null;
				}

			}
		}

		/// <summary>
		/// Returns the highest minor_version above the current hotwireVersion, or hotwireVersion
		/// itself when none is higher. As a side effect it fills the Gen2 and Gen3 version and file
		/// fields.
		/// </summary>
		private int CheckDBForHotWireVersion()
		{
			int dbAppVersion = 0;
			int dbAppMinorVersion = 1;
			int maxDbMinorVersion = hotwireVersion;

			string connectStr = GetDBConnectionString();
			OleDbConnection con = null;
			try
			{
				con = new OleDbConnection(connectStr);
				string sqlString = "SELECT app_major_version, app_newversion_url, app_download_url, minor_version FROM Application";
				// Ascending order means the last qualifying row wins. Example: with hotwireVersion
				// 0 and minor versions 2, 5 and 7, maxDbMinorVersion ends at 7.
				sqlString = sqlString + " order by minor_version asc";

				// This query runs on the same open connection after the first reader has been read
				// to the end.
				string sqlEEPROMString = "SELECT key, usbversion, usbfirmware, updateflag FROM Hotwire";

				System.Diagnostics.Debug.WriteLine(sqlString);
				con.Open();

				OleDbCommand cmd = new OleDbCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandTimeout = 30;
				cmd.CommandText = sqlString;
				cmd.Connection = con;      

				// Retrieve the highest number application version
				OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.SingleResult);

				while(dr.Read())
				{
					// Retrieve major version
					dbAppVersion = dr.GetInt32(0);

					// Retrieve minor version
					dbAppMinorVersion = dr.GetInt32(3);

					if (dbAppMinorVersion > hotwireVersion)
					{
						maxDbMinorVersion = dbAppMinorVersion;
					}

				}

				OleDbCommand cmdEEPROM = new OleDbCommand();
				cmdEEPROM.CommandType = CommandType.Text;
				cmdEEPROM.CommandTimeout = 30;
				cmdEEPROM.CommandText = sqlEEPROMString;
				cmdEEPROM.Connection = con;      

				OleDbDataReader drEEPROM = cmdEEPROM.ExecuteReader(CommandBehavior.SingleResult);
				
				while(drEEPROM.Read())
				{
					//Retrieve key for if we're gen 2 or 3 - just in case the first line isn't the right link
					updatekey = drEEPROM.GetInt32(0);
					// Each row overwrites the fields of its kind, so with several Gen2 rows the
					// last one read is used.
					if (updatekey <=2) //if Gen2
					{
						//Retrieve the Updated version for Gen 2
						newUSBversion = drEEPROM.GetInt32(1);
						//Retrieve the string to get the Gen2 file
						_softwareToUpdateHotWireToGen2 = drEEPROM.GetString(2);
						Debug.Write("USB version from DB is ");
						Debug.WriteLine(newUSBversion);
					}
					else				//Gen3
					{
						//Retrieve the Updated version for Gen 3
						newBLEversion = drEEPROM.GetInt32(1);
						//Retrieve the string to get the Gen3 file
						_softwareToUpdateHotWireToGen3 = drEEPROM.GetString(2);
						Debug.Write("BLE version from DB is ");
						Debug.WriteLine(newBLEversion);
					}
				}
				dr.Close();
				drEEPROM.Close();
				con.Close();
				dr= null;
				drEEPROM = null;
				cmd = null;
				cmdEEPROM = null;
				con = null;
				sqlString = null;
				sqlEEPROMString = null;
            }
			catch (OleDbException exc)
			{
				System.Console.WriteLine("{0} DB error.", exc);
				// The OleDbException is written to the console and replaced by a plain Exception,
				// which FormServoTest_Load catches; other exceptions, such as a failed column
				// cast, pass through unchanged.
				throw new Exception();
			}
			finally
			{
				// Reached with the connection still set only when a step above threw; closing it
				// also closes its readers.
				if (con != null)
					con.Close();
			}

			return maxDbMinorVersion;
	}

		public string GetDBConnectionString()
		{
            string connect_str;
			//offline db
			String sAppPath = System.Windows.Forms.Application.StartupPath;
			// The database file name is fixed and resolved against the application's startup
			// folder, and it is opened with the Jet 4.0 OLE DB provider.
			String full_filename = sAppPath + "\\lanravan2.esc";

			connect_str = "Provider=Microsoft.Jet.OLEDB.4.0;";
            connect_str = connect_str + "Data Source=";
			connect_str = connect_str + full_filename;
            return (connect_str);
		}

		/// <summary>
		/// The flag picks which database path is parsed: true means the Gen3 file and false the
		/// Gen2 file. Both paths come from CheckDBForHotWireVersion, so that must have run first.
		/// </summary>
		public HexRecord[] GetFlash(bool isGen3HotWire)
		{
			HexRecord[] records;
			byte checksum;
			int i;
			if (isGen3HotWire)
			{
				records = HexRecord.CreateHexRecords(_softwareToUpdateHotWireToGen3);

				checksum = 7;

				// caluclate checksum
				for (i = 0; i < records.Length; i++)
				{
					if (records[i].Type == 0)
						checksum = records[i].xor(checksum, 0x0D);
				}

				return records;
			}

			else
			{
				records = HexRecord.CreateHexRecords(_softwareToUpdateHotWireToGen2);

				checksum = 7;

				// caluclate checksum
				for (i = 0; i < records.Length; i++)
				{
					if (records[i].Type == 0)
						checksum = records[i].xor(checksum, 0x0D);
				}

				return records;
			}
		}


		/// <summary>
		/// The progress thread starts first, then the records are built, and the device is erased,
		/// uploaded and installed in that order before the code polls for it to return. Any
		/// exception from any step lands in the catch, which clears the device and state manager,
		/// shows the shutdown message and closes the form, and closing exits the process.
		/// </summary>
		private void UpdateHotWireToNewFirmware(bool hotWireGen3)
		{
			try
			{
				trd4 = new Thread(new ThreadStart(ThreadTask4));
				// As a background thread it does not keep the process alive once the form exits.
				trd4.IsBackground = true;
                trd4.Name = "USBUpdate";
				trd4.Start();

				HexRecord[] records = GetFlash(hotWireGen3);

                _commDev.USBEraseFlash();
				_commDev.USBUploadHexRecords(records);
				_commDev.USBInstallFlash();
				// The adapter resets after the install, so its old handle is dropped and only a
				// device found again by the polls below is used.
				_commDev = null;

				Debug.WriteLine("Done with the update");

				string HID_NAME = "HotWire";

				int retry;
				// At most 8 polls 5 seconds apart, about 40 seconds in all; the loop ends as soon
				// as _commDev is non-null after a poll.
				for (retry = 0; retry < 8; retry++) // try 8 * 5 = 40 seconds
				{
					Debug.WriteLine("Waiting on Device Enumeration");
					Thread.Sleep(5000);
					try
					{
						
						CommDevice[] device_set = CommDevice.GetDevices();

						foreach (CommDevice device in device_set)
						{
							if (device.GetName().Equals(HID_NAME))
							{
								_commDev = device;
							}                  
							else
							{
								// Devices whose name is not HotWire are closed, so only the
								// matching device stays open.
								device.Close();
								Debug.WriteLine("Couldn't find the HotWire");
							}
						}
					}
					catch (Exception e)
					{
						Debug.WriteLine("Couldn't Find HotWire after Update");
					}
					if (_commDev != null)
						break;
				}

				if (_commDev == null)
				{
					throw new CommException("Unable to find HotWire");
				}

				int hwVersion = _commDev.USBGetVersion();
				// Either stored version is accepted, whatever generation was flashed. Example:
				// with newUSBversion 25 and newBLEversion 312, a device reporting 25 or 312
				// passes, and anything else throws.
				if (hwVersion != newUSBversion && hwVersion != newBLEversion)
				{
					throw new CommException("HotWire USB Update may have failed");
				}
				string new_hw_version = _commDev.USBGetVersion().ToString();
				labelUpdateInfo.Text = "Updated to " + new_hw_version;


				
			}
			catch (Exception e)
			{
				Debug.WriteLine("Eff word");
				_commDev = null;
				_stateMgr = null;

                //Message Type 5 is the update complete, error message.
                int MessageType = 5;
                // This box is shown for every exception from the update, including the not-found
                // and version-mismatch cases above.
                string temp = MyMessageBox.ShowBox(MessageType, "HotWire updated, shutting down.", 255, 0, 0);
                if (temp.Equals("1"))
                {
                }
				this.Close();
			}
		}

        /// <summary>
        /// Runs on trd4, so this message box does not block the flashing on the UI thread.
        /// </summary>
        private void ThreadTask4()
        {
            int MessageType = 2; //UpdatingHotWire
            string msgText = MyMessageBox.ShowBox(MessageType, "Performing HotWire Update", 255, 0, 0);
            if (msgText.Equals("1"))
            {
            }
        }
        private void ThreadTask5()
        {
            //Message Type 5 is the update complete, error message.
            int MessageType = 5;
            string msgText = MyMessageBox.ShowBox(MessageType, "HotWire Update Complete", 255, 0, 0);
            if (msgText.Equals("1"))
            {
            }
        }

		/// <summary>
		/// Only byte 0 of the 8-byte packet carries data; the other seven stay zero. Byte 0
		/// defaults to 0x55 (85) and is replaced only by a value from 0 to 255.
		/// </summary>
		private void buttonSendData_Click(object sender, System.EventArgs e)
		{
			byte[] dataIn = new byte[8];
			dataIn[0] = 0x55;
			try
			{
				string userIn = textBoxDataToSend.Text;
				if (userIn != null)
				{
					// ToInt16 throws on empty or non-numeric text and on values outside the short
					// range, and the catch handles those. Example: "300" parses but fails the
					// range check, so 85 is sent, while "abc" shows "Data was not valid".
					int userIn2 = System.Convert.ToInt16(userIn);

					if (userIn2 >= 0 && userIn2 <= 0xFF)
					{
						dataIn[0] = (byte) userIn2;
					}
				}
				Debug.WriteLine("Data Sent is: " + dataIn[0]);
				labelConnect.Text = "Data Sent was: " + dataIn[0];
				
				// The label shows the byte even when no device is held and nothing is sent.
				if (_commDev != null)
				{
					_commDev.SendPacketToServo(dataIn);
				}

			}
			catch(Exception temp)
			{					
				Debug.WriteLine("Data was not valid!");
				labelConnect.Text = "Data was not valid";
			}
		}

		private void buttonGetData_Click(object sender, System.EventArgs e)
		{
			byte[] dataIn = new byte[8];
			dataIn[0] = 0xFC;

			if (_commDev!=null)
			{
				dataIn = _commDev.ReadPacketFromServo();
				// A byte 0 of 0xFF (255) is taken to mean nothing was available; any other value
				// is shown in decimal.
				if (dataIn[0]==0xFF)
				{
					Debug.WriteLine("No data to read");
					textBoxDataReceived.Text = "No Data, value read was 255";
				}
				else
				{
					int dataRead = dataIn[0];
					Debug.WriteLine("Value read was: " + dataRead.ToString()); 
					textBoxDataReceived.Text = "Value read was: " + dataRead.ToString();
				}
			}
			else
				textBoxDataReceived.Text = "Unable to find HotWire!";
		}

		private void buttonUpdate_Click(object sender, System.EventArgs e)
		{
			if (_commDev!=null)
			{
				// The form is hidden during the update and shown again when
				// UpdateHotWireToNewFirmware returns without exiting.
				this.Visible = false;
				int MessageType = 7; // PressMainButtonUpdate
				string msgText = MyMessageBox.ShowBox(MessageType, "Preparing to update HotWire", 255, 0, 0);
				if (msgText.Equals("1"))
				{
				}
				Debug.WriteLine("Updating HotWire");
				// Passing true makes GetFlash parse the Gen3 file path from the database.
				UpdateHotWireToNewFirmware(true);
				this.Visible = true;
			}
			else
				textBoxDataReceived.Text = "Cannot Update, unable to find HotWire!";
			
		}

        private void buttonRollback_Click(object sender, System.EventArgs e)
        {
            if (_commDev == null)
            {
                textBoxDataReceived.Text = "Cannot Update, unable to find HotWire!";
                return;
            }
            this.Visible = false;
            int MessageType = 7; // PressMainButtonUpdate
            string msgText = MyMessageBox.ShowBox(MessageType, "Preparing to update HotWire", 255, 0, 0);
            if (msgText.Equals("1"))
            {
            }
            Debug.WriteLine("Updating HotWire");
            // Passing false makes GetFlash parse the Gen2 file path from the database.
            UpdateHotWireToNewFirmware(false);
            this.Visible = true;
        }
	}
}
