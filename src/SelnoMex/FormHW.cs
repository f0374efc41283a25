/*
 * Startup window for the adapter. On load it skins the form, reads the local Jet database for the
 * newest application version and the firmware image for each adapter generation, and may check the
 * website for newer software. A one-second timer then looks for exactly one USB device. When it
 * finds one it compares the adapter's firmware with the database target and flashes it if older.
 * Once the adapter reports a connected controller, the first four characters of the bootloader ID
 * choose which settings form opens. _commDevice, _statemgr and the version fields are shared by
 * all of these steps, and the database read must finish before the timer starts, because the timer
 * compares against the firmware targets that read loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using UMD.HCIL.Piccolo;
using UMD.HCIL.Piccolo.Nodes;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Reflection;
using System.Data.OleDb;
using System.Management;
using CustomMessageBox;

namespace SelnoMex
{
    public partial class FormHW : Form
    {   
        #region Variables
        //GUI Skins
        DMSoft.SkinCrafter SkinOb;

        //Connection
        private CommDevice _commDevice;
        /// <summary>
        /// Result of the most recent CommDevice.GetDevices call. It is overwritten both by the
        /// timer's search and by the re-enumeration loop after a firmware update.
        /// </summary>
        private CommDevice[] devices;
        /// <summary>
        /// Built around _commDevice as soon as exactly one device is found, then handed to every
        /// child form. It is set back to null whenever the device is dropped, so a null value here
        /// means no adapter is in use.
        /// </summary>
        private StateManager _statemgr;
        /// <summary>
        /// Bootloader version string of the connected controller, filled by
        /// HotWireIsConnectedCheckWhichESCConnected and cleared when the device goes invalid or
        /// polling restarts.
        /// </summary>
        string bootloaderVersion;

        //Web Site,don't forget the http://
        private string CURRENT_WEB_URL = "http://www.escvendor.example/hotwire.html";
        /// <summary>
        /// Opened in the browser only when the database cannot be read and the user picks Cancel on
        /// the warning.
        /// </summary>
        private string CURRENT_MDAC_WEB_URL = "http://www.escvendor.example/hotwire/help/index.html";

        //Client Bug Fix Version
        int bugfixVersion = 101;
        //Client Minor Revision, hard coded here
        int hotwireVersion = 0;
        //Client Major Software Revision, hardcoded here
        int hotwiremajorVersion = 11;

        /// <summary>
        /// Firmware targets from the Hotwire table: rows keyed 1 or 2 fill newUSBversion, higher
        /// keys fill newBLEversion. Both stay 0 if the database read fails, and then the timer's
        /// greater-than test cannot offer an update to an adapter reporting a positive version.
        /// </summary>
        int newUSBversion;
        int newBLEversion;
        /// <summary>
        /// Firmware image text for each generation, read from the usbfirmware column and parsed
        /// into hex records by GetFlash.
        /// </summary>
        string _softwareToUpdateHotWireToGen2;
        string _softwareToUpdateHotWireToGen3;

        //Website file names and locations
        string minorversionfilename = "lanravan.esc";
        string majorversionfilename = "LanravanHotWire.zip";
        /// <summary>
        /// Ping target for IsNetworkConnected, from the lanravanIpAddress setting of the program's
        /// config. A failed ping makes the update check report that no network is available.
        /// </summary>
        string lanravanIpAddress = System.Configuration.ConfigurationManager.AppSettings["lanravanIpAddress"] ?? "203.0.113.10";

        //URL's for getting the latest version number, and the latest bit for the lanravan2.esc file
        string latestversionnumberURL = "http://www.escvendor.example/hotwire/latestversion.txt"; //*** PRODUCTION
        string latestmajorversionumberURL = "http://www.escvendor.example/hotwire/majorversion.txt"; //*** PRODUCTION
        /// <summary>
        /// CheckDBForHotWireVersion replaces this field and latestversionnumberURL with the URL
        /// columns of the last Application row whose minor version exceeds the current one.
        /// </summary>
        string minorversionupdateURL = "http://www.escvendor.example/hotwire/updates/lanravan.esc"; //*** PRODUCTION
        string majorversionupdateURL = "http://www.escvendor.example/hotwire/downloads/latest/HotWire.zip"; //*** PRODUCTION


        //Connection
        bool HotWireConnected = false;
        bool ESCConnected = false;

        //Image
         System.Drawing.Image image1;

         //Temp fix

         int testflag = 0;

         //Autocheck DB
         bool checkforupdates = false;

         //Old ESC Firmware
         int updatekey = 1; //USB lanravan controller, change to 2 for the BLE controller
         /// <summary>
         /// Must be true for the timer to offer a firmware update to an adapter that is not
         /// generation 3. updatekey on the line above ends up holding the key of the last Hotwire
         /// row read, and that key selects the row UpdateDBToNotPromptForUpdates changes.
         /// </summary>
         bool updateUSBxpressToHID = true; //Jan 2013--Only Bring up USBXpress to HID Update once

         //Threading
         System.Threading.Thread trd1;
         /// <summary>
         /// trd1, trd2 and trd4 each show a blocking message box on a background thread while the
         /// UI thread checks the network, waits or flashes. Each one is joined before the calling
         /// code goes on, so the caller also waits until that box is closed.
         /// </summary>
         System.Threading.Thread trd2;
         System.Threading.Thread trd3;
         System.Threading.Thread trd4;
         System.Threading.Thread trd5;
         System.Threading.Thread trd6;

        //App Path
         string AppPath;

         //Others
        /// <summary>
        /// Section added for form resize
        /// </summary>
        double rW = 0, rH = 0;
        /// <summary>
        /// fW and fH are the minimum size that hwResize snaps back to, and rW and rH are the
        /// reference size its ratios are taken from. All four stay 0 until initFormSize runs.
        /// </summary>
        int fH = 0, fW = 0;
        bool hasTabs = false;

        #endregion

        #region Initialization

        /// <summary>
        /// Create the FormHW
        /// initializes MainForm
        /// </summary>
        public FormHW()
        {
            //Init components
            InitializeComponent();

        }//End FormHW

        #endregion

        #region Event Handlers

        /// <summary>
        /// Every branch enables the lookup timer only after CheckDBForHotWireVersion has run, so by
        /// the first tick the firmware targets and the image text are already loaded. The one
        /// exception is a successful browser launch from the error path, which leaves the timer
        /// off.
        /// </summary>
        private void FormHW_Load(object sender, EventArgs e)
        {
            _commDevice = null;
            
            //Get the app path
            AppPath = Application.StartupPath;

            // LoadGUISkins needs AppPath, which is set on the line above. It also fixes the window
            // at 360 by 180 before anything else is shown.
            LoadGUISkins();

            //Version
            try
            {
                // The returned value replaces hotwireVersion. It may be 10000 when the Application
                // table lists a newer major version. Any OLE DB failure arrives here as a bare
                // Exception and is handled by the catch below.
                hotwireVersion = CheckDBForHotWireVersion();

                // checkforupdates holds the database's updateflag; while it is false the prompt is
                // skipped: the Data Logs button is revealed and polling starts at once.
                if (checkforupdates)
                {
                    DialogResult dr = MessageBox.Show("Do you want to check for HotWire/ESC updates?\n"
                                                        + "Choose NO and you will not be asked again--you can\n"
                                                        + "search for updates at a later time by disconnecting your\n"
                                                        + "ESC from the HotWire, then running the HotWire software\n"
                                                        + "and pressing the UPDATES button.", "Check For Updates", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.No)
                    {
                        buttonDataLogs.Visible = true;
                        // Clears updateflag for the Hotwire row keyed by updatekey. An exception
                        // thrown here also ends up in the catch below, which shows the
                        // unsupported-computer message.
                        UpdateDBToNotPromptForUpdates();
                        tmrLookForHotWire.Enabled = true;
                    }
                    else //Dialog Yes
                    {
                        // Runs the whole network and version check on the UI thread, blocking it
                        // until the user has answered every box. It also enables the timer itself.
                        NagTheUserAboutCheckingForUpdates();
                        tmrLookForHotWire.Enabled = true;
                    }//End if else
                }
                else
                {
                    buttonDataLogs.Visible = true;
                    tmrLookForHotWire.Enabled = true;
                }//End if else
            }
            catch
            {
                // MyMessageBox returns the pressed button as a string. In this file "1" is handled
                // as OK or Yes and "2" as Cancel or No.
                string msgReturned = MyMessageBox.ShowBox("This computer will NOT support updating your speed control software. Click CANCEL to go to Lanravan's Help Page, or OK to continue.", 255, 0, 0);
                //msgReturned is either OK or Cancel here
                if (msgReturned.Equals("2")) //cancel button
                {
                    try
                    {
                        // If this launch succeeds the timer is never enabled in this branch, so no
                        // device search starts.
                        System.Diagnostics.Process.Start(CURRENT_MDAC_WEB_URL);                        
                    }
                    catch
                    {
                        int type = 5; //turn OFF buttons
                        string msgReturneda = MyMessageBox.ShowBox(type, "Unable to navigate to website " + CURRENT_MDAC_WEB_URL, 255, 0, 0);
                    }// End Catch
                }
                else
                {
                    tmrLookForHotWire.Enabled = true;
                }

                // Blocks the UI thread for three seconds whichever button was pressed, before the
                // help image is loaded.
                System.Threading.Thread.Sleep(3000);
            }//End Catch OLE Object Exception

             //Load image for about page from App path
            try
            {
                Debug.WriteLine("Loading Help Image");
                // The image is read from the skf folder under the startup folder. A missing file
                // makes the Bitmap constructor throw ArgumentException, which is reported below,
                // and the picture box then keeps its designer image.
                image1 = new System.Drawing.Bitmap(Path.Combine(AppPath, "skf", "Hotwirehelp.gif"), true);
                pictureBox1.Image = image1;
                Debug.WriteLine("Image loaded");
             }
            catch (ArgumentException)
            {
                MessageBox.Show("There was an error. \nCheck the path to the image file.");
             }

            //Make sure picturebox has no shadow
            SkinOb.DoNotDecorate(pictureBox1.Handle.ToInt32());


        }//End FormHW

        private void buttonQuit_Click(object sender, EventArgs e)
        {
            Close();
        }//End btnQuit_Click

        /// <summary>
        /// Cancelling the event keeps the window at the fixed size that LoadGUISkins sets.
        /// </summary>
        private void FormHW_Maximizing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;//prevents maximization
            Debug.WriteLine("Maximize Button clicked");
        }//End FormR1_Maximized

        private void FormHW_Resize(object sender, EventArgs e)
        {
            Debug.WriteLine("Resize Button clicked");
            // Every size change, including the one that LoadGUISkins makes, goes through hwResize.
            hwResize(this);
        }//End FormResize
        #endregion

        #region Form resize

        /// <summary>
        /// Rescales the top-level controls, and the children of each tab page when hasTabs is true,
        /// from the layout stored in each control's Tag. The Tag has the form
        /// Name/Left/Top/Width/Height/FontSize. Left and Width scale by the horizontal ratio; Top,
        /// Height and font size scale by the vertical ratio. initFormSize must have run first,
        /// because every control needs its Tag string and rW and rH must be nonzero.
        /// </summary>
        private void hwResize(Control t)
        {
            string[] s = null;

            // When the form is smaller than the captured size it is reset to that size and nothing
            // is scaled in this call. Before initFormSize has run, fW and fH are 0, so this branch
            // cannot be taken.
            if (this.Width < this.fW || this.Height < this.fH)//less then minimum size
            {
                this.Width = this.fW;
                this.Height = this.fH;
            }
            else
            {
                // The ratios are the larger dimension divided by the smaller, so they are never
                // below 1. Example: reference width 360 and current width 540 give w = 1.5, so a
                // control saved at Left 20 and Width 75 moves to Left 30 with Width 112 after the
                // int cast.
                foreach (Control c in t.Controls)
                {
                    //calculate proportion
                    double w = t.Width > this.rW ? t.Width / this.rW : this.rW / t.Width;
                    double h = t.Height > this.rH ? t.Height / this.rH : this.rH / t.Height;

                    //Set the new size
                    s = c.Tag.ToString().Split('/');
                    // Scaling is applied only when the first Tag field equals the control's Name,
                    // so a control whose Tag was written by other code is left as it is.
                    if (c.Name == s[0])
                    {
                        c.Width = (int)((Convert.ToInt32(s[3])) * w);
                        c.Height = (int)((Convert.ToInt32(s[4])) * h);
                        c.Left = (int)((Convert.ToInt32(s[1])) * w);
                        c.Top = (int)((Convert.ToInt32(s[2])) * h);
                        // The font is rebuilt in the form's own font family, which replaces any
                        // family the control had, and its size is the saved value times h.
                        c.Font = new Font(this.Font.FontFamily, (float)((Convert.ToDouble(s[5])) * h));
                    }

                    if (this.hasTabs)
                    {
                        // The test is an exact type match, so a subclass of TabControl is not
                        // entered. Only two levels below it are visited: the tab pages and their
                        // direct children.
                        if (c.GetType() == typeof(TabControl))
                        {
                            foreach (Control c2 in c.Controls)
                            {
                                foreach (Control c3 in c2.Controls)
                                {
                                    s = c3.Tag.ToString().Split('/');
                                    if (c3.Name == s[0])
                                    {
                                        c3.Width = (int)((Convert.ToInt32(s[3])) * w);
                                        c3.Height = (int)((Convert.ToInt32(s[4])) * h);
                                        c3.Left = (int)((Convert.ToInt32(s[1])) * w);
                                        c3.Top = (int)((Convert.ToInt32(s[2])) * h);
                                        c3.Font = new Font(this.Font.FontFamily, (float)((Convert.ToDouble(s[5])) * h));
                                    }
                                }
                            }
                        }
                    }//End if hasTabs
                }
            }
        }//End Form resize

        /// <summary>
        /// Records the current size as both the reference and the minimum, and writes every
        /// control's layout into its Tag in the format hwResize parses. Call it once, after the
        /// final layout, and before any resize that should scale; it always sets hasTabs to true.
        /// </summary>
        private void initFormSize()
        {
            this.hasTabs = true;
            this.rW = this.Width;
            this.rH = this.Height;
            this.fW = this.Width;
            this.fH = this.Height;

            // Any Tag value a control already has is overwritten, so Tag cannot carry other data
            // on these controls.
            foreach (Control c in this.Controls)
            {
                //Remember the original layout in the tag
                c.Tag = c.Name + "/" + c.Left + "/" + c.Top + "/" + c.Width + "/" + c.Height + "/" + c.Font.Size;

                if (this.hasTabs)
                {
                    if (c.GetType() == typeof(TabControl))
                    {
                        foreach (Control c2 in c.Controls)
                        {
                            foreach (Control c3 in c2.Controls)
                            {
                                c3.Tag = c3.Name + "/" + c3.Left + "/" + c3.Top + "/" + c3.Width + "/" + c3.Height + "/" + c3.Font.Size;
                            }
                        }
                    }
                }//End if hasTabs
            }
        }//End initFormSize

        #endregion


        #region Methods

        /// <summary>
        /// Reads two tables from the local database. The Application rows give the newest minor
        /// version above hotwireVersion, or 10000 when a row's major version exceeds
        /// hotwiremajorVersion. Every Hotwire row sets the firmware target and image for its
        /// generation. The method returns the minor-version result and updates the URL fields and
        /// firmware fields as side effects.
        /// </summary>
        int CheckDBForHotWireVersion()
        {

            int appVersion = 0; //App major version from Application Table
            int version = 1; //HotWire version from Application Table
            // When no row is newer, the current hotwireVersion is returned unchanged.
            int retval = hotwireVersion; //Return code from function, defaulted to current value

            // Get DB Path
            string connStr = GetDBConnectionString();

            OleDbConnection objConn = null;
            try
            {
                //Get USB Firmware level
                objConn = new OleDbConnection(connStr);
                String AppTable = "SELECT app_major_version, app_newversion_url, app_download_url, minor_version FROM Application";
                // Because the rows come in ascending minor_version, later qualifying rows
                // overwrite retval and the URLs, so the last one wins. Example: with a current
                // value of 0 and rows with minor 1 and 3, the result is 3 and the URLs come from
                // the minor-3 row.
                AppTable = AppTable + " order by minor_version asc"; //latest version is on bottom of the application table

                String usbTable = "SELECT key, usbversion, usbfirmware, updateflag FROM Hotwire";

                Debug.WriteLine(AppTable);

                objConn.Open();

                //*** USE THIS COMMAND TO GET APPLICATION LEVEL INFO
                OleDbCommand command1 = new OleDbCommand();
                command1.CommandType = CommandType.Text;
                command1.CommandTimeout = 30;
                command1.CommandText = AppTable;
                command1.Connection = objConn;

                OleDbDataReader dr = command1.ExecuteReader(CommandBehavior.SingleResult);

                while (dr.Read())
                {
                    appVersion = dr.GetInt32(0); //Major version field 0

                    // Each row is tested against the field hotwireVersion, not against retval, so
                    // a later row without a major bump can replace 10000. Example: rows (major 12,
                    // minor 2) then (major 11, minor 3), with a current major of 11 and minor of
                    // 0, end with 3.
                    if (appVersion > hotwiremajorVersion)     // ***THIS IS FOR MAJOR VERSION  USE COMPARE TO MAJOR VERSION TXT FILE
                    {
                        // Once 10000 becomes hotwireVersion, the website minor-version comparison
                        // in NagTheUserAboutCheckingForUpdates only reports an update if the
                        // website number is larger still.
                        retval = 10000;  //Major Update is available, lets up the version to something that won't fail the next check at startup
                    }
                    else
                    {
                        //*** THIS MEANS NO MAJOR UPDATE AVAILABLE
                        version = dr.GetInt32(3); //Minor version field 3

                        //Check for Available hotwire updates
                        if (version > hotwireVersion)
                        {
                            retval = version;
                            latestversionnumberURL = dr.GetString(1); //URL for latestversion.txt file in Application table field 1
                            minorversionupdateURL = dr.GetString(2);

                        }//End If version check
                    }

                }//end While
                //AppTable done


                //Get USB Version
                //*** USE THIS COMMAND TO GET THE USB/BLE HOTWIRE FIRMWARE VERSION
                OleDbCommand command2 = new OleDbCommand();
                command2.CommandType = CommandType.Text;
                command2.CommandTimeout = 30;
                command2.CommandText = usbTable;
                command2.Connection = objConn;

                OleDbDataReader dr2 = command2.ExecuteReader(CommandBehavior.SingleResult);

                while (dr2.Read())
                {
                    // After the loop, updatekey holds the key of the last row read, and
                    // UpdateDBToNotPromptForUpdates uses it to choose which row to change.
                    updatekey = dr2.GetInt32(0); //field 0, there is only one entry really in the DB, USB Legacy exception
                    checkforupdates = dr2.GetBoolean(3); //updateflag of the same row that UpdateDBToNotPromptForUpdates clears

                    // Keys 1 and 2 feed the generation-2 target and image, and any higher key
                    // feeds generation 3. If several rows belong to one generation, the last one
                    // read wins.
                    if (updatekey <= 2)
                    {
                        newUSBversion = dr2.GetInt32(1); //Firmware version for the USB HotWire
                        _softwareToUpdateHotWireToGen2 = dr2.GetString(2);

                        Debug.Write("USB version from DB is ");
                        Debug.WriteLine(newUSBversion);
                    }
                    else
                    {
                        newBLEversion = dr2.GetInt32(1); //Firmware version for the BLE HotWire
                        _softwareToUpdateHotWireToGen3 = dr2.GetString(2);
                        

                        Debug.Write("BLE version from DB is ");
                        Debug.WriteLine(newBLEversion);          
                    }
                    

                }//End While
                ////USB version done

                dr.Close(); //Closing the readers
                dr2.Close();

                //Close objConnection
                objConn.Close();

                dr = null;
                dr2 = null;
                command1 = null;
                command2 = null;
                objConn = null;
                AppTable = null;
                usbTable = null;


            }
            catch (OleDbException dbEx)
            {
                Console.WriteLine("{0} DB error.", dbEx);
                // Any OLE DB error, including a database file that cannot be opened, is rethrown
                // as a plain Exception, and the caller in FormHW_Load turns it into the
                // unsupported-computer message.
                throw new Exception();

            }// End Catch Exception
            finally
            {
                // Reached with the connection still set only when a step above threw; closing it
                // also closes its readers.
                if (objConn != null)
                    objConn.Close();
            }

            return retval;

        }//End CheckDBForHotWireVersion

        /// <summary>
        /// Sets updateflag to no, Jet SQL's boolean false, on the Hotwire row keyed by updatekey.
        /// updatekey is an int, so the appended WHERE value can only be digits. Errors propagate to
        /// the caller.
        /// </summary>
        void UpdateDBToNotPromptForUpdates()
        {


            Console.WriteLine("Updating DB--No update prompt");

            OleDbConnection conn;
            OleDbCommand command;

            // Get DB Path
            string connStr = GetDBConnectionString();

            conn = new OleDbConnection(connStr);
            conn.Open();

            // Create UPDATE command string
            int result;

            var sqlQuery = @"UPDATE Hotwire SET updateflag = no";
            sqlQuery += " WHERE key = ";
            sqlQuery += updatekey;



            // Create UPDATE command using the connection
            command = new OleDbCommand(sqlQuery, conn);

            command.CommandType = CommandType.Text;
            command.CommandTimeout = 30;
            command.Connection = conn;

            //Execute
            try
            {
                result = command.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }

            command = null;
            conn = null;
            sqlQuery = null;

        }//End UpdateDbToNotPromptForUpdates

        /// <summary>
        /// Builds a Jet 4.0 OLE DB connection string for the .esc database file in the startup
        /// folder. That provider is only available to 32-bit processes.
        /// </summary>
        public string GetDBConnectionString()
        {
            //Get the DBPath
            String connStr;
            String exepath = Application.StartupPath;
            String DBPath = exepath + "\\lanravan2.esc";


            connStr = @"Provider=Microsoft.Jet.OLEDB.4.0;";
            connStr += @"Data Source=";
            connStr += DBPath;

            return connStr;

        }//End GetDBConn

        /// <summary>
        /// Requires two checks to pass: a ping to the fixed address within 120 ms, and then a WMI
        /// scan that finds at least one network adapter whose NetConnectionStatus is 2, the
        /// Connected state. Any ping or WMI exception is not handled here and reaches the caller.
        /// </summary>
        bool IsNetworkConnected()
        {
            bool retval = false;

            //Ping the website
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();

            //Use the default Ttl value which is 128,
            //but change the fragmentation behavior.
            System.Net.NetworkInformation.PingOptions options = new System.Net.NetworkInformation.PingOptions();
            options.DontFragment = true;

            // Create a buffer of 32 bytes of data to be transmitted.
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = Encoding.ASCII.GetBytes(data);

            // Wait for NN milliseconds after sending the data.
            int timeout = 120;

            // A reply slower than 120 ms counts as a failure, so a slow link is reported as no
            // network.
            System.Net.NetworkInformation.PingReply reply = ping.Send(lanravanIpAddress, timeout, buffer, options);

            if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
            {
                Debug.WriteLine("Address: {0}", reply.Address.ToString());

                retval = true;

            }//End If Success

            if (retval)  //Most likely this computer has a network connection
            {
                // The result is reset so that it depends only on the adapter scan that follows.
                retval = false;

                Debug.WriteLine("System Shows Valid Network Connection");

                //This computer may have network connection, lets do a pc connection based test
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT NetConnectionStatus FROM Win32_NetworkAdapter");

                foreach (ManagementObject nic in searcher.Get())
                {
                    // Adapters that report no connection status are skipped rather than treated as
                    // disconnected.
                    if (nic["NetConnectionStatus"] != null)
                    {
                        if (Convert.ToInt32(nic["NetConnectionStatus"]).Equals(2))
                        {
                            retval = true;
                            break;
                        }//End if = 2
                    }//End if nic not null
                }//End NIC checking


                searcher.Dispose();

            }//End if previous test passed

            return retval;

        }//End IsNetworkConnected

        /// <summary>
        /// Returns true only for a final 200 response. GetResponse throws WebException for error
        /// statuses and unreachable hosts, so those return false through the catch, while other
        /// exception types, such as an invalid URI, reach the caller.
        /// </summary>
        public bool ConnectionAvailable(string strServer)
        {

            Debug.WriteLine("Looking for connection to server");
            try
            {
                HttpWebRequest reqFP = (HttpWebRequest)HttpWebRequest.Create(strServer);
                HttpWebResponse rspFP = (HttpWebResponse)reqFP.GetResponse();
                if (HttpStatusCode.OK == rspFP.StatusCode)
                {
                    // HTTP = 200 - Internet connection available, server online
                    rspFP.Close();
                    return true;
                }
                else
                {
                    // Other status - Server or connection not available
                    rspFP.Close();
                    return false;
                }
            }
            catch (WebException)
            {
                Debug.WriteLine("Webexception thrown");
                // Exception - connection not available
                return false;
            }
        }//End ConnectionAvailbale

        /// <summary>
        /// Returns the first line of latestversion4.txt from the vendor site, or "1" on any
        /// failure. The caller parses the result with Convert.ToInt16: an empty file gives null,
        /// which becomes 0, and non-numeric text or a value above 32767 throws in the caller.
        /// </summary>
        string GetLatestHotWireVersionNumberFromWebsite(string site)
        {
            string retval;

            try
            {
                //Pull data from the web site

                WebClient client = new WebClient();
                Debug.WriteLine("Webclient open");
                Stream str = client.OpenRead("http://www.escvendor.example/hotwire/latestversion4.txt");
                Debug.WriteLine("Stream Open");

                StreamReader sr = new StreamReader(str);

                //We're only worried about the first line in the file
                retval = sr.ReadLine();

                str.Close();
            }
            catch
            {
                Debug.WriteLine("Version Data not found");
                retval = "1";

            }//End Catch

            return retval;

        }//End GetLatestHotWireVersionNumberFromWebsite

        /// <summary>
        /// Same scheme as the minor-version reader, but for majorversion4.txt: it returns the first
        /// line, "1" on any failure, or null for an empty file.
        /// </summary>
        string GetMajorVersionNumberFromWebsite(string site)
        {
            string retval;

            try
            {
                //Pull data from the web site

                WebClient client = new WebClient();
                Stream str = client.OpenRead("http://www.escvendor.example/hotwire/majorversion4.txt");

                StreamReader sr = new StreamReader(str);

                //We're only interested in the first line in the file
                retval = sr.ReadLine();


                str.Close();
            }
            catch
            {
                Debug.WriteLine("Version Data not found");
                retval = "1";

            }//End Catch

            return retval;

        }//End GetMajorVersionNumberFromWebsite

        /// <summary>
        /// Initializes SkinCrafter, loads hw.skf from the skf folder under AppPath and applies it,
        /// then fixes the window at 360 by 180. AppPath must already be set. Each call creates a
        /// new SkinCrafter object and replaces SkinOb.
        /// </summary>
        public void LoadGUISkins()
        {
            //Get Skins

            String SkinFile = AppPath + @"\skf\hw.skf";

            //Skin it
            DMSoft.SkinCrafter.Init();
            SkinOb = new DMSoft.SkinCrafter();
            SkinOb.InitLicenKeys("LICENSE_USER_NAME", "", "LICENSE_EMAIL", "LICENSE_KEY_PLACEHOLDER");
            SkinOb.InitDecoration(false);

            SkinOb.LoadSkinFromFile(SkinFile);
            SkinOb.ApplySkin();

            this.Height = 180;
            this.Width = 360;


        }//End LoadGUISkins

        /// <summary>
        /// Brings this form back after it was hidden. It reapplies the skin, shows the Data Logs
        /// button, forgets the last bootloader version and restarts polling. _commDevice is kept,
        /// so the next tick either revalidates it or starts a new search.
        /// </summary>
        public void TurnOnTimerToLookForESC()
        {
            LoadGUISkins();
            this.Visible = true;
            buttonDataLogs.Visible = true;
            Debug.WriteLine("Timer Re-enabled");
            bootloaderVersion = null;
            tmrLookForHotWire.Enabled = true;

        }//End TurnOnTimerToLookForESC

        /// <summary>
        /// Parses the selected generation's image text into hex records. It then passes every data
        /// record (Type 0) through HexRecord.xor in file order, starting with key 7 and feeding
        /// each returned key into the next call, with 0xD as the second argument. Records of other
        /// types are skipped and do not advance the key, so changing the order of data records
        /// changes every record after them.
        /// </summary>
        public HexRecord[] GetFlash(bool isGen3HotWire)
        {
            if (isGen3HotWire)
            {
                HexRecord[] Records = HexRecord.CreateHexRecords(_softwareToUpdateHotWireToGen3);
                byte xorkey = 7;

                for (int i = 0; i < Records.Length; i++)
                {
                    if (Records[i].Type == 0)
                        xorkey = Records[i].xor(xorkey, 0xD);
                }

                return Records;

            }
            else
            {
                HexRecord[] Records = HexRecord.CreateHexRecords(_softwareToUpdateHotWireToGen2);
                byte xorkey = 7;

                for (int i = 0; i < Records.Length; i++)
                {
                    if (Records[i].Type == 0)
                        xorkey = Records[i].xor(xorkey, 0xD);

                }

                return Records;

            }//End if else

            
        }//End GetFlash

        /// <summary>
        /// Always parses the generation-2 image and skips the xor pass, returning the records
        /// exactly as CreateHexRecords produced them.
        /// </summary>
        public HexRecord[] GetFlashNoXorKey()
        {
            HexRecord[] Records = HexRecord.CreateHexRecords(_softwareToUpdateHotWireToGen2);

            return Records;

        }//End GetFlashNoXorKey

        /// <summary>
        /// Saves the processed records for one generation through SaveHexRecordToFile. On any
        /// failure it drops the device and the state manager, so the next timer tick starts a fresh
        /// search.
        /// </summary>
        private void OutputFlashToFile(bool isGen3)
        {
            try
            {
                HexRecord[] records = this.GetFlash(isGen3);
                this.SaveHexRecordToFile(records);
            }
            catch (Exception)
            {
                _commDevice = null;
                _statemgr = null;

                int type = 5; //turn OFF buttons
                string msgReturned = MyMessageBox.ShowBox(type, "Error Saving Flash to file!", 255, 0, 0);

            }

        }//End OutputFlashToFile

        /// <summary>
        /// Starts the in-progress box on trd4, builds the records, then erases, uploads and
        /// installs them, and closes the device. It then waits up to 40 seconds for the adapter to
        /// come back and checks that it reports the expected version. Any exception drops the
        /// device and state manager, shows a shutdown message and closes the form.
        /// </summary>
        private void UpdateHotWireToNewFirmware(bool hotWireGen3)
        {
            try
            {
                //Put up message that update is happening
                System.Threading.ThreadStart start5 = new System.Threading.ThreadStart(this.ThreadTask4);
                trd4 = new System.Threading.Thread(start5);
                trd4.IsBackground = true;
                trd4.Name = "USBUpdate";
                trd4.Start();

                // The records are built before the erase, so an image that fails to parse aborts
                // the update before the adapter's flash is touched.
                HexRecord[] records = this.GetFlash(hotWireGen3);

                _commDevice.USBEraseFlash();
                _commDevice.USBUploadHexRecords(records);
                _commDevice.USBInstallFlash();

                try
                {
                    _commDevice.Close();
                }
                catch (CommException)
                {

                    Debug.WriteLine("Close failed");

                }

                _commDevice = null;

                Debug.WriteLine("Done with the update");

                String modelOfHW = "HotWire";

                // Blocks until the user dismisses the in-progress box running on trd4.
                trd4.Join();

                // Eight attempts five seconds apart give the adapter up to 40 seconds to reappear
                // after installing the new firmware.
                for (int i = 0; i < 8; i++)
                {
                    Debug.WriteLine("Waiting on Device Enumeration");

                    System.Threading.Thread.Sleep(5000);
                    try
                    {
                        devices = CommDevice.GetDevices();

                        foreach (CommDevice c in devices)
                        {
                            // Devices are matched by name. Every device that does not match is
                            // closed, and if more than one matches, the last one in the list is
                            // kept.
                            if (c.GetName().Equals(modelOfHW)) //Assuming this will find the selected device that we want to update all over again
                            {
                                _commDevice = c;
                            }
                            else
                            {
                                c.Close(); //don't want to have multiple USB devices open
                                Debug.WriteLine("Couldn't find the HotWire");
                            }


                        }//End foreach
                    }
                    catch (Exception)
                    {
                        Debug.WriteLine("Couldn't Find HotWire after Update");
                    }

                    if (_commDevice != null)
                    {
                        break;
                    }//End if not null

                }//End for

                if (_commDevice == null)
                {
                    throw new CommException("Unable to find HotWire");
                }

                int newUSBVersionInfo = _commDevice.USBGetVersion();

                // The version the adapter reports must equal the database target for its
                // generation. Example: a generation-2 target of 2010 and a reported version of
                // 2008 throw here, which leads to the shutdown path.
                if (newUSBVersionInfo != (hotWireGen3 ? newBLEversion : newUSBversion))
                {
                    throw new CommException("HotWire USB Update may have failed");
                }

                string deviceVersionIdNumber = _commDevice.USBGetVersion().ToString();

                label2.Text = "Updated to " + deviceVersionIdNumber;

            }
            catch (Exception)
            {
                _commDevice = null;
                _statemgr = null;

                int type = 5; //turn OFF buttons
                string msgReturned = MyMessageBox.ShowBox(type, "Shutting down.", 255, 0, 0);
                if (msgReturned.Equals("1"))
                {
                }

                Close();

            }

        }//End UpdateHotWireToNewFirmware

        private void SaveHexRecordToFile(HexRecord[] records)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            try
            {
                // SpecialFolder.Personal is the user's Documents folder, so the dialog opens
                // there.
                string desktopPath =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                sfd.InitialDirectory = desktopPath;
                sfd.Filter = "Hex Data (*.txt)|*.txt";
                sfd.FilterIndex = 1;
                sfd.RestoreDirectory = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                string fileName = sfd.FileName;

                try
                {
                    StreamWriter rdr = new StreamWriter(fileName, false, System.Text.Encoding.ASCII);
                    for (int i = 0; i < records.Length; i++)
                    {
                        byte[] data = records[i].Data;
                        // BitConverter gives "0A-FF", and removing the dashes leaves the compact
                        // form.
                        string str = BitConverter.ToString(data).Replace("-", string.Empty);
                        rdr.WriteLine(str);
                    }

                    rdr.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }

        }//End SaveHexRecordToFile

        //Opens the settings form that matches the connected ESC
        private void HotWireIsConnectedCheckWhichESCConnected()
        {
            // Stops polling, reads the bootloader version and removes three characters at index 4
            // to get the ID. Example: "B1F0abc" becomes "B1F0". A known ID hides this form,
            // registers it with the state manager and opens the matching settings form. An unknown
            // ID restarts polling, and a null read is caught below and does the same.
            try
            {
                tmrLookForHotWire.Enabled = false;
                bootloaderVersion = _commDevice.GetBootloaderVersion();


                Debug.Write("Found the ESC ");
                Debug.WriteLine(bootloaderVersion);

                // The bootloader string must be at least seven characters long. Any characters
                // after the seventh are kept, so a longer string cannot match any case.
                String myId = bootloaderVersion.Remove(4, 3);

                Debug.WriteLine(myId);

                //Switch ID to show correct ESC connected
                switch (myId)
                {
                    // Each case follows the same order: hide this form, register it with
                    // _statemgr, then create the child form on that same state manager. Polling
                    // stays off while the child form is open.
                    case "B1F0":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        Form2 f2 = new Form2(_statemgr);
                        f2.Show();
                        Debug.WriteLine("Controller B1F Verified");
                        break;
                    case "B1R0":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        Form2 f3 = new Form2(_statemgr);
                        f3.Show();
                        Debug.WriteLine("Controller B1R Verified");
                        break;
                    case "FXF0":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormFX f4 = new FormFX(_statemgr);
                        f4.Show();
                        Debug.WriteLine("Controller FXF Verified");
                        break;
                    case "FXR0":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormFX f5 = new FormFX(_statemgr);
                        f5.Show();
                        Debug.WriteLine("Controller FXR Verified");
                        break;
                    case "80TM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f6 = new FormR1(_statemgr);
                        f6.Show();
                        Debug.WriteLine("Controller R1 Verified");
                       break;
                    case "8STM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f7 = new FormR1(_statemgr);
                        f7.Show();
                        Debug.WriteLine("Controller RS Verified");
                        break;
                    case "MSTM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f8 = new FormR1(_statemgr);
                        f8.Show();
                        Debug.WriteLine("Controller RX8 Verified");
                        break;
                    case "8XTM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f9 = new FormR1(_statemgr);
                        f9.Show();
                        Debug.WriteLine("Controller RSX Verified");
                        break;
                    case "R2TM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f10 = new FormR1(_statemgr);
                        f10.Show();
                        Debug.WriteLine("Controller RSG2 Verified");
                        break;
                    case "RPTM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f11 = new FormR1(_statemgr);
                        f11.Show();
                        Debug.WriteLine("Controller RSSpec1 Verified");
                        break;
                    case "SPTM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f12 = new FormR1(_statemgr);
                        f12.Show();
                        Debug.WriteLine("Controller RSSpec2 Verified");
                        break;
                    case "M2TM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f13 = new FormR1(_statemgr);
                        f13.Show();
                        Debug.WriteLine("Controller RX8 G2 Verified");
                        break;
                    case "M3TM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f14 = new FormR1(_statemgr);
                        f14.Show();
                        Debug.WriteLine("Controller RX8 G2.2 Verified");
                        break;
                    case "M4TM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f15 = new FormR1(_statemgr);
                        f15.Show();
                        Debug.WriteLine("Controller RX8 G3 Verified");
                        break;
                    case "QSTM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f16 = new FormR1(_statemgr);
                        f16.Show();
                        Debug.WriteLine("Controller RX4 Verified");
                        break;
                    case "8YTM":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormR1 f17 = new FormR1(_statemgr);
                        f17.Show();
                        Debug.WriteLine("Controller RSX G2 Verified");
                        break;

                    //Minirage
                    case "25S2":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormMR f18 = new FormMR(_statemgr);
                        f18.Show();
                        Debug.WriteLine("Controller Mini Rage Verified");
                        break;
                    case "25S3":
                        this.Visible = false;
                        _statemgr.AddFormReference(this);
                        FormMR f19 = new FormMR(_statemgr);
                        f19.Show();
                        Debug.WriteLine("Controller Mini Rage V2 verified");
                        break;

                    // An unrecognized ID re-enables the timer, so identification is retried on the
                    // next tick.
                    default:
                        Debug.WriteLine("Controller Not Identified");
                        tmrLookForHotWire.Enabled = true;
                        break;

                }//End Switch
            }
            catch (System.NullReferenceException ex)
            {
                Console.WriteLine("{0} No ESC connected, exception caught.", ex);
                tmrLookForHotWire.Enabled = true;
            }//End Catch
        }//End HotWireIsConnectedCheckWhichESCConnected

        /// <summary>
        /// Shows a "checking" box on trd1, then requires both a network check and an HTTP 200 from
        /// the site. It then compares the website's minor version with hotwireVersion and, if the
        /// user agrees, compares major versions and opens the download page for a major update.
        /// Every path joins trd1 before showing its own box and re-enables the timer at the end.
        /// Parse errors from Convert.ToInt16 are not caught here.
        /// </summary>
        private void NagTheUserAboutCheckingForUpdates()
            {
                //put thread that says "Looking For Connection to Network"
                System.Threading.ThreadStart start1 = new System.Threading.ThreadStart(this.ThreadTask1);
                trd1 = new System.Threading.Thread(start1);
                trd1.IsBackground = true;
                trd1.Name = "Look for network connection";
                trd1.Start();

                if (IsNetworkConnected())
                {
                    Debug.WriteLine("Network Connection Detected");

                    if (ConnectionAvailable("http://www.escvendor.example"))
                    {
                        string latestMinorVersionNumberOnWebsite = GetLatestHotWireVersionNumberFromWebsite(latestversionnumberURL);
                        Debug.WriteLine(latestMinorVersionNumberOnWebsite, "Minor version from Web is");

                        //Wait for thread
                        trd1.Join();

                        //Compare version @ HotWire start point aka hotwireVersion and latest version number on the website
                        if (System.Convert.ToInt16(latestMinorVersionNumberOnWebsite) > hotwireVersion)
                        {
                            // Example: a website value of "3" with hotwireVersion 2 offers the
                            // update. With hotwireVersion 10000, set earlier when a major version
                            // is pending, the same "3" falls to the no-new-version branch.
                            string msgReturned = MyMessageBox.ShowBox("A new version of software is \navailable! Do you want to \ndownload the newest version?", 255, 0, 0);
                            //msgReturned is either Yes or No here
                            if (msgReturned.Equals("1")) //Yes button
                            {
                                this.Visible = false;

                                //put thread that says "Connected To Network, Pulling down files"
                                System.Threading.ThreadStart start2 = new System.Threading.ThreadStart(this.ThreadTask2);
                                trd2 = new System.Threading.Thread(start2);
                                trd2.IsBackground = true;
                                trd2.Name = "Download";
                                // trd2 is joined immediately, so this only waits for the user to
                                // dismiss the "Downloading Updates" box; no file is fetched
                                // between the start and the join.
                                trd2.Start();

                                //Wait for thread
                                trd2.Join();

                                //Check for major version changes
                                string latestMajorVersionNumberOnWebsite = GetMajorVersionNumberFromWebsite(latestmajorversionumberURL);
                                Debug.WriteLine(latestMajorVersionNumberOnWebsite, "Major version from Web is");
                                // A website major version above hotwiremajorVersion opens the
                                // download address through OpenMajorUpdateDownload, on the UI thread.
                                if (System.Convert.ToInt16(latestMajorVersionNumberOnWebsite) > hotwiremajorVersion)
                                {

                                    OpenMajorUpdateDownload();

                                }//End If Major version update available


                                this.Visible = true;

                            }//End If Yes
                            if (msgReturned.Equals("2")) //No button
                            {
                                //nothing

                            }//End no button
                        }//End if website version is newer
                        else
                        {
                            // The version is shown as major.minor.bugfix using the current fields.
                            // For example, with hotwireVersion 3 after the database read it reads
                            // 11.3.101.
                            string msgReturnedVersion = MyMessageBox.ShowBox("No new version of ESC software is " 
                                                                                + "\navailable for this HotWire (V " 
                                                                                + hotwiremajorVersion.ToString() + "."
                                                                                + hotwireVersion.ToString() + "."
                                                                                + bugfixVersion.ToString()
                                                                                + "). Do you want to go to Lanravan's website to look for a newer HotWire version?" 
                                                                                , 255, 0, 0);

                            //OK button
                            if (msgReturnedVersion.Equals("1")) 
                            {
                                //Open Website
                                System.Diagnostics.Process.Start(CURRENT_WEB_URL);                        
                            }
                            //Cancel button
                             if (msgReturnedVersion.Equals("2"))
                            {
                                //nothing
                            }//End If

                        }//End if else website vesion same older
                    }
                    else
                    {
                        //Wait for thread
                        trd1.Join();

                        //No One home at website
                        int type = 3; //turn OFF buttons
                        string msgReturned = MyMessageBox.ShowBox(type, "Unable to connect to website, try again later.", 255, 0, 0);


                    }  //End if ConnectionAvailable
                }
                else  //If Network Connected
                {
                    //Wait for thread
                    trd1.Join();

                    //No One home at website
                    int type = 3; //turn OFF buttons
                    string msgReturned = MyMessageBox.ShowBox(type, "Unable to check for updates, try again later.", 255, 0, 0);

                }//End if else network connected

                //always enable the timer at the end of this function
                Debug.WriteLine("Enabling HotWire/ESC Timer in nagger");
                // This runs on every path through the method, which is why FormHW_Load can enable
                // the timer again without any harm.
                tmrLookForHotWire.Enabled = true;


            }//End NagTheUserAboutCheckingForUpdates

        /// <summary>
        /// Sends an eight-byte LED pattern in which only the first byte is 0xFC. The array starts
        /// out zeroed by new, and any device error is swallowed.
        /// </summary>
        private void SetLEDs()
        {
            int len = 8; //LED_COUNT;
            byte[] leds = new byte[8];
            int sleep = 0;

            //fills LED info to send to HW to set LEDs
            try
            {
                for(int i = 0; i < len; i++) //set to 0
                {
                    leds[i] = 0x0000;
                    i = i + 1;
                }

                leds[0] = 0xFC;
                _commDevice.SetLEDDisplay(sleep, leds, 0);
            }
            catch
            {
                Debug.WriteLine("Unable to Set LEDs");
            }


        }//End SetLEDs

        /// <summary>
        /// Returns the first byte that TestServo(0) sends back, or 0 when the call throws, so a 0
        /// result cannot be told apart from a failure.
        /// </summary>
        private byte ServoTest()
        {
            int servo = 0;
            byte val = 0;
            try
            {
                byte[] values = _commDevice.TestServo(servo);
                val = values[0];

                return val;
            }
            catch
            {
                Debug.WriteLine("Unable to Test Servo");
                return val;
            }

        }//End ServoTest
        #endregion

        #region GUI Event Handlers

        /// <summary>
        /// Polling is paused while the modal box is open and resumed when the user presses either
        /// button; any other return value leaves the timer off.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            //Turn off timer
            tmrLookForHotWire.Enabled = false;

            //Display Message Box for help and version number
            string msgReturnedVersion = "";
            msgReturnedVersion = MyMessageBox.ShowBox("Lanravan HotWire Version " + (hotwiremajorVersion.ToString() + "."
                                                                                + hotwireVersion.ToString() + "."
                                                                                + bugfixVersion.ToString()
                                                                                + "\nFor Product Support Contact:"
                                                                                + "\nsupport@escvendor.example"
                                                                                + "\nor www.escvendor.example/hotwire.html")
                                                      , 255, 255, 255);

            //OK button
            if (msgReturnedVersion.Equals("1"))
            {
                tmrLookForHotWire.Enabled = true;
            }
            //Cancel button
            if (msgReturnedVersion.Equals("2"))
            {
                tmrLookForHotWire.Enabled = true;

            }//End Button Check

        }//End btnHelp_Click

        /// <summary>
        /// Runs on the caller's thread. It opens the zip download address with the shell's
        /// default handler and shows the message of a Win32Exception only when its
        /// ErrorCode equals the constant tested; other Win32Exceptions are dropped.
        /// </summary>
        private void OpenMajorUpdateDownload() //Open Webbie Page if Major Update available
        {
            string sURL;
            sURL = @"http://www.escvendor.example/hotwire/downloads/latest/LanravanHotWire.zip";
            try
            {

                System.Diagnostics.Process.Start(sURL);
            }
            catch (System.ComponentModel.Win32Exception noBrowser)
            {
                if (noBrowser.ErrorCode == -2147467259)
                    MessageBox.Show(noBrowser.Message);
            }
            catch (System.Exception other)
            {
                MessageBox.Show(other.Message);
            }

        }//End OpenMajorUpdateDownload

        /// <summary>
        /// Body of trd1. The thread ends only when this box closes, and
        /// NagTheUserAboutCheckingForUpdates waits for that with Join before showing its result.
        /// </summary>
        private void ThreadTask1() //Task to Check For Websites
        {
            int type = 5; //turn OFF buttons
            string msgReturned = MyMessageBox.ShowBox(type, "Checking Website For Updates.", 255, 0, 0);
            if (msgReturned.Equals("1"))
            {
            }
            if (msgReturned.Equals("2"))
            {
            }
        }//End ThreadTask1

        /// <summary>
        /// Body of trd2, shown with box type 20.
        /// </summary>
        private void ThreadTask2() //Task to Download Updates
        {
            int type = 20;
            string msgReturned = MyMessageBox.ShowBox(type, "Downloading Updates", 255, 0, 0);
            if (msgReturned.Equals("1"))
            {
            }
            if (msgReturned.Equals("2"))
            {
            }
        }//End ThreadTask2

        /// <summary>
        /// Asks about a major update and, on OK, downloads the zip package into the current working
        /// directory. Download errors are not caught here.
        /// </summary>
        private void ThreadTask3()
        {
            string msgReturned = MyMessageBox.ShowBox("A Major Update is available and requires uninstalling/reinstalling the HotWire software.  Choose OK to download file LanravanHotWire.zip, go to www.escvendor.example for reinstall info.", 255, 0, 0);
            //msgReturned is either OK or Cancel here
            if (msgReturned.Equals("1")) //OK
            {
                //Download the zip file
                WebClient myWebClient = new WebClient();

                myWebClient.DownloadFile(@"http://www.escvendor.example/hotwire/downloads/latest/LanravanHotWire.zip", " LanravanHotWire.zip"); 

            }//End OK Button "1"
            if (msgReturned.Equals("2")) //Cancel button
            {
                Debug.WriteLine("Skipping zip file download");
            }//End if msgReturned == 2

        }//End ThreadTask3

        /// <summary>
        /// Body of trd4. The box stays up during erase, upload and install, and
        /// UpdateHotWireToNewFirmware joins this thread before it starts waiting for
        /// re-enumeration.
        /// </summary>
        private void ThreadTask4() //Task to show the update in progress
        {
            int type = 5; 
            string msgReturned = MyMessageBox.ShowBox(type, "Performing HotWire Update, Do Not Disconnect!", 255, 0, 0);
            if (msgReturned.Equals("1"))
            {
            }
        }//End ThreadTask4

        /// <summary>
        /// Shows the same kind of type-5 box, with a message saying the update is complete.
        /// </summary>
        private void ThreadTask5() //Task to show the update is complete
        {
            int type = 5; 
            string msgReturned = MyMessageBox.ShowBox(type, "HotWire Update Complete", 255, 0, 0);
            if (msgReturned.Equals("1"))
            {
            }
        }//End ThreadTask5

        /// <summary>
        /// Shows the same version and support box as the Help button, but without touching the
        /// timer.
        /// </summary>
        private void ThreadTask6() //Task to lay out HW information
        {
            //Display Message Box for help and version number
            string msgReturned = "";
            msgReturned = MyMessageBox.ShowBox("Lanravan HotWire Version " + (hotwiremajorVersion.ToString() + "."
                                                                                + hotwireVersion.ToString() + "."
                                                                                + bugfixVersion.ToString()
                                                                                + "\nFor Product Support Contact:"
                                                                                + "\nsupport@escvendor.example"
                                                                                + "\nor www.escvendor.example/hotwire.html")
                                                      , 255, 255, 255);

            //OK button
            if (msgReturned.Equals("1"))
            { }

            //Cancel button
            if (msgReturned.Equals("2"))
            {
            }//End Button Check
        }//End ThreadTask6

        /// <summary>
        /// Runs every 1000 ms while enabled. With no device it needs exactly one USB device: it
        /// adopts that device, builds the state manager, reads the firmware version and flashes it
        /// if older than the database target. With zero or several devices it shows a message and
        /// closes. With a device it drops the device if it has become invalid, and once the device
        /// reports a connection it identifies the controller.
        /// </summary>
        private void tmrLookForHotWire_Tick(object sender, EventArgs e)
        {
            //If no comm device then look for one
            if (_commDevice == null)
            {
                try
                {
                    devices = CommDevice.GetDevices(); //LibUsb

                    Debug.WriteLine(devices.Length);

                    // Zero devices and more than one device both end with a message and Close.
                    // Only a single device continues.
                    if (devices.Length == 1) //Make sure there's only one device!  Throw exception error later if no HW found, and die if more than one HW found.
                    {

                        bool hotwiregen3 = false;
                        //We found a device
                        _commDevice = devices[0];

                        _statemgr = new StateManager(_commDevice); //The comm device is in the state manager now

                        Debug.WriteLine(" is my device name", _commDevice.GetName());

                        // The version is read twice. Only the second read is timed, and its value
                        // is the one shown and compared.
                        int deviceVersion = _commDevice.USBGetVersion();

                        Debug.Write("HotWire Version is ");
                        Debug.WriteLine(deviceVersion);

                        //Time the read/transaction, adds enough delay to account for ESC power up time
                        var watch = System.Diagnostics.Stopwatch.StartNew();
                        deviceVersion = _commDevice.USBGetVersion();
                        watch.Stop();
                        var ticks = watch.ElapsedTicks;
                        Debug.Write("Time to Write/Read is " + ticks);

                        label2.Text = "Current Firmware: " + deviceVersion;

                        // The generation is chosen from the decimal text of the version. Example:
                        // 3005 starts with "3" and is generation 3, while 2008 is generation 2.
                        if (deviceVersion.ToString().StartsWith("3"))
                            hotwiregen3 = true;
                        else
                            hotwiregen3 = false;

                        //Check for firmware update here
                        if (deviceVersion != -1)
                        {
                            //Check for any updates in the DB, if so update then shut down form and allow user to hook up there ESC
                            //Once updates done, the hotwire needs to be disconnected by user
                            tmrLookForHotWire.Enabled = false;
                            // Generation 2 is updated when the target is higher,
                            // updateUSBxpressToHID is true and the version is not 2001, 2002 or
                            // 2006. Generation 3 is updated whenever newBLEversion is higher.
                            // Example: a device at 2004 with a target of 2010 is updated, while a
                            // device at 2002 never is.
                            if ((!hotwiregen3 && (newUSBversion > deviceVersion) && updateUSBxpressToHID && (deviceVersion != 2001 && deviceVersion != 2002 && deviceVersion != 2006))  || 
                                  (hotwiregen3 && (newBLEversion > deviceVersion))) 
                            {
                                this.Visible = false;
                                int type = 7; //turn ON buttons
                                string msgReturned = MyMessageBox.ShowBox(type, "New HotWire software is available, this will NOT update your ESC software.  Preparing to update, do not disconnect HotWire until update is complete!", 255, 0, 0);
                                if (msgReturned.Equals("1")) //ok button
                                {
                                }
                                Debug.WriteLine("Updating HotWire");
                                // Blocks the UI thread through erase, upload and up to 40 seconds
                                // of re-enumeration. On failure this call closes the form itself,
                                // and the tick ends there.
                                UpdateHotWireToNewFirmware(hotwiregen3);
                                if (IsDisposed)
                                    return;
                                this.Visible = true;


                                type = 7; //turn ON buttons
                                msgReturned = MyMessageBox.ShowBox(type, "Congratulations, the HotWire update has completed successfully! The software will now shut down, you will need to disconnect the HotWire, then restart the software.", 255, 0, 0);
                                if (msgReturned.Equals("1")) //ok
                                {
                                    _commDevice = null;
                                    _statemgr = null;

                                    Close(); //Kicks in formclosing where the comdevice will eventually get cleaned up on our end

                                }//Ok button check

                            }//End if firmware update check

                            //Don't need anything else here, comm device doesn't really need to be closed
                            tmrLookForHotWire.Enabled = true;

                        }
                        else
                        {
                            // A version of -1 drops the device and closes the form without showing
                            // any message.
                            _commDevice = null;
                            _statemgr = null;

                            Close();
                        }

                    }
                    else if (devices.Length == 0)
                    {
                        tmrLookForHotWire.Enabled = false;

                        Debug.WriteLine("HotWire/ESC not found");

                        int type = 6; //Set to OK only
                        string msgReturned = MyMessageBox.ShowBox(type, "Unable to find the HotWire!  Check that the HotWire is connected and the USB cable is plugged into the computer, then try restarting the HotWire software!", 255, 0, 0);
                        if (msgReturned.Equals("1")) //ok Button
                        {
                        }
                        Close();
                    }
                    else
                    {
                        Debug.WriteLine("Found too many HotWire/ESCs");

                        int type = 6; //Set to OK only
                        string msgReturned = MyMessageBox.ShowBox(type, "Found too many USB devices, disconnect all unneccessary USB devices then try restarting the HotWire software!", 255, 0, 0);
                        if (msgReturned.Equals("1")) //ok Button
                        {
                        }

                        Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the search clears _commDevice and re-enables the timer,
                    // so the next tick searches again. _statemgr keeps whatever value it had.
                    Console.WriteLine("No device connected, caught exception.", ex);
                    tmrLookForHotWire.Enabled = true;
                    _commDevice = null;

                }//End device search Try/Catch

            }//End Device search
            else
            {
                // An invalid device is forgotten together with the state manager and the
                // bootloader version, and the next tick searches again.
                if (!_commDevice.IsValid())
                {
                    _commDevice = null;
                    bootloaderVersion = null;
                    _statemgr = null;
                }//End if Com Device No Longer Valid

            }//End if-else

            //If a device is found, validate it is a lanravan device and that it is the correct one
            if (_commDevice != null)
            {
                // Identification is attempted only while IsConnected(2) returns true.
                // Identification stops the timer, which stays off unless the ID is unknown or
                // unreadable.
                if (_commDevice.IsConnected(2))
                {
                    this.InvokeIfRequired(HotWireIsConnectedCheckWhichESCConnected);

                }//End if device is connected

            }//End if _commDevice != null
        }//End ComTimer
        /// <summary>
        /// Timer ticks already run on the UI thread, so normally the delegate is called directly.
        /// Invoke is used only when a call comes from another thread.
        /// </summary>
        private void InvokeIfRequired(MethodInvoker m)
        {
            if (this.InvokeRequired)
                this.Invoke(m);
            else
                m.Invoke();
        }//End InvokeIfRequired

        /// <summary>
        /// Handler for the Data Logs button. With an adapter found, this form is hidden and
        /// registered, and FormGraphMain opens on the shared state manager. Without one, this form
        /// closes instead.
        /// </summary>
        private void buttonDataLogs_Click(object sender, EventArgs e)
        {
            //Turn off timer
            tmrLookForHotWire.Enabled = false;

            //Hide this form
            this.Visible = false;

            //Show next form
            if (_statemgr != null)
            {
                _statemgr.AddFormReference(this);
                Form FormMain = new FormGraphMain(_statemgr);
                FormMain.Show();
            }
            else
            {
                Close();
            }//End if else
        }//End buttonDataLogs_Click

         /// <summary>
         /// Handler for the Servo GUI button. It expects the timer to have found an adapter
         /// already, because _statemgr is used without a null check.
         /// </summary>
         private void buttonServoGUI_Click(object sender, EventArgs e)
        {
            //Turn off stuff
            tmrLookForHotWire.Enabled = false;
            this.Visible = false;

            //Show Servo Test Form
            _statemgr.AddFormReference(this);
            Servo.FormServoTest f = new Servo.FormServoTest(_statemgr);
            f.Show();

            Debug.WriteLine("Showing Servo Test Form");

        }//End buttonServoGUI_Click
        #endregion

    }
}
