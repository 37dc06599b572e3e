/*
 * Builds and runs a borderless settings console whose controls are all created in code, positioned
 * by hand at a fixed 1.25 scale, and shown or hidden page by page. The constructor creates the
 * controls, loads values, picks the start page from Form1.m_pageIndex and calls pageInit. pageInit
 * resets shared texts, hides most page controls, lays everything out again, applies the
 * restrictions for a plain user (Form1.gIsUser), and then shows the controls of the page in
 * config_state. The three main buttons set config_state and call RefreshDisplay, which runs
 * pageInit again, so each page switch rebuilds the whole layout. Static helpers scale coordinates,
 * resize button images and nudge controls sideways when translated texts grow longer.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace FACons_Torritix
{
    public partial class Form2 : System.Windows.Forms.Form
    {
        /// <summary>
        /// The order matters: the constructor treats every value after advanced, up to
        /// enhancedSecurityPage, as a sub-page. The values 0 to 10 are read straight from an
        /// integer page index.
        /// </summary>
        private enum config_states { security, webPassword, advanced, bioDBlist, viewLogs, manageProgramExceptions, manageWebSites, cameraSettings, cameraProperties, recognitionPage, enhancedSecurityPage }

        /// <summary>
        /// These statics are shared by every Form2 instance; baseButtonimg140 and
        /// baseButtonimgOver140 can be replaced with widened copies by MyResizeButtonWGraphic and
        /// the advanced page, and those copies then stay for the rest of the process.
        /// </summary>
        public static string baseFont = "Arial";
        public static Color ButtonColor = Color.Black;
        public static Color ButtonOverColor = Color.White;
        public static Bitmap configButtonimg = FACons_Torritix.Properties.Resources.configButtonimg;
        public static Bitmap configButtonimgOver = FACons_Torritix.Properties.Resources.configButtonimgOver;
        public static Bitmap baseButtonimg140 = FACons_Torritix.Properties.Resources.baseButtonimg140;
        public static Bitmap baseButtonimgOver140 = FACons_Torritix.Properties.Resources.baseButtonimgOver140;

        // Security levels by slider position, and the locking and user presence times (seconds)
        // by locking-time slider position.
        private static readonly int[] secLevels = { 1, 2, 3, 5 };
        private static readonly int[] lockingTimes = { 0, 5, 10, 15, 30, 60, 120, 300, 600 };
        /// <summary>
        /// SliderVal2uppmTime indexes this table with locktime_trackBar's position, whose range is
        /// set from lockingTimes, so both tables must keep the same length.
        /// </summary>
        private static readonly int[] uppmTimes = { 30, 60, 120, 180, 300, 600, 900, 1200, 1800 };

        /// <summary>
        /// Stored by the constructor and not read anywhere in this code.
        /// </summary>
        private Form1 m_parent;
        private config_states config_state = config_states.security;
        /// <summary>
        /// Assigned only by the constructor here, and set to security when the form opens on a
        /// sub-page.
        /// </summary>
        private config_states prevconfig_state = config_states.security;
        /// <summary>
        /// Set once by the constructor; when true, pageInit hides the three main buttons and the
        /// version text, and labels the cancel button Back.
        /// </summary>
        private bool hideMainButtons = false;
        /// <summary>
        /// pageInit maps m_cur_seclevel to a slider position through secLevels and also casts it to
        /// svifNS.svif.SecurityLevelType. It maps m_cur_lockingtime, in seconds, through
        /// lockingTimes.
        /// </summary>
        private int m_cur_seclevel, m_ini_seclevel, m_cur_lockingtime, m_ini_lockingtime, m_cur_uppmtime;
        /// <summary>
        /// pageInit sets m_uppmIsEdit back to false on each pass.
        /// </summary>
        private bool m_uppmIsEdit, m_confirmingSecurityLevel, m_confirmingSecurityLevel2, m_confirmingLockingTime;
        private bool m_ini_webPassword, m_ini_balloonMessages, m_ini_hideTrayIcon, m_ini_picturelog, m_ini_requirePasswords;
        private int m_cur_recoStrength, m_ini_recoStrength, m_cur_secfac, m_ini_secfac;
        private string m_ini_cameraName, m_cur_disableOnProgList, m_ini_disableOnProgList;
        private bool m_cur_disableOnProg, m_ini_disableOnProg, m_cur_disableOnFullScreen, m_ini_disableOnFullScreen;
        /// <summary>
        /// buttonModifiedList is created the first time MyResizeButtonWGraphic runs and records
        /// which buttons it has already widened.
        /// </summary>
        private Hashtable biodbNames, buttonModifiedList;
        private ArrayList SSO_list;
        /// <summary>
        /// -1 matches the ListBox value for no selected item.
        /// </summary>
        private int webSitelist_curSel = -1;
        private System.Threading.Thread cameraPropsThread;
        private bool showVideo = false;
        // Made once: pageInit and the program exceptions page put these on every visit.
        private readonly Font button_1Font = new Font( baseFont, 14.0f, FontStyle.Bold, GraphicsUnit.Pixel ),
            progExlist_button1Font = new Font( baseFont, 11.0f, FontStyle.Bold, GraphicsUnit.Pixel ),
            progExlist_textbox1Font = new Font( baseFont, 12.0f, FontStyle.Regular, GraphicsUnit.Pixel );

        private Label topMsg, FAVersion_msg, mainMsg, hdr_1, hdr_2, hdr_3, hdr_4, hdr_5, seclevel_hdr1, webPassword_hdr1,
            bioDBlist_hdr1, bioDBlist_hdr2, bioDBlist_hdr3, balloonMessages_hdr1, HideTrayIcon_hdr1, recoStrength_hdr1,
            webSite_hdr1, requirePasswords_hdr1, picturelog_hdr1, secfac_hdr1, secfacPage_hdr1, addUser_hdr1, accounts_hdr1,
            enhancedSecurity_hdr1, recognition_hdr1, hardware_hdr1, exceptions_hdr1, logs_hdr1, locktime_hdr1, locktime_hdr2, locktime_msg1;
        private LinkLabel checkForUpdates_link, addUser_link, accounts_link, enhancedSecurity_link, recognition_link,
            hardware_link1, hardware_link2, exceptions_link, logs_link, webSite_link, secfac_link;
        private Button securityButton, webPasswordButton, advancedButton, okButton, cancelButton, loadDefaults_button1,
            logDBlist_button1, button_1, button_2, button_3, webSitelist_button1, webSitelist_button2, learnButton;
        private TextBox textBox_1, textBox_2, textBox_3;
        private CheckBox checkBox_1, checkBox_2, uppm_enabled;
        private GroupBox groupBox_1, webPassword_groupBox1, balloonMessages_groupBox1, HideTrayIcon_groupBox1, picturelog_groupBox1, requirePasswords_groupBox1;
        private RadioButton radio_1, radio_2, webPassword_enable1, webPassword_enable2, balloonMessages_enable1, balloonMessages_enable2,
            HideTrayIcon_enable1, HideTrayIcon_enable2, picturelog_enable1, picturelog_enable2, requirePasswords_enable1, requirePasswords_enable2;
        private ListBox bioDBlist_list, webSitelist_list;
        private GListBox logDBlist_list;
        private ValueTrackBar seclevel_trackBar, locktime_trackBar, recoStrength_trackBar, secfac_trackBar;
        private Timer timerSecLevel, timerDelayLocking;

        // Sub-pages reuse the controls above under these names.
        private ListBox progExlist_list, cameraSettings_list;
        private Label progExlist_hdr1, progExlist_hdr2, progExlist_hdr3, progExlist_hdr4, cameraSettings_hdr1, cameraSettings_hdr2,
            cameraSettings_hdr3, cameraProps_hdr1, cameraProps_hdr2, recognitionPage_hdr1, recognitionPage_hdr2, recognitionPage_hdr3,
            enhancedSecurityPage_hdr1, enhancedSecurityPage_hdr2, enhancedSecurityPage_hdr3, logDBlist_hdr1, logDBlist_hdr2, logDBlist_hdr3;
        private CheckBox progExlist_fullscreen, webSitelist_checkbox2;
        private Button progExlist_button1;
        private GroupBox progExlist_groupBox1;
        private RadioButton progExlist_radio1, progExlist_radio2;
        private TextBox progExlist_textbox1, webSitelist_textbox1, webSitelist_textbox2, webSitelist_textbox3;

        /// <summary>
        /// The order of steps is required: InitializeComponent must create the controls before
        /// loadMainValues and pageInit use them. config_state is taken from the page index only
        /// after the values are loaded. For example, a page index of 4 is viewLogs, which is above
        /// advanced (2), so the main buttons are hidden and cancel reads Back. An index outside 0
        /// to 10 fails the range test and reaches the default branch of pageInit's switch, which
        /// shows the security page.
        /// </summary>
        public Form2( Form1 parent )
        {
            m_parent = parent;
            InitializeComponent();
            loadMainValues();
            // The start page comes from the command line; a sub-page goes back to the security page.
            config_state = (config_states)Form1.m_pageIndex;
            if ( config_state > config_states.advanced && config_state <= config_states.enhancedSecurityPage )
            {
                hideMainButtons = true;
                prevconfig_state = config_states.security;
            }
            pageInit();
        }

        /// <summary>
        /// Creates each control, adds it to the form and hooks its handlers, but leaves positions
        /// to pageInit. AutoScaleMode.None stops WinForms from rescaling, so the 1.25 factor in the
        /// MySized helpers is the only scaling. SuspendLayout and ResumeLayout(false) batch the
        /// many Controls.Add calls. The labels get AutoSize with a maximum width of 475 pixels (380
        /// × 1.25), so long texts wrap instead of running off the form. The slider ranges come from
        /// the table lengths: 0–3 for the security levels and 0–8 for the locking times. button_2,
        /// button_3, the two web site buttons and learnButton are created with no Click handler.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            // Form1's bitmap shows wherever this form shows its background.
            BackColor = TransparencyKey = Color.FromArgb( 230, 230, 230 );
            FormClosed += new FormClosedEventHandler( Form2_FormClosed );

            foreach ( Label l in new Label[] { topMsg = new Label(), FAVersion_msg = new Label(), mainMsg = new Label(), hdr_1 = new Label(), hdr_2 = new Label(),
                hdr_3 = new Label(), hdr_4 = new Label(), hdr_5 = new Label(), seclevel_hdr1 = new Label(), webPassword_hdr1 = new Label(),
                bioDBlist_hdr1 = new Label(), bioDBlist_hdr2 = new Label(), bioDBlist_hdr3 = new Label(), balloonMessages_hdr1 = new Label(),
                HideTrayIcon_hdr1 = new Label(), recoStrength_hdr1 = new Label(), webSite_hdr1 = new Label(), requirePasswords_hdr1 = new Label(),
                picturelog_hdr1 = new Label(), secfac_hdr1 = new Label(), secfacPage_hdr1 = new Label(), addUser_hdr1 = new Label(),
                accounts_hdr1 = new Label(), enhancedSecurity_hdr1 = new Label(), recognition_hdr1 = new Label(), hardware_hdr1 = new Label(),
                exceptions_hdr1 = new Label(), logs_hdr1 = new Label(), locktime_hdr1 = new Label(), locktime_hdr2 = new Label(), locktime_msg1 = new Label() } )
            {
                l.AutoSize = true;
                l.MaximumSize = MySizedSize( 380, 0 );
                Controls.Add( l );
            }
            topMsg.Font = new Font( baseFont, 18.0f, FontStyle.Bold, GraphicsUnit.Pixel );
            topMsg.Click += new EventHandler( topMsg_Click );
            mainMsg.Visible = false;

            checkForUpdates_link = NewLink( checkForUpdates_link_LinkClicked );
            addUser_link = NewLink( addUser_link_LinkClicked );
            accounts_link = NewLink( accounts_link_LinkClicked );
            enhancedSecurity_link = NewLink( enhancedSecurity_link_LinkClicked );
            recognition_link = NewLink( recognition_link_LinkClicked );
            hardware_link1 = NewLink( hardware_link1_LinkClicked );
            hardware_link2 = NewLink( hardware_link2_LinkClicked );
            exceptions_link = NewLink( exceptions_link_LinkClicked );
            logs_link = NewLink( logs_link_LinkClicked );
            webSite_link = NewLink( webSite_link_LinkClicked );
            secfac_link = NewLink( secfac_link_LinkClicked );

            securityButton = NewButton( securityButton_Click, configButtonimg, MySizedSize( 120, 36 ) );
            securityButton.MouseEnter += new EventHandler( securityButton_MouseEnter );
            securityButton.MouseLeave += new EventHandler( securityButton_MouseLeave );
            webPasswordButton = NewButton( webPasswordButton_Click, configButtonimg, MySizedSize( 120, 36 ) );
            webPasswordButton.Text = "Web Logins";
            webPasswordButton.MouseEnter += new EventHandler( webPasswordButton_MouseEnter );
            webPasswordButton.MouseLeave += new EventHandler( webPasswordButton_MouseLeave );
            advancedButton = NewButton( advancedButton_Click, configButtonimg, MySizedSize( 120, 36 ) );
            advancedButton.Text = "Advanced";
            advancedButton.MouseEnter += new EventHandler( advancedButton_MouseEnter );
            advancedButton.MouseLeave += new EventHandler( advancedButton_MouseLeave );
            okButton = NewButton( okButton_Click, baseButtonimg140, new Size( 114, 30 ) );
            cancelButton = NewButton( cancelButton_Click, baseButtonimg140, new Size( 114, 30 ) );
            loadDefaults_button1 = NewButton( loadDefaults_button1_Click, baseButtonimg140, new Size( 114, 30 ) );
            logDBlist_button1 = NewButton( logDBlist_button1_Click, baseButtonimg140, new Size( 114, 30 ) );
            button_1 = NewButton( button_1_Click, baseButtonimg140, new Size( 114, 30 ) );
            button_2 = NewButton( null, baseButtonimg140, new Size( 114, 30 ) );
            button_3 = NewButton( null, baseButtonimg140, new Size( 114, 30 ) );
            webSitelist_button1 = NewButton( null, baseButtonimg140, new Size( 114, 30 ) );
            webSitelist_button2 = NewButton( null, baseButtonimg140, new Size( 114, 30 ) );
            learnButton = NewButton( null, baseButtonimg140, new Size( 114, 30 ) );
            learnButton.Visible = false;

            foreach ( TextBox t in new TextBox[] { textBox_1 = new TextBox(), textBox_2 = new TextBox(), textBox_3 = new TextBox() } )
            {
                t.Size = MySizedSize( 160, 20 );
                Controls.Add( t );
            }
            foreach ( CheckBox c in new CheckBox[] { checkBox_1 = new CheckBox(), checkBox_2 = new CheckBox(), uppm_enabled = new CheckBox() } )
            {
                c.Size = MySizedSize( 240, 20 );
                Controls.Add( c );
            }
            uppm_enabled.Visible = false;

            groupBox_1 = NewGroup( out radio_1, out radio_2 );
            webPassword_groupBox1 = NewGroup( out webPassword_enable1, out webPassword_enable2 );
            balloonMessages_groupBox1 = NewGroup( out balloonMessages_enable1, out balloonMessages_enable2 );
            HideTrayIcon_groupBox1 = NewGroup( out HideTrayIcon_enable1, out HideTrayIcon_enable2 );
            picturelog_groupBox1 = NewGroup( out picturelog_enable1, out picturelog_enable2 );
            requirePasswords_groupBox1 = NewGroup( out requirePasswords_enable1, out requirePasswords_enable2 );

            bioDBlist_list = new ListBox();
            webSitelist_list = new ListBox();
            webSitelist_list.SelectedIndexChanged += new EventHandler( webSitelist_list_SelectedIndexChanged );
            logDBlist_list = new GListBox();
            Controls.AddRange( new Control[] { bioDBlist_list, webSitelist_list, logDBlist_list } );

            seclevel_trackBar = NewSlider( 0, secLevels.Length - 1, seclevel_trackBar_ValueChanged );
            locktime_trackBar = NewSlider( 0, lockingTimes.Length - 1, locktime_trackBar_ValueChanged );
            recoStrength_trackBar = NewSlider( 0, 10, recoStrength_trackBar_ValueChanged );
            secfac_trackBar = NewSlider( 0, 7, secfac_trackBar_ValueChanged );

            timerSecLevel = new Timer();
            timerSecLevel.Tick += new EventHandler( timerSecLevel_Tick );
            timerDelayLocking = new Timer();
            timerDelayLocking.Tick += new EventHandler( timerDelayLocking_Tick );
            ResumeLayout( false );
        }

        /// <summary>
        /// Returns an auto-sized LinkLabel that is already on the form, with its click handler
        /// attached.
        /// </summary>
        private LinkLabel NewLink( LinkLabelLinkClickedEventHandler clicked )
        {
            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.LinkClicked += clicked;
            Controls.Add( link );
            return link;
        }

        /// <summary>
        /// Makes a flat, borderless image button with its own bold 13-pixel font. A null click
        /// leaves the button with no Click handler. The size is taken as given, so callers choose
        /// between a scaled size (main buttons) and a raw 114×30.
        /// </summary>
        private Button NewButton( EventHandler click, Bitmap image, Size size )
        {
            Button b = new Button();
            b.Image = image;
            b.Size = size;
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = 0;
            b.ForeColor = ButtonColor;
            b.Font = new Font( baseFont, 13.0f, FontStyle.Bold, GraphicsUnit.Pixel );
            if ( click != null )
                b.Click += click;
            Controls.Add( b );
            return b;
        }

        /// <summary>
        /// Both radio buttons are placed in one GroupBox, so WinForms lets only one of them be
        /// checked at a time. The group is 212×25 pixels after scaling and each button is 100×25.
        /// The second button sits at x 100, set by pageInit.
        /// </summary>
        private GroupBox NewGroup( out RadioButton first, out RadioButton second )
        {
            GroupBox g = new GroupBox();
            g.Size = MySizedSize( 170, 20 );
            g.Controls.Add( first = new RadioButton() );
            g.Controls.Add( second = new RadioButton() );
            first.Size = second.Size = MySizedSize( 80, 20 );
            Controls.Add( g );
            return g;
        }

        /// <summary>
        /// Sets the range before hooking the ValueChanged handler, then puts the slider on the
        /// form.
        /// </summary>
        private ValueTrackBar NewSlider( int minimum, int maximum, ValueChangedEventHandler changed )
        {
            ValueTrackBar t = new ValueTrackBar();
            t.Minimum = minimum;
            t.Maximum = maximum;
            t.ValueChanged += changed;
            Controls.Add( t );
            return t;
        }

        /// <summary>
        /// Centres f in the primary screen's working area, which leaves out the taskbar, using f's
        /// current size, so it must run after the form is sized. For example, a 1280×1024 area with
        /// a 780×610 form gives a location of (250, 207).
        /// </summary>
        public static void CenterScreen( Form f )
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            f.Location = new Point( area.Left + ( area.Width - f.Width ) / 2, area.Top + ( area.Height - f.Height ) / 2 );
        }

        /// <summary>
        /// Array.IndexOf gives -1 for a level that is not in secLevels, and Math.Max turns that
        /// into 0. For example, level 3 maps to 2, but level 4 maps to 0, the lowest position.
        /// </summary>
        private int seclevel2sliderpos( int level )
        {
            return Math.Max( 0, Array.IndexOf( secLevels, level ) );
        }

        /// <summary>
        /// This is the inverse of seclevel2sliderpos. The slider's maximum is secLevels.Length - 1,
        /// so the index stays in range; position 3 gives level 5.
        /// </summary>
        private int sliderpos2seclevel()
        {
            return secLevels[seclevel_trackBar.Value];
        }

        // The first position whose time is at least the given one, else the last.
        private int lockingTime2SliderVal( int seconds )
        {
            // For example, 20 seconds goes past 0, 5, 10 and 15 and stops at position 4 (30 s). 0
            // gives 0, and 1000 stops at the last position, 8 (600 s).
            int pos = 0;
            while ( pos < lockingTimes.Length - 1 && lockingTimes[pos] < seconds )
                pos++;
            return pos;
        }

        private int SliderVal2lockingTime()
        {
            // Position 4 gives 30 seconds.
            return lockingTimes[locktime_trackBar.Value];
        }

        private int SliderVal2uppmTime()
        {
            // The same slider position is read against uppmTimes, so position 4 gives 300 seconds
            // here.
            return uppmTimes[locktime_trackBar.Value];
        }

        /// <summary>
        /// Resets the locking slider to one step per table entry (0–8) before pageInit sets its
        /// Value from m_cur_lockingtime.
        /// </summary>
        private void setlocktime_trackBarLabels()
        {
            locktime_trackBar.Minimum = 0;
            locktime_trackBar.Maximum = lockingTimes.Length - 1;
            locktime_trackBar.TickFrequency = 1;
        }

        /// <summary>
        /// Rebuilds the whole form for config_state and runs on each page change. It resets shared
        /// texts and enabled states, hides most page controls, sets every position again, applies
        /// the plain-user restrictions, decides which main buttons show, and finally lets the
        /// page's case turn on its own controls. Because positions are reset at the top, the
        /// relative shifts made later in the switch (MyShiftByLabel, the 10-pixel nudge) do not
        /// build up over repeated visits.
        /// </summary>
        private void pageInit()
        {
            FAVersion_msg.Text = string.Format( svifNS.svif.callTRL( "FastAccess Version {0}" ), svifNS.svif.callGetProgramVersion() );
            FAVersion_msg.Visible = true;
            this.checkForUpdates_link.Text = svifNS.svif.callTRL( "Check for Updates" );
            // A page may have disabled OK or the text boxes, so they are turned back on here
            // before the new page is drawn.
            this.okButton.Enabled = true;
            this.okButton.Text = svifNS.svif.callTRL( "&OK" );
            this.textBox_1.Enabled = this.textBox_2.Enabled = this.textBox_3.Enabled = true;
            // GraphicsUnit.Pixel makes button_1Font's 14 a device-pixel size. It is not passed
            // through the 1.25 scale that the layout uses.
            this.button_1.Font = button_1Font;

            // All the assignments in this chain take the same false value. Each page case below
            // turns back on only what it uses. mainMsg, learnButton and uppm_enabled are not in
            // this list.
            hdr_1.Visible = hdr_2.Visible = hdr_3.Visible = hdr_4.Visible = hdr_5.Visible = seclevel_hdr1.Visible = webPassword_hdr1.Visible = bioDBlist_hdr1.Visible = bioDBlist_hdr2.Visible = bioDBlist_hdr3.Visible = balloonMessages_hdr1.Visible = HideTrayIcon_hdr1.Visible = recoStrength_hdr1.Visible = groupBox_1.Visible = webPassword_enable1.Visible = webPassword_enable2.Visible = HideTrayIcon_enable1.Visible = HideTrayIcon_enable2.Visible = webSite_hdr1.Visible = requirePasswords_hdr1.Visible = picturelog_hdr1.Visible = secfac_hdr1.Visible = secfacPage_hdr1.Visible = addUser_hdr1.Visible = checkForUpdates_link.Visible = webSitelist_button1.Visible = webSitelist_button2.Visible = loadDefaults_button1.Visible = logDBlist_button1.Visible = button_1.Visible = button_2.Visible = button_3.Visible = textBox_1.Visible = textBox_2.Visible = textBox_3.Visible = checkBox_1.Visible = checkBox_2.Visible = webSitelist_list.Visible = logDBlist_list.Visible = secfac_trackBar.Visible = bioDBlist_list.Visible = webPassword_groupBox1.Visible = requirePasswords_groupBox1.Visible = picturelog_groupBox1.Visible = balloonMessages_groupBox1.Visible = HideTrayIcon_groupBox1.Visible = locktime_trackBar.Visible = seclevel_trackBar.Visible = recoStrength_trackBar.Visible = addUser_link.Visible = accounts_link.Visible = enhancedSecurity_link.Visible = recognition_link.Visible = hardware_link1.Visible = hardware_link2.Visible = exceptions_link.Visible = logs_link.Visible = webSite_link.Visible = secfac_link.Visible = locktime_hdr2.Visible = locktime_msg1.Visible = locktime_hdr1.Visible = hdr_1.Visible = hdr_2.Visible = hdr_3.Visible = false;

            accounts_hdr1.Visible = false;
            enhancedSecurity_hdr1.Visible = false;
            recognition_hdr1.Visible = false;
            hardware_hdr1.Visible = false;
            exceptions_hdr1.Visible = false;
            logs_hdr1.Visible = false;
            // Clears the edit flag on every page change.
            m_uppmIsEdit = false;

            // Positions are in unscaled units and MySizedPoint truncates them after scaling, so
            // (367, 418) becomes (458, 522). Several buttons share OK's spot at (258, 418), and
            // the current page decides which of them is visible.
            cancelButton.Location = MySizedPoint( 367, 418 );
            okButton.Location = MySizedPoint( 258, 418 );
            webSitelist_button1.Location = MySizedPoint( 258, 418 );
            webSitelist_button2.Location = MySizedPoint( 258, 418 );
            loadDefaults_button1.Location = MySizedPoint( 75, 300 );
            logDBlist_button1.Location = MySizedPoint( 312, 150 );
            button_1.Location = MySizedPoint( 258, 418 );
            button_2.Location = MySizedPoint( 258, 418 );
            button_3.Location = MySizedPoint( 258, 418 );
            mainMsg.Location = MySizedPoint( 494, 395 );
            learnButton.Location = MySizedPoint( 53, 418 );

            // The title moves to (96, 148) after scaling; the other headers share one spot and
            // only one is shown per page.
            topMsg.Location = MySizedPoint( 77, 119 );
            hdr_1.Location = MySizedPoint( 208, 158 );
            hdr_2.Location = MySizedPoint( 208, 158 );
            hdr_3.Location = MySizedPoint( 208, 158 );
            hdr_4.Location = MySizedPoint( 208, 158 );
            hdr_5.Location = MySizedPoint( 208, 158 );

            seclevel_hdr1.Location = MySizedPoint( 208, 158 );
            webPassword_hdr1.Location = MySizedPoint( 202, 159 );
            bioDBlist_hdr1.Location = MySizedPoint( 77, 150 );
            bioDBlist_hdr2.Location = MySizedPoint( 77, 168 );
            bioDBlist_hdr3.Location = MySizedPoint( 78, 187 );
            balloonMessages_hdr1.Location = MySizedPoint( 202, 159 );
            HideTrayIcon_hdr1.Location = MySizedPoint( 202, 196 );
            recoStrength_hdr1.Location = MySizedPoint( 202, 150 );
            webSite_hdr1.Location = MySizedPoint( 202, 204 );
            requirePasswords_hdr1.Location = MySizedPoint( 77, 300 );
            picturelog_hdr1.Location = MySizedPoint( 77, 170 );
            secfac_hdr1.Location = MySizedPoint( 77, 190 );
            secfacPage_hdr1.Location = MySizedPoint( 78, 250 );
            addUser_hdr1.Location = MySizedPoint( 208, 335 );
            accounts_hdr1.Location = MySizedPoint( 204, 250 );
            enhancedSecurity_hdr1.Location = MySizedPoint( 204, 230 );
            recognition_hdr1.Location = MySizedPoint( 204, 350 );
            hardware_hdr1.Location = MySizedPoint( 204, 310 );
            exceptions_hdr1.Location = MySizedPoint( 204, 290 );
            logs_hdr1.Location = MySizedPoint( 204, 270 );

            textBox_1.Location = MySizedPoint( 280, 303 );
            textBox_2.Location = MySizedPoint( 280, 327 );
            textBox_3.Location = MySizedPoint( 280, 327 );
            checkBox_1.Location = MySizedPoint( 280, 351 );
            checkBox_2.Location = MySizedPoint( 280, 351 );
            locktime_hdr1.Location = MySizedPoint( 208, 285 );
            FAVersion_msg.Location = MySizedPoint( 70, 335 );
            locktime_msg1.Location = MySizedPoint( 208, 228 );
            locktime_hdr2.Location = MySizedPoint( 208, 300 );
            securityButton.Location = MySizedPoint( 73, 155 );
            webPasswordButton.Location = MySizedPoint( 73, 202 );
            advancedButton.Location = MySizedPoint( 73, 248 );
            checkForUpdates_link.Location = MySizedPoint( 72, 335 );
            addUser_link.Location = MySizedPoint( 284, 335 );
            accounts_link.Location = MySizedPoint( 288, 250 );
            enhancedSecurity_link.Location = MySizedPoint( 288, 230 );
            recognition_link.Location = MySizedPoint( 288, 350 );
            hardware_link1.Location = MySizedPoint( 288, 310 );
            hardware_link2.Location = MySizedPoint( 288, 327 );
            exceptions_link.Location = MySizedPoint( 288, 290 );
            logs_link.Location = MySizedPoint( 288, 270 );
            webSite_link.Location = MySizedPoint( 274, 204 );
            secfac_link.Location = MySizedPoint( 344, 160 );

            // Radio positions are relative to their GroupBox, not to the form.
            radio_1.Location = MySizedPoint( 0, 0 );
            radio_2.Location = MySizedPoint( 80, 0 );
            groupBox_1.Location = MySizedPoint( 204, 174 );

            webPassword_enable1.Location = MySizedPoint( 0, 0 );
            webPassword_enable2.Location = MySizedPoint( 80, 0 );
            webPassword_groupBox1.Location = MySizedPoint( 204, 174 );

            balloonMessages_enable1.Location = MySizedPoint( 0, 0 );
            balloonMessages_enable2.Location = MySizedPoint( 80, 0 );
            balloonMessages_groupBox1.Location = MySizedPoint( 204, 174 );

            // The HideTrayIcon pair is swapped: enable1 sits on the right because the advanced
            // page gives it the text "Disable", which keeps "Enable" on the left, as in the other
            // groups.
            HideTrayIcon_enable1.Location = MySizedPoint( 80, 0 );
            HideTrayIcon_enable2.Location = MySizedPoint( 0, 0 );
            HideTrayIcon_groupBox1.Location = MySizedPoint( 204, 211 );

            picturelog_enable1.Location = MySizedPoint( 0, 0 );
            picturelog_enable2.Location = MySizedPoint( 80, 0 );
            picturelog_groupBox1.Location = MySizedPoint( 204, 170 );

            requirePasswords_enable1.Location = MySizedPoint( 0, 0 );
            requirePasswords_enable2.Location = MySizedPoint( 80, 0 );
            requirePasswords_groupBox1.Location = MySizedPoint( 214, 300 );

            bioDBlist_list.Location = MySizedPoint( 77, 205 );

            this.seclevel_trackBar.Location = MySizedPoint( 204, 177 );
            this.locktime_trackBar.Location = MySizedPoint( 205, 321 );
            this.recoStrength_trackBar.Location = MySizedPoint( 200, 166 );
            this.secfac_trackBar.Location = MySizedPoint( 74, 205 );

            webSitelist_list.Location = MySizedPoint( 77, 205 );
            logDBlist_list.Location = MySizedPoint( 77, 205 );

            // The form's client area becomes 780×610 pixels.
            this.ClientSize = MySizedSize( 624, 488 );

            bioDBlist_list.Size = MySizedSize( 363, 69 );
            webSitelist_list.Size = MySizedSize( 363, 69 );
            logDBlist_list.Size = MySizedSize( 363, 173 );

            // With the minimum and maximum set to the same value, AutoSize cannot change this
            // label from 453×23.
            bioDBlist_hdr3.MaximumSize = MySizedSize( 363, 19 );
            bioDBlist_hdr3.MinimumSize = MySizedSize( 363, 19 );
            bioDBlist_hdr3.Size = MySizedSize( 363, 19 );

            // The minimum size keeps the security slider from being made smaller than 301×65.
            this.seclevel_trackBar.Size = MySizedSize( 241, 52 );
            this.seclevel_trackBar.MinimumSize = MySizedSize( 241, 52 );
            this.locktime_trackBar.Size = MySizedSize( 241, 45 );
            this.recoStrength_trackBar.Size = MySizedSize( 241, 45 );
            this.secfac_trackBar.Size = MySizedSize( 241, 45 );
            // Caps the label at 293 pixels wide so its text wraps above the locking slider.
            this.locktime_hdr2.MaximumSize = MySizedSize( 235, 20 );

            setlocktime_trackBarLabels();

            // A plain user still sees some of these controls on the user settings page, but they
            // are greyed out rather than hidden.
            if ( Form1.gIsUser )
            {
                recoStrength_hdr1.Enabled = recoStrength_trackBar.Enabled = false;

                accounts_hdr1.Enabled = false;
                accounts_link.Enabled = false;
                enhancedSecurity_hdr1.Enabled = false;
                enhancedSecurity_link.Enabled = false;
                recognition_hdr1.Enabled = false;
                recognition_link.Enabled = false;
                logs_hdr1.Enabled = false;
                logs_link.Enabled = false;
                exceptions_hdr1.Enabled = false;
                exceptions_link.Enabled = false;
                hardware_hdr1.Enabled = false;
                hardware_link1.Enabled = false;
                hardware_link2.Enabled = false;
                addUser_hdr1.Enabled = false;
                addUser_link.Enabled = false;
                seclevel_hdr1.Enabled = seclevel_trackBar.Enabled = false;
                locktime_hdr2.Enabled = locktime_msg1.Enabled = locktime_hdr1.Enabled = this.locktime_trackBar.Enabled = false;
                secfac_hdr1.Enabled = false;
                picturelog_groupBox1.Enabled = false;
                checkForUpdates_link.Enabled = false;
            }

            // Forces these controls to repaint after their size, range or enabled state changed.
            seclevel_trackBar.Invalidate();
            locktime_trackBar.Invalidate();
            addUser_hdr1.Invalidate();

            // On a sub-page opened directly, the user cannot switch pages, so cancel reads Back.
            if ( hideMainButtons )
            {
                this.securityButton.Visible = false;
                this.webPasswordButton.Visible = false;
                this.advancedButton.Visible = false;
                this.FAVersion_msg.Visible = false;
                cancelButton.Text = svifNS.svif.callTRL( "&Back" );
            }
            else
            {
                // For a plain user, the security button becomes the entry to the admin console
                // (see securityButton_Click). It is shown only when svifNS.svif.UACIsEnabled()
                // returns true.
                if ( Form1.gIsUser )
                {
                    this.securityButton.Text = svifNS.svif.callTRL( "Admin Console" );
                    this.securityButton.Visible = true;
                    this.advancedButton.Visible = false;
                    this.webPasswordButton.Visible = false;
                    if ( !svifNS.svif.UACIsEnabled() )
                    {
                        this.securityButton.Visible = false;
                    }
                }
                else
                {
                    this.securityButton.Text = svifNS.svif.callTRL( "Security" );
                    this.securityButton.Visible = true;
                    this.webPasswordButton.Visible = true;
                    this.advancedButton.Visible = true;
                }
                this.FAVersion_msg.Visible = true;
                cancelButton.Text = svifNS.svif.callTRL( "&Cancel" );
                // All three buttons are reset to the inactive look; the page's case then
                // highlights its own button.
                SetConfigButtonState( securityButton, false );
                SetConfigButtonState( webPasswordButton, false );
                SetConfigButtonState( advancedButton, false );
            }

            // Each main page fills in its controls here; each sub-page hands off to its own
            // method.
            switch ( config_state )
            {
                case config_states.security:
                default:
                    seclevel_trackBar.Value = seclevel2sliderpos( m_cur_seclevel );
                    locktime_trackBar.Value = lockingTime2SliderVal( m_cur_lockingtime );
                    topMsg.Text = svifNS.svif.callTRL( "Configuration Console: Security" );
                    seclevel_hdr1.Text = svifNS.svif.callTRL( "Security Level Adjustment" );
                    seclevel_hdr1.Visible = true;
                    // Set for the Balanced and Convenient levels. When true, the Add User row is
                    // shown.
                    bool fShiftTVLabel = false;

                    // A value that matches no listed level falls into the default branch and shows
                    // the turned-off message.
                    switch ( (svifNS.svif.SecurityLevelType)m_cur_seclevel )
                    {
                        case svifNS.svif.SecurityLevelType.Disabled:
                        default:
                            locktime_msg1.Text = svifNS.svif.callTRL( "FastAccess is turned off." );
                            locktime_msg1.Visible = true;
                            break;
                        case svifNS.svif.SecurityLevelType.Balanced:
                            fShiftTVLabel = true;
                            locktime_msg1.Text = svifNS.svif.callTRL( "A recognized face will login or unlock the computer." );
                            locktime_msg1.Visible = true;
                            ShowUPPMSlider();
                            break;
                        case svifNS.svif.SecurityLevelType.Convenient:
                            fShiftTVLabel = true;
                            locktime_msg1.Text = svifNS.svif.callTRL( "The computer will switch to the Vista account of a recognized face." );
                            locktime_msg1.Visible = true;
                            ShowUPPMSlider();
                            break;
                        // Only this level shows the locking slider, and a plain user has it hidden
                        // again just below.
                        case svifNS.svif.SecurityLevelType.Continuous:
                            locktime_hdr1.Text = svifNS.svif.callTRL( "Continuous Security Lockout Setting" );
                            locktime_hdr1.Visible = true;
                            locktime_msg1.Text = svifNS.svif.callTRL( "Continuous Security will lock your computer when your face is out of view of the camera" );
                            locktime_msg1.Visible = true;
                            locktime_hdr2.Text = svifNS.svif.callTRL( "Use the timer below to adjust lock timing" );
                            locktime_hdr2.Visible = true;
                            locktime_trackBar.Visible = true;
                            if ( Form1.gIsUser )
                            {
                                locktime_hdr1.Visible = false;
                                locktime_hdr2.Visible = false;
                                locktime_trackBar.Visible = false;
                            }
                            break;
                    }
                    // The user settings page: fShiftTVLabel is cleared so the Add User row never
                    // shows for a user, and the vault, websites, biometrics and notification rows
                    // are placed in a column from y 254 to 346.
                    if ( Form1.gIsUser )
                    {
                        fShiftTVLabel = false;
                        topMsg.Text = svifNS.svif.callTRL( "User Settings" );
                        webPassword_hdr1.Text = svifNS.svif.callTRL( "Web Login Vault:" );
                        webPassword_hdr1.Visible = true;
                        webPassword_enable1.Text = svifNS.svif.callTRL( "Enable" );
                        webPassword_enable1.Visible = true;
                        webPassword_enable2.Text = svifNS.svif.callTRL( "Disable" );
                        webPassword_groupBox1.Visible = true;
                        webPassword_enable2.Visible = true;
                        webSite_hdr1.Text = svifNS.svif.callTRL( "Websites:" );
                        webSite_hdr1.Visible = true;
                        webSite_link.Text = svifNS.svif.callTRL( "Manage My Websites" );
                        webSite_link.Visible = true;

                        accounts_hdr1.Text = svifNS.svif.callTRL( "Biometrics:" );
                        accounts_hdr1.Visible = true;
                        accounts_link.Text = svifNS.svif.callTRL( "View or Delete Enrollment" );
                        accounts_link.Visible = true;
                        accounts_hdr1.Location = MySizedPoint( 210, 310 );
                        // A translated link text longer than 33 characters starts 20 units further
                        // left, at 350 pixels instead of 375. The English text has 25 characters
                        // and takes the 375 position.
                        if ( accounts_link.Text.Length > 33 )
                        {
                            accounts_link.Location = MySizedPoint( 280, 310 );
                        }
                        else
                        {
                            accounts_link.Location = MySizedPoint( 300, 310 );
                        }
                        accounts_link.BackColor = Color.FromArgb( 190, 190, 190 );
                        accounts_link.Enabled = true;

                        webSite_hdr1.Location = MySizedPoint( 210, 290 );
                        webSite_link.Location = MySizedPoint( 300, 290 );
                        // "Websites:" has 9 characters, which is under MyShiftByLabel's
                        // 16-character threshold, so the English link stays in place.
                        MyShiftByLabel( webSite_link, webSite_hdr1 );
                        webSite_link.BackColor = Color.FromArgb( 185, 185, 185 );

                        webPassword_hdr1.Location = MySizedPoint( 210, 254 );
                        webPassword_groupBox1.Location = MySizedPoint( 210, 270 );

                        balloonMessages_hdr1.Text = svifNS.svif.callTRL( "Notification Messages:" );
                        balloonMessages_hdr1.Visible = true;
                        balloonMessages_enable1.Text = svifNS.svif.callTRL( "Enable" );
                        balloonMessages_enable1.Visible = true;
                        balloonMessages_enable2.Text = svifNS.svif.callTRL( "Disable" );
                        balloonMessages_groupBox1.Visible = true;
                        balloonMessages_enable2.Visible = true;

                        balloonMessages_hdr1.Location = MySizedPoint( 210, 330 );
                        balloonMessages_groupBox1.Location = MySizedPoint( 210, 346 );
                    }

                    // "Add User:" is under 16 characters, so in English the link is not shifted.
                    if ( fShiftTVLabel )
                    {
                        addUser_hdr1.Text = svifNS.svif.callTRL( "Add User:" );
                        addUser_hdr1.Visible = true;
                        addUser_link.Text = svifNS.svif.callTRL( "Vista Account Management" );
                        MyShiftByLabel( addUser_link, addUser_hdr1 );

                        addUser_link.Visible = true;
                    }
                    // Highlights the Security button as the current page; the slider is shown for
                    // users too, but it is disabled.
                    this.SetConfigButtonState( securityButton, true );
                    this.seclevel_trackBar.Visible = true;
                    break;
                // Shows the web login vault switch and the link to the website list.
                case config_states.webPassword:
                    topMsg.Text = svifNS.svif.callTRL( "Web Logins" );
                    webPassword_hdr1.Text = svifNS.svif.callTRL( "Web Login Vault:" );
                    webPassword_hdr1.Visible = true;
                    webPassword_enable1.Text = svifNS.svif.callTRL( "Enable" );
                    webPassword_enable1.Visible = true;
                    webPassword_enable2.Text = svifNS.svif.callTRL( "Disable" );
                    webPassword_groupBox1.Visible = true;
                    webPassword_enable2.Visible = true;
                    webSite_hdr1.Text = svifNS.svif.callTRL( "Websites:" );
                    webSite_hdr1.Visible = true;
                    webSite_link.Text = svifNS.svif.callTRL( "Manage My Websites" );
                    MyShiftByLabel( webSite_link, webSite_hdr1 );
                    webSite_link.Visible = true;
                    this.SetConfigButtonState( webPasswordButton, true );
                    break;
                // Lists the settings and the links to the sub-pages; checkForUpdates_link takes
                // the spot next to the version text, and the version text is hidden.
                case config_states.advanced:
                    topMsg.Text = svifNS.svif.callTRL( "Configuration Console: Advanced" );

                    checkForUpdates_link.Visible = true;
                    FAVersion_msg.Visible = false;

                    balloonMessages_hdr1.Text = svifNS.svif.callTRL( "Notification Messages:" );
                    balloonMessages_hdr1.Visible = true;
                    balloonMessages_enable1.Text = svifNS.svif.callTRL( "Enable" );
                    balloonMessages_enable1.Visible = true;
                    balloonMessages_enable2.Text = svifNS.svif.callTRL( "Disable" );
                    balloonMessages_groupBox1.Visible = true;
                    balloonMessages_enable2.Visible = true;

                    HideTrayIcon_hdr1.Text = svifNS.svif.callTRL( "System Tray Icon:" );
                    HideTrayIcon_hdr1.Visible = true;
                    HideTrayIcon_enable1.Text = svifNS.svif.callTRL( "Disable" );
                    HideTrayIcon_enable1.Visible = true;
                    HideTrayIcon_enable2.Text = svifNS.svif.callTRL( "Enable" );
                    HideTrayIcon_groupBox1.Visible = true;
                    HideTrayIcon_enable2.Visible = true;
                    accounts_hdr1.Text = svifNS.svif.callTRL( "Biometrics:" );
                    accounts_hdr1.Visible = true;
                    accounts_link.Text = svifNS.svif.callTRL( "View or Delete Enrollment" );
                    if ( accounts_link.Text.Length > 35 )
                    {
                        // This shift is 10 raw pixels on an already scaled position. pageInit
                        // resets the link to (288, 250) at the top, so the shift does not repeat
                        // on later visits.
                        accounts_link.Location = new Point( accounts_link.Location.X - 10, accounts_link.Location.Y );
                    }
                    accounts_link.Visible = true;
                    enhancedSecurity_hdr1.Text = svifNS.svif.callTRL( "Security:" );
                    enhancedSecurity_hdr1.Visible = true;
                    enhancedSecurity_link.Text = svifNS.svif.callTRL( "Face + Password" );
                    enhancedSecurity_link.Visible = true;
                    recognition_hdr1.Text = svifNS.svif.callTRL( "Recognition:" );
                    recognition_hdr1.Visible = true;
                    recognition_link.Text = svifNS.svif.callTRL( "Modify Strength" );
                    recognition_link.Visible = true;
                    logs_hdr1.Text = svifNS.svif.callTRL( "Logs:" );
                    logs_hdr1.Visible = true;
                    logs_link.Text = svifNS.svif.callTRL( "View or Delete Logs" );
                    logs_link.Visible = true;
                    exceptions_hdr1.Text = svifNS.svif.callTRL( "Auto-Disable:" );
                    exceptions_hdr1.Visible = true;
                    exceptions_link.Text = svifNS.svif.callTRL( "Manage Programs" );
                    MyShiftByLabel( exceptions_link, exceptions_hdr1 );
                    exceptions_link.Visible = true;
                    hardware_hdr1.Text = svifNS.svif.callTRL( "Hardware:" );
                    hardware_hdr1.Visible = true;
                    hardware_link1.Text = svifNS.svif.callTRL( "Camera Selection" );
                    hardware_link1.Visible = true;
                    // Camera Properties is usable only when the current level's number is above
                    // Disabled's.
                    hardware_link2.Enabled = m_cur_seclevel > (int)svifNS.svif.SecurityLevelType.Disabled;
                    hardware_link2.Text = svifNS.svif.callTRL( "Camera Properties" );
                    hardware_link2.Visible = true;
                    loadDefaults_button1.Visible = true;
                    loadDefaults_button1.Text = svifNS.svif.callTRL( "Load &Defaults" );
                    // "Load &Defaults" has 14 characters, so only a longer translation widens the
                    // button. Its width starts at a raw 114 and becomes 149 on the first widening,
                    // so the width check stops it from growing again on later visits. The image is
                    // made 159 wide. If that width differs from the shared base image, the static
                    // base images are also replaced with copies of that size.
                    if ( loadDefaults_button1.Text.Length > 16 )
                    {
                        if ( loadDefaults_button1.Size.Width == 114 )
                        {
                            loadDefaults_button1.Size = new Size( loadDefaults_button1.Size.Width + 35, loadDefaults_button1.Size.Height );
                            Size curSz = new Size( loadDefaults_button1.Size.Width, loadDefaults_button1.Size.Height );
                            curSz.Width += 10;
                            loadDefaults_button1.Image = MyResizeImage( loadDefaults_button1.Image, curSz );
                            if ( loadDefaults_button1.Image.Width != baseButtonimg140.Width )
                            {
                                baseButtonimg140 = MyResizeBitmap( baseButtonimg140, curSz );
                                baseButtonimgOver140 = MyResizeBitmap( baseButtonimgOver140, curSz );
                            }
                        }
                    }
                    this.SetConfigButtonState( advancedButton, true );
                    break;
                // Each sub-page is built by its own method after the shared reset above.
                case config_states.bioDBlist:
                    bioDBlistDoAdd();
                    break;
                case config_states.viewLogs:
                    viewLogsDoit();
                    break;
                case config_states.manageProgramExceptions:
                    manageProgramExceptionsDoit();
                    break;
                case config_states.manageWebSites:
                    manageWebSitesDoit();
                    break;
                case config_states.cameraSettings:
                    cameraSettingsDoit();
                    break;
                case config_states.cameraProperties:
                    cameraPropsDoit();
                    break;

                case config_states.recognitionPage:
                    recognitionPageDoit();
                    break;

                case config_states.enhancedSecurityPage:
                    enhancedSecurityPageDoit();
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the locking headers and slider together, following uppm_enabled.
        /// </summary>
        private void setUPPMSliderEnabled()
        {
            this.locktime_hdr1.Visible = this.locktime_hdr2.Visible = this.locktime_trackBar.Visible = uppm_enabled.Checked;
        }
        private void ShowUPPMSlider()
        {
        }
        /// <summary>
        /// Returns a new bitmap of the requested size with curbm stretched over it. The source is
        /// left as it is, and the caller owns the result.
        /// </summary>
        public static Bitmap MyResizeBitmap( Bitmap curbm, Size sz )
        {
            Bitmap result = new Bitmap( sz.Width, sz.Height );

            using ( Graphics g = Graphics.FromImage( result ) )
                g.DrawImage( curbm,
                    0, 0,
                    sz.Width, sz.Height );
            return result;
        }
        /// <summary>
        /// Same as MyResizeBitmap, but it takes any Image and returns a Bitmap.
        /// </summary>
        public static Image MyResizeImage( Image curi, Size sz )
        {
            Bitmap result = new Bitmap( sz.Width, sz.Height );

            using ( Graphics g = Graphics.FromImage( result ) )
                g.DrawImage( curi,
                    0, 0,
                    sz.Width, sz.Height );
            return result;
        }
        /// <summary>
        /// Scales by 1.25 and truncates, so 75 gives 93.
        /// </summary>
        public static int MySizedX( int x )
        {
            return (int)( x * 1.25 );
        }
        /// <summary>
        /// Each coordinate is scaled and then truncated toward zero, so (77, 119) gives (96, 148).
        /// </summary>
        public static Point MySizedPoint( int x, int y )
        {
            x = (int)( x * 1.25 );
            y = (int)( y * 1.25 );
            return new Point( x, y );
        }
        /// <summary>
        /// Uses the same truncation as MySizedPoint, so (363, 19) gives 453×23.
        /// </summary>
        public static Size MySizedSize( int x, int y )
        {
            x = (int)( x * 1.25 );
            y = (int)( y * 1.25 );
            return new Size( x, y );
        }
        /// <summary>
        /// Moves the link right, relative to where it is now, by raw pixels chosen from the text
        /// lengths. A label of 16–21 characters gives 60, one of 22 or more gives 70, and a link
        /// text over 25 characters gives 10 instead. For example, "Notification Messages:" (22
        /// characters) moves its link 70 pixels. Since the shift adds to the current position,
        /// callers must set the link's position first.
        /// </summary>
        public static void MyShiftByLabel( LinkLabel llbl, Label l )
        {
            String curStr = l.Text;
            if ( curStr.Length >= 16 )
            {
                int addx = 60;
                if ( curStr.Length >= 22 )
                {
                    addx = 70;
                }
                if ( llbl.Text.Length > 25 )
                {
                    addx = 10;
                }
                llbl.Location = new Point( llbl.Location.X + addx, llbl.Location.Y );
            }
        }
        /// <summary>
        /// For each character past 14, the check box moves 8 pixels left, plus 4. A 20-character
        /// text moves it left by (20 − 14) × 8 + 4 = 52.
        /// </summary>
        public static void MyShiftLeftByLabel( CheckBox cb )
        {
            String curStr = cb.Text;
            if ( curStr.Length > 14)
            {
                int subx = ( curStr.Length - 14 ) * 8 + 4;
                cb.Location = new Point( cb.Location.X - subx, cb.Location.Y );
            }
        }

        /// <summary>
        /// Each button is widened at most once; the hashtable records the buttons already handled,
        /// so calling again on every page visit does not grow it further. A text over 20 characters
        /// adds 8 pixels per extra character. The button is moved left by half that amount to keep
        /// its centre, and its image is stretched by the same amount. For example, 25 characters
        /// adds 40 and moves the button 20 left. The shared base images are also replaced when
        /// their width differs.
        /// </summary>
        public void MyResizeButtonWGraphic( Button btn )
        {
            if ( buttonModifiedList == null )
            {
                buttonModifiedList = new Hashtable();
            }
            if ( buttonModifiedList.Contains( btn ) == true )
            {
                return;
            }
            buttonModifiedList.Add( btn, btn );
            String curStr = btn.Text;
            if ( curStr.Length > 20 )
            {
                int addWidth = ( curStr.Length - 20 ) * 8;
                btn.Width = btn.Width + addWidth;
                btn.Location = new Point( btn.Location.X - addWidth / 2, btn.Location.Y );
                Size curSz = new Size( btn.Image.Width + addWidth, btn.Image.Height );
                btn.Image = MyResizeImage( btn.Image, curSz );
                if ( btn.Image.Width != baseButtonimg140.Width )
                {
                    baseButtonimg140 = MyResizeBitmap( baseButtonimg140, curSz );
                    baseButtonimgOver140 = MyResizeBitmap( baseButtonimgOver140, curSz );
                }
            }
        }

        /// <summary>
        /// Only texts of 7 to 12 characters move. The label moves right by half of (length − 6) ×
        /// 8, so a 10-character text moves 16 pixels. Shorter or longer texts stay where they are.
        /// </summary>
        public void MyMoveToRightOnSize( Label lbl )
        {
            String curStr = lbl.Text;
            if ( curStr.Length < 13 )
            {
                int addWidth = 0;
                if ( curStr.Length > 6 )
                {
                    addWidth = ( curStr.Length - 6 ) * 8;
                    lbl.Location = new Point( lbl.Location.X + addWidth / 2, lbl.Location.Y );
                }
            }
        }
        private void topMsg_Click( object sender, EventArgs e )
        {
        }

        public void ChooseFormType()
        {
            // Reading Handle creates the window handle if it does not exist yet, so this can run
            // before the form is shown.
            svifNS.svif.fTranslateStringsInDialog( this.Handle );
        }

        private void Form2_FormClosed( object sender, FormClosedEventArgs e )
        {
        }

        /// <summary>
        /// Redraws the current page by running the full layout reset in pageInit.
        /// </summary>
        private void RefreshDisplay()
        {
            pageInit();
        }


        /// <summary>
        /// For a plain user, this button opens the admin console. If nothing changed, or the user
        /// agrees to discard (the default answer is No), it starts the admin GUI and asks the
        /// application to exit. Application.Exit returns to this method, so RefreshDisplay still
        /// runs afterwards.
        /// </summary>
        private void securityButton_Click( object sender, EventArgs e )
        {
            config_state = config_states.security;
            if ( Form1.gIsUser )
            {
                if ( ChangesHaveBeenMade() == false || MessageBox.Show( svifNS.svif.callTRL( "Do you want to discard changes made?" ), svifNS.svif.callTRL( "Confirm Cancel" ), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2 ) == DialogResult.Yes )
                {
                    // Go to the main admin console.
                    svifNS.svif.startAdminGUI();
                    Application.Exit();
                }
            }
            RefreshDisplay();
        }

        /// <summary>
        /// Switches to the web logins page and rebuilds the layout.
        /// </summary>
        private void webPasswordButton_Click( object sender, EventArgs e )
        {
            config_state = config_states.webPassword;
            RefreshDisplay();
        }

        /// <summary>
        /// Switches to the advanced page and rebuilds the layout.
        /// </summary>
        private void advancedButton_Click( object sender, EventArgs e )
        {
            config_state = config_states.advanced;
            RefreshDisplay();
        }

        /// <summary>
        /// The active look, used for hover and for the current page, is the "over" image with
        /// ButtonOverColor text; the inactive look is the plain image with ButtonColor text.
        /// </summary>
        private void SetConfigButtonState( Button b, bool isactive )
        {
            if ( isactive )
            {
                b.Image = configButtonimgOver;
                b.ForeColor = ButtonOverColor;
            }
            else
            {
                b.Image = configButtonimg;
                b.ForeColor = ButtonColor;
            }
        }

        /// <summary>
        /// Highlights the button while the pointer is over it.
        /// </summary>
        private void securityButton_MouseEnter( object sender, EventArgs e )
        {
            SetConfigButtonState( (Button)sender, true );
        }

        /// <summary>
        /// The text colour goes back to ButtonColor in every case. The "over" image stays when the
        /// security page is current, so the current page keeps its image highlight after the
        /// pointer leaves.
        /// </summary>
        private void securityButton_MouseLeave( object sender, EventArgs e )
        {
            ( (Button)sender ).ForeColor = ButtonColor;
            if ( config_state == config_states.security )
                return;
            SetConfigButtonState( (Button)sender, false );
        }

        /// <summary>
        /// Highlights the web logins button while the pointer is over it.
        /// </summary>
        private void webPasswordButton_MouseEnter( object sender, EventArgs e )
        {
            SetConfigButtonState( (Button)sender, true );
        }
    }
}
