/*
 * Runs a borderless per-pixel-alpha window that shows a background bitmap and hosts a second,
 * topmost form (Form2) laid over it. Main makes a series of svifNS.svif checks, any of which can
 * end the program early, then reads a page index from the first argument and starts the message
 * loop. The constructor sizes and centers the window, sets the bitmap, then creates and shows the
 * companion form at the same location. The Move, Activated and Deactivate handlers keep that form
 * aligned and keep it topmost only while this window is active.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FACons_Torritix
{
	public class Form1 : PerPixelAlphaForm
	{
		private const int WM_SYSCOMMAND = 274;

        private const int SC_MAXIMIZE = 61488;
        private const int SC_MAXIMIZE2 = 61490;


		private System.ComponentModel.Container components;
		public Bitmap m_bitmap;
        private Form2 ctlForm;
		public bool m_myactive = false;
		public static string [] m_args;
		/// <summary>
		/// Set in Main before Form1 is built; stays 0 when there is no argument or it does not
		/// parse.
		/// </summary>
		public static int m_pageIndex = 0;
        public static bool gIsUser = false;

		public Form1()
		{
            AutoScaleMode = AutoScaleMode.None;
			InitializeComponent();
            // Replaces the fixed 522x506 set in InitializeComponent with the result of
            // Form2.MySizedSize.
            Size = Form2.MySizedSize(522, 506);

            Form2.CenterScreen(this);

            Icon = FACons_Torritix.Properties.Resources.App;
            Bitmap newBitmap;
            try
            {
                newBitmap = FACons_Torritix.Properties.Resources.guiBG;
                SetBitmap(newBitmap, 255);

                // Created only after SetBitmap succeeds, and placed at this window's location so
                // the two line up.
                ctlForm = new Form2(this);
                ctlForm.DesktopLocation = DesktopLocation;
                ctlForm.TopMost = true;
                ctlForm.ShowInTaskbar = false;
	            ctlForm.ChooseFormType();

                ctlForm.Show();
            }

            catch (System.ApplicationException ex)
            {
                MessageBox.Show(this, ex.Message, "Error with bitmap.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

                // Catch other errors.
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Could not open image file.", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Both catch blocks return first, so m_bitmap is replaced only on success, and the old
            // bitmap is disposed.
            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
            }
            m_bitmap = newBitmap;
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
	     	this.components = new System.ComponentModel.Container();
            Size = new Size(522, 506);
			this.StartPosition = FormStartPosition.Manual;
            this.Text = svifNS.svif.callTRL("FastAccess Configuration");
			this.Move += new EventHandler(Form_Move);
			Deactivate += new EventHandler(Form1_Deactivate);
			Activated += new EventHandler(Form1_Activated);
		}

		private void Form1_Activated(object sender, EventArgs e)
		{
			m_myactive = true;
			if( ctlForm != null)
				ctlForm.TopMost = true;
		}

		private void Form1_Deactivate(object sender, EventArgs e)
		{
			m_myactive = false;
			if( ctlForm != null)
				ctlForm.TopMost = false;
		}

		private void Form_Move(object sender, EventArgs e)
		{
			if( this.ctlForm != null)
				this.ctlForm.DesktopLocation = this.DesktopLocation;
		}

		[STAThread]
		static void Main(string [] args)
		{
			// Lowercasing the path makes the "faconsu.exe" match case-insensitive.
			gIsUser = System.Windows.Forms.Application.ExecutablePath.ToLower().IndexOf("faconsu.exe") >= 0;

            if(svifNS.svif.MMnul())
            {
                MessageBox.Show(svifNS.svif.callTRL("Guest account not supported"),
                    svifNS.svif.callTRL("Guest account not supported"));
                return;
            }

			if(!svifNS.svif.fIAmTheFirst(gIsUser))
				return;

			if(!gIsUser && !svifNS.svif.fIsAdmin())
			{
                System.Windows.Forms.MessageBox.Show(svifNS.svif.callTRL("FastAccess needs administrator permissions to run this program."),
                    svifNS.svif.callTRL("Administrator Permissions Required"));
				return;
			}

			bool bShowACA = true;
			// If public turned on, don't show the Activate UI.
			string acaDisabled;
			acaDisabled = svifNS.svif.callReadConfigValue(101);
			// An empty value leaves bShowACA true, so the Activate UI starts and Main returns.
			if( acaDisabled != "" )
			{
				int aca = Int32.Parse(acaDisabled);
				if( aca > 0 )
					bShowACA = false;
			}

			if(bShowACA)
			{
				svifNS.svif.startActivateGUI(5);	// ACA_MANAGE
				return;
			}

			// Reached only when the config value parsed to a number above zero.
			if( gIsUser && svifNS.svif.fIsAdmin())
			{
				svifNS.svif.startAdminGUI();
				return;
			}

			// Handle Args for our m_pageIndex.
			m_args = args;
			if(args.Length > 0)
			{
				try
				{
					// For "3;x", mode[0] is "3", so m_pageIndex becomes 3; for "abc" the parse
					// throws, the exception is swallowed and the index stays 0.
					string[] mode = args[0].Split(";".ToCharArray());
					m_pageIndex = Int32.Parse(mode[0]);
				}
				catch(Exception)
				{
				}
			}

			System.Windows.Forms.Application.Run(new Form1());
		}


		// Makes the whole window draggable and blocks maximizing.
		protected override void WndProc(ref System.Windows.Forms.Message m) {

		switch (m.Msg) {

			// 0x84 is WM_NCHITTEST; answering HTCAPTION everywhere lets a drag on any point move
			// the window, and Form_Move then carries ctlForm along.
			case 0x000084:

			 // Results: 1 = HTCLIENT
			 //          2 = HTCAPTION
			 m.Result = (System.IntPtr)0x000002;

			 return;

			 // Returning without calling base.WndProc drops the maximize request; all other system
			 // commands fall through to base.
			 case WM_SYSCOMMAND:


				// Intercept System Command
				if ((int) (m.WParam) == SC_MAXIMIZE || m.WParam == (IntPtr)SC_MAXIMIZE2)
				{
				  // Cancel the maximize.
				   return;
				}
			 break;

		  }
		 base.WndProc(ref m);

		 }

	}
}
