/*
 * Implements the page handlers of a settings console form that reads and writes configuration
 * through svif. Links save the current page in prevconfig_state, set config_state and
 * hideMainButtons, and call pageInit to build the chosen page. Each subpage has a Doit method that
 * fills it (most borrowing the shared bioDBlist_ list, header and helper controls), a DoApply that
 * writes changed values and commits once, and an AbortChangesMade that asks before discarding
 * edits. okButton_Click and cancelButton_Click dispatch on config_state, and goBackIf with
 * setgoback returns to the saved page. Main-page values live in m_ini_ and m_cur_ pairs, and
 * moving a slider to an extreme value starts a 200 ms timer whose tick asks for confirmation.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using svifNS;

namespace FACons_Torritix
{
   public partial class Form2 : Form
   {
      /// <summary>
      /// Win32 imports: GetAsyncKeyState reads the Ctrl and Alt keys for the hidden link gestures,
      /// and FindWindow with SetWindowPos finds and places the camera properties dialog.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("user32.dll")]
      private static extern Int16 GetAsyncKeyState(Keys vKey);
      [System.Runtime.InteropServices.DllImport("user32.dll")]
      private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
      [System.Runtime.InteropServices.DllImport("user32.dll")]
      private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
      /// <summary>
      /// Holds only the two SetWindowPos flags used below, with the values of the Win32 constants
      /// of the same names; [Flags] lets them be combined with | into the uint the call takes.
      /// </summary>
      [Flags]
      private enum SWPFlags : uint { SWP_NOSIZE = 0x1, SWP_SHOWWINDOW = 0x40 }

      /// <summary>
      /// Resets the text color on every leave, before the page check. Only the highlight state
      /// handled by SetConfigButtonState depends on the current page.
      /// </summary>
      private void webPasswordButton_MouseLeave(object sender, EventArgs e)
      {
         ((Button)sender).ForeColor = ButtonColor;
         // The button keeps its highlight while its own page is shown.
         if (config_state == config_states.webPassword)
            return;
         SetConfigButtonState((Button)sender, false);
      }

      /// <summary>
      /// Highlights on hover whatever page is shown; the matching leave handler decides whether to
      /// undo it.
      /// </summary>
      private void advancedButton_MouseEnter(object sender, EventArgs e)
      {
         SetConfigButtonState((Button)sender, true);
      }

      private void advancedButton_MouseLeave(object sender, EventArgs e)
      {
         ((Button)sender).ForeColor = ButtonColor;
         // Mirrors the web password handler: the color always resets, and the highlight stays
         // while the advanced page is current.
         if (config_state == config_states.advanced)
            return;
         SetConfigButtonState((Button)sender, false);
      }

      private void seclevel_trackBar_ValueChanged(object sender, decimal value)
      {
         // Only a change of computed level counts; slider moves within one level do nothing.
         // Levels 5 and 1 start a 200 ms timer for confirmation, and the flags stop a second start
         // while one is pending.
         if (m_cur_seclevel != sliderpos2seclevel())
         {
            // Holds the computed level, not the raw slider position, so it compares directly with
            // m_ini_seclevel in ChangesHaveBeenMade and saveMainValues.
            m_cur_seclevel = sliderpos2seclevel();
            // Continuous and Disabled have separate pending flags but share one timer.
            // timerSecLevel_Tick checks the level again when it fires, so a move away from the
            // extreme within 200 ms ends without a prompt.
            if (m_cur_seclevel == (int)svif.SecurityLevelType.Continuous) // high
            {
               if (!m_confirmingSecurityLevel)
               {
                  m_confirmingSecurityLevel = true;
                  // The interval is set before each start, and the tick handler stops the timer
                  // first, so each start gives one tick.
                  timerSecLevel.Interval = 200;
                  timerSecLevel.Start();
               }
            }
            else if (m_cur_seclevel == (int)svif.SecurityLevelType.Disabled) // low
            {
               if (!m_confirmingSecurityLevel2)
               {
                  m_confirmingSecurityLevel2 = true;
                  timerSecLevel.Interval = 200;
                  timerSecLevel.Start();
               }
            }
            // pageInit runs only when the computed level changes, not on every slider move.
            pageInit();
         }
      }

      /// <summary>
      /// The decimal argument is not used; the slider's own Value is read. Nothing is stored until
      /// recognitionPageDoApply runs.
      /// </summary>
      private void recoStrength_trackBar_ValueChanged(object sender, decimal value)
      {
         if (m_cur_recoStrength != recoStrength_trackBar.Value)
         {
            // m_cur_recoStrength feeds recognitionPageAbortChangesMade.
            m_cur_recoStrength = recoStrength_trackBar.Value;
         }
      }

      private void checkForUpdates_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Starts FASecFacX.exe with the argument "9" through svif.startRunShell; config_state and
         // the page are not changed.
         svif.startRunShell("FASecFacX.exe", "9");
      }

      private void addUser_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the User Accounts control panel, except from the web password and advanced pages.
         switch (config_state)
         {
            case config_states.webPassword:
            case config_states.advanced:
               break;
            default:
               // RunDll32 with shell32.dll,Control_RunDLL and nusrmgr.cpl opens the Windows User
               // Accounts control panel applet.
               svif.startRunShell("RunDll32.exe", "shell32.dll,Control_RunDLL nusrmgr.cpl");
               break;
         }
      }
      #region LINKSHANDLERS
      private void hardware_link1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // prevconfig_state records the page to return to before switching.
         prevconfig_state = config_state;
         config_state = config_states.cameraSettings;
         // pageInit comes after config_state and hideMainButtons are set, so it builds the new
         // page; setgoback later restores prevconfig_state and clears hideMainButtons.
         hideMainButtons = true;
         pageInit();
      }

      private void hardware_link2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Same navigation steps as the camera settings link. Both OK and Cancel leave this page
         // through cameraPropsEnd, which stops the dialog thread and the camera LED.
         prevconfig_state = config_state;
         config_state = config_states.cameraProperties;
         hideMainButtons = true;
         pageInit();
      }

      private void accounts_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the enrollment list, where OK deletes the selected users through
         // bioDBlistDoDelete instead of leaving the page.
         prevconfig_state = config_state;
         config_state = config_states.bioDBlist;
         hideMainButtons = true;
         pageInit();
      }

      private void enhancedSecurity_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         Int32 ctrlkey = GetAsyncKeyState(Keys.ControlKey);
         Int32 altkey = GetAsyncKeyState(Keys.Menu);
         // GetAsyncKeyState returns a signed 16-bit state. Its 0x8000 bit is the key-down bit; the
         // low, pressed-since-last-query bit is clear for a key held down but already queried
         // (-32768), so only the key-down bit is tested. Ctrl+Alt+right-click therefore leaves
         // this page unopened.
         if ((ctrlkey & 0x8000) != 0 && (altkey & 0x8000) != 0 && e.Button == System.Windows.Forms.MouseButtons.Right)
         {
            return;
         }

         // Any other click, including a plain right-click or a Ctrl+Alt left-click, opens the
         // enhanced security page.
         prevconfig_state = config_state;
         config_state = config_states.enhancedSecurityPage;
         hideMainButtons = true;
         pageInit();
      }

      private void recognition_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         Int32 ctrlkey = GetAsyncKeyState(Keys.ControlKey);
         Int32 altkey = GetAsyncKeyState(Keys.Menu);

         // This check comes before the key gesture, so non-administrators can neither open the
         // page nor reach the diagnostics toggle.
         if (Form1.gIsUser)
         {
            MessageBox.Show(svif.callTRL("You must be an administrator to run this function."));
            return;
         }

           // Same Ctrl+Alt+right-click test as on the enhanced security link. Here it toggles
           // diagnostics instead of opening the page and returns without changing config_state.
           if ((ctrlkey & 0x8000) != 0 && (altkey & 0x8000) != 0 && e.Button == System.Windows.Forms.MouseButtons.Right)
         {
             // Production settings mean diagnostics are off, so enabling them leaves production.
             if (svif.IsConsumerProductionVars())
             {
                 // This prompt's caption carries the language id from svif.fgetLangId, while the
                 // disable prompt uses an empty caption.
                 if (MessageBox.Show(svif.callTRL("Do you wish to enable diagnostics?"), string.Format("Language {0}", svif.fgetLangId()), MessageBoxButtons.YesNo) == DialogResult.Yes)
                 {
                     // Passing false leaves the production settings, which is what this prompt
                     // presents as enabling diagnostics.
                     svif.SetConsumerProductionVars(false);
                     MessageBox.Show(svif.callTRL("Diagnostics are now enabled."));
                 }
             }
             else
             {
                 if (MessageBox.Show(svif.callTRL("Do you wish to disable diagnostics?"), "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                 {
                     svif.SetConsumerProductionVars(true);
                     MessageBox.Show(svif.callTRL("Diagnostics are now disabled."));
                 }
             }
             // Returns whatever the answer was, so the gesture never opens the recognition page.
             return;
         }

          // Reached only by an administrator clicking without the Ctrl+Alt+right-click gesture.
          prevconfig_state = config_state;
         config_state = config_states.recognitionPage;
         hideMainButtons = true;
         pageInit();
      }
      private void exceptions_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the program exception page, built by manageProgramExceptionsDoit and applied by
         // progExlistDoApply.
         prevconfig_state = config_state;
         config_state = config_states.manageProgramExceptions;
         hideMainButtons = true;
         pageInit();
      }
      private void logs_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the usage log page; viewLogsDoit asks for a face check first and returns to the
         // previous page when it fails.
         prevconfig_state = config_state;
         config_state = config_states.viewLogs;
         hideMainButtons = true;
         pageInit();
      }
      private void webSite_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the website page, where OK saves the selected row through manageWebSitesDoApply.
         prevconfig_state = config_state;
         config_state = config_states.manageWebSites;
         hideMainButtons = true;
         pageInit();
      }

      private void secfac_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the help file named FA_Help with an empty second argument; the page state is not
         // changed.
         svif.callstartHelpFile("FA_Help", "");
      }
      #endregion

      #region DIALOGOPTIONS
      private void locktime_trackBar_ValueChanged(object sender, decimal value)
      {
         // m_uppmIsEdit selects which value the one slider edits: the locking time or the uppm
         // time.
         if (m_uppmIsEdit == false) // usr presence detection dialog 
         {
            // Compares mapped times, not slider positions, so moves that map to the same time do
            // nothing.
            if (m_cur_lockingtime != SliderVal2lockingTime())
            {
               // Stored as a time, matching m_ini_lockingtime, which loadMainValues reads through
               // lockingTimes.
               m_cur_lockingtime = SliderVal2lockingTime();
               // A locking time of 0 starts the same kind of delayed confirmation as the extreme
               // security levels.
               if (m_cur_lockingtime == 0)
               {
                  // Keeps a second timer from starting while a confirmation is pending;
                  // timerDelayLocking_Tick clears the flag after its prompt.
                  if (!m_confirmingLockingTime)
                  {
                     m_confirmingLockingTime = true;
                     timerDelayLocking.Interval = 200;
                     timerDelayLocking.Start();
                  }
               }
               pageInit();
            }
         }
         else
         {
            // The uppm branch only records the value; it starts no confirmation and does not call
            // pageInit.
            if (m_cur_uppmtime != SliderVal2uppmTime())
            {
               m_cur_uppmtime = SliderVal2uppmTime();
            }
         }
      }
      private void bioDBlistDoAdd()
      {
         bioDBlist_list.Items.Clear();
         // Enabled first and disabled again at the end when no row was added, so Delete is offered
         // only when the list has entries.
         okButton.Enabled = true;

         // A null result leaves the list empty. biodbNames is replaced in either case, so
         // bioDBlistDoDelete never uses names from an earlier load.
         ArrayList biodbnames = svif.callReadConfigValueAL((uint)svif.reg.REG_BIODBNAMES, (char)0);
         biodbNames = new Hashtable();
         if (biodbnames != null)
         {
            // The wait cursor covers the loop, which may call callGetFullName once per shown
            // entry; the old cursor is restored after it.
            Cursor oldCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            // Lowercased once, so each entry's domain is compared without regard to case.
            string curdomain = Environment.UserDomainName.ToLower();
            for (int r = 0; r < biodbnames.Count; r++)
            {
               bool useit = true;
               // Non-administrators see only their own entry. The comparison ignores case.
               if (Form1.gIsUser)
               {
                  string biodbnamesR = (string)biodbnames[r];
                  string curuser = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
                  if (biodbnamesR.ToLower() != curuser.ToLower())
                  {
                     useit = false;
                  }
               }
               if (useit)
               {
                  string displayName = (string)biodbnames[r];
                  string namedomain = displayName.Substring(0, displayName.IndexOf('\\')).ToLower();
                  if (namedomain == curdomain)
                  {
                     displayName = displayName.Substring(displayName.IndexOf('\\') + 1);
                     displayName = svif.callGetFullName(displayName);
                  }
                  // Two users resolving to the same display name share one key. The later stored
                  // name wins, and both rows map to it.
                  biodbNames[displayName] = biodbnames[r];
                  // The row shows displayName; bioDBlistDoDelete looks it up in biodbNames to get
                  // the stored name back.
                  bioDBlist_list.Items.Add(displayName);
               }
            }
            this.Cursor = oldCursor;
         }
         if (bioDBlist_list.Items.Count == 0)
         {
            okButton.Enabled = false;
         }


         bioDBlist_list.Visible = true;
         // MultiExtended allows Shift and Ctrl selection, which bioDBlistDoDelete handles as one
         // batch.
         bioDBlist_list.SelectionMode = SelectionMode.MultiExtended;
         bioDBlist_hdr1.Text = svif.callTRL("Biometrics: View or Delete Enrollment");
         bioDBlist_hdr1.Visible = true;
         bioDBlist_hdr2.Text = svif.callTRL("(This will not remove Vista User Accounts)");
         bioDBlist_hdr2.Visible = true;
         bioDBlist_hdr3.Text = svif.callTRL("User Name");
         bioDBlist_hdr3.Visible = true;
         okButton.Text = svif.callTRL("&Delete");

      }

      /// <summary>
      /// Returns false when nothing is selected or the user declines, and true after deleting.
      /// okButton_Click does not use the result, so the page stays open either way.
      /// </summary>
      private bool bioDBlistDoDelete()
      {
         int selected = bioDBlist_list.SelectedItems.Count;
         if (selected == 0)
         {
            MessageBox.Show(svif.callTRL("Please select one or more users in the list"),
                            svif.callTRL("Users Not Selected"));
            return false;
         }
         // The plural suffix is added in code: 2 selected rows give "2 users", 1 gives "1 user".
         if (MessageBox.Show(String.Format(
             svif.callTRL("Are you sure you want to delete data for {0} user{1}?"), selected, selected > 1 ? "s" : ""),
             svif.callTRL("Confirm Delete"), MessageBoxButtons.YesNo) != DialogResult.Yes)
         {
            return false;
         }
         // All stored data is deleted before any row is removed, because both loops index into the
         // same SelectedItems collection.
         for (int r = 0; r < selected; r++)
         {
            string displayName = bioDBlist_list.SelectedItems[r].ToString();
            // A shown name with no map entry is passed to callDeleteUserBioDB as it is.
            if (biodbNames.Contains(displayName))
            {
               displayName = (string)biodbNames[displayName];
            }
            svif.callDeleteUserBioDB(displayName);
         }
         // Removing a selected item shrinks SelectedItems. Walking from the last index down keeps
         // the lower indices on items not yet removed.
         for (int r = selected - 1; r >= 0; r--)
         {
            string displayName = bioDBlist_list.SelectedItems[r].ToString();
            bioDBlist_list.Items.Remove(displayName);
         }
         // One commit covers every deletion of this batch.
         svif.callCommitChanges((int)svif.CommitChangesType.Changed);
         return true;
      }

      private void viewLogsDoit()
      {
         // When the face check fails the page is not built, and setgoback decides whether another
         // page is drawn.
         if (callValidateFaceOn(svif.ValidateCallerType.VAL_LOGCAMONTIMEOUT) == false)
         {
            bool b = false;
            setgoback(ref b);
            if (b)
            {
               pageInit();
            }
            return;
         }
         // The row height is set first because the image size below is derived from it.
         logDBlist_list.ItemHeight = 60;
         logDBlist_list.Items.Clear();
         ImageList imageList = new ImageList();
         // Images are scaled into tiles that match the 60-pixel row height set above.
         imageList.ImageSize = new Size(logDBlist_list.ItemHeight, logDBlist_list.ItemHeight); // 60x60
         imageList.ColorDepth = ColorDepth.Depth24Bit;
         // Once its handle is made, the list copies each image as it is added (Mono copies no
         // sooner), so each bitmap is disposed right after Add and no snapshot file stays open.
         IntPtr imageListHandle = imageList.Handle;
         using (Bitmap sphere = Properties.Resources.Sphere) imageList.Images.Add(sphere);
         // The image list of an earlier visit is disposed before the new one takes its place.
         logDBlist_list.ImageList?.Dispose();
         logDBlist_list.ImageList = imageList;
         logDBlist_list.SelectionMode = SelectionMode.One;

         ArrayList loglist = svif.callLoadAuditLogAL();
         // After reversing, each record is read as a snapshot file name followed by a user name,
         // and a trailing unpaired entry is skipped. The file name "0" means no snapshot, and the
         // row then shows image 0, the Sphere placeholder.
         loglist.Reverse();
         // r advances inside the body, two entries per record. For example, 5 entries after
         // reversing give two rows, and the fifth is skipped.
         for (int r = 0; r < loglist.Count; )
         {
            string filename = (string)loglist[r++];
            int Img = 0;
            if (r < loglist.Count)
            {
               string usrname = (string)loglist[r++];
               if (filename != "0")
               {
                  // The second argument asks Bitmap to apply the color management embedded in the
                  // file.
                  Bitmap bmpImage = new Bitmap(filename, true);
                  // The count before Add is the index the new bitmap receives. For example, with
                  // Sphere and two snapshots loaded, the next one gets 3.
                  Img = imageList.Images.Count;
                  imageList.Images.Add(bmpImage);
                  bmpImage.Dispose();
               }
               // Each row holds the user name and the index of its image in the list's ImageList.
               logDBlist_list.Items.Add(new GListBox.GListBoxItem(usrname, Img));
            }
         }

         // The log page reuses the enrollment page's header labels by reference, so the text set
         // here replaces what that page showed.
         logDBlist_hdr1 = bioDBlist_hdr1;
         logDBlist_hdr2 = bioDBlist_hdr2;
         logDBlist_hdr3 = bioDBlist_hdr3;

         logDBlist_list.Visible = true;
         logDBlist_hdr1.Text = svif.callTRL("Log Management");
         logDBlist_hdr1.Visible = true;
         logDBlist_hdr3.Text = svif.callTRL("Face    /  User Name");
         logDBlist_hdr3.Visible = true;

         logDBlist_button1.Visible = true;
         logDBlist_button1.Text = svif.callTRL("Delete Usage Log");
         MyResizeButtonWGraphic(logDBlist_button1);

         picturelog_hdr1.Text = svif.callTRL("Record Picture:");
         picturelog_hdr1.Visible = true;
         picturelog_enable1.Text = svif.callTRL("Enable");
         picturelog_enable1.Visible = true;
         picturelog_enable2.Text = svif.callTRL("Disable");
         picturelog_groupBox1.Visible = true;
         picturelog_enable2.Visible = true;

         logDBlist_list.Focus();
      }
      #endregion

      #region MANAGE_PROGRAM_EXCEPTIONS

      private void manageProgramExceptionsDoit()
      {
         // These pages borrow the same list, header and button controls by reference. Each page
         // must set its own text, layout and visibility; anything it does not set stays as the
         // previous page left it.
         progExlist_list = bioDBlist_list;
         progExlist_hdr1 = bioDBlist_hdr1;
         progExlist_hdr2 = bioDBlist_hdr2;
         progExlist_hdr3 = bioDBlist_hdr3;

         progExlist_hdr4 = hdr_1;
         progExlist_fullscreen = checkBox_1;
         progExlist_button1 = button_1;
         progExlist_groupBox1 = groupBox_1;
         progExlist_radio1 = radio_1;
         progExlist_radio2 = radio_2;
         progExlist_textbox1 = textBox_1;

         // Cleared so text typed on an earlier visit is not carried into this one.
         progExlist_textbox1.Clear();

         progExlist_list.Visible = true;

         progExlist_list.SelectionMode = SelectionMode.One;
         progExlist_list.Items.Clear();
         ArrayList progex = svif.callReadConfigValueAL((uint)svif.reg.REG_DEVICENAMEEXCLUDE, ';');
         // Both strings start empty, so with nothing stored the initial and current lists compare
         // equal.
         m_cur_disableOnProgList = m_ini_disableOnProgList = "";
         if (progex != null)
         {
            // Builds the same "name;" form that formProgExListVar produces, so an unchanged list
            // compares equal. For example, "a.exe" and "b.exe" give "a.exe;b.exe;". Reordering
            // entries counts as a change.
            for (int i = 0; i < progex.Count; i++)
                m_ini_disableOnProgList += (string)progex[i] + ";";
            for (int i = 0; i < progex.Count; i++)
            {
               progExlist_list.Items.Add(progex[i].ToString());
            }
            m_cur_disableOnProgList = m_ini_disableOnProgList;
         }

         // radio1 reflects the stored flag being 1. Apply writes it back as the string "true" or
         // "false".
         m_cur_disableOnProg = m_ini_disableOnProg = svif.callReadConfigBool((uint)svif.reg.REG_USERPRESENCEENABLE) == 1;
         progExlist_radio1.Checked = m_ini_disableOnProg;
         progExlist_radio2.Checked = !m_ini_disableOnProg;

         m_cur_disableOnFullScreen = m_ini_disableOnFullScreen = svif.callReadConfigBool((uint)svif.reg.REG_FULLSCREENDETECTION) == 1;
         progExlist_fullscreen.Checked = m_ini_disableOnFullScreen;


         progExlist_hdr1.Text = svif.callTRL("Program Exception Management");
         progExlist_hdr1.Visible = true;

         // This delete button is the log page's button. logDBlist_button1_Click uses config_state
         // to tell whether it deletes the log or a list row.
         logDBlist_button1.Visible = true;
         logDBlist_button1.Text = svif.callTRL("Delete Entry");
         MyResizeButtonWGraphic(logDBlist_button1);

         progExlist_hdr3.Text = svif.callTRL("Program Exception");
         progExlist_hdr3.Visible = true;
         progExlist_hdr4.Text = svif.callTRL("To add a new program exception, fill in the name below and click the \"Add\" button");
         // Positions and sizes are set on every visit because these controls are shared with pages
         // that place them elsewhere.
         progExlist_hdr4.Location = MySizedPoint(77, 300);
         progExlist_hdr4.Size = progExlist_hdr4.MaximumSize = new Size(300, 60);
         progExlist_hdr4.Visible = true;
         progExlist_fullscreen.Text = svif.callTRL("Detect Full Screen Programs");
         progExlist_fullscreen.Location = MySizedPoint(77, 280);
         progExlist_fullscreen.Size = progExlist_fullscreen.MaximumSize = new Size(300, 20);
         progExlist_fullscreen.Visible = true;

         progExlist_groupBox1.Visible = true;
         progExlist_groupBox1.Location = MySizedPoint(77, 167);
         progExlist_radio1.Text = svif.callTRL("Enable");
         progExlist_radio2.Text = svif.callTRL("Disable");

         progExlist_button1.Visible = true;
         progExlist_button1.Text = svif.callTRL("&Add");
         progExlist_button1.Location = MySizedPoint(270, 345);
         progExlist_button1.MinimumSize = progExlist_button1.Size = new Size(80, 24);
         progExlist_button1.TextAlign = ContentAlignment.TopCenter;
         // button_1 is the same control as progExlist_button1.
         button_1.Font = progExlist_button1Font;

         progExlist_textbox1.Visible = true;
         progExlist_textbox1.Location = MySizedPoint(77, 345);
         progExlist_textbox1.Size = new Size(200, 20);
         // A 0x0 maximum size means no limit, lifting any limit another page set on this shared
         // box.
         progExlist_textbox1.MaximumSize = new Size(0, 0);
         progExlist_textbox1.Font = progExlist_textbox1Font;

         progExlist_list.Focus();
      }

      /// <summary>
      /// Returns true when nothing changed or the user agrees to discard, which lets goBackIf leave
      /// the page; false keeps it open.
      /// </summary>
      private bool progExlistAbortChangesMade()
      {
         bool b = false;
         // Rebuilds the list string the same way as on load, so an untouched list matches
         // m_ini_disableOnProgList.
         string programs = formProgExListVar();
         if (programs != m_ini_disableOnProgList) b = true;
         if (progExlist_radio1.Checked != m_ini_disableOnProg) b = true;
         if (progExlist_fullscreen.Checked != m_ini_disableOnFullScreen) b = true;
         if (b == true)
         {
            // Button2 makes No the default, so Enter keeps the edits. Returning false tells the
            // caller the changes were kept.
            if (MessageBox.Show(svif.callTRL("Do you want to discard changes made?"),
                    svif.callTRL("Confirm Cancel"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// An empty list gives an empty string, equal to the initial value when no exclusions were
      /// stored.
      /// </summary>
      private string formProgExListVar()
      {
         int total = progExlist_list.Items.Count;
         string s = "";
         for (int i = 0; i < total; i++)
         {
            string t = progExlist_list.Items[i].ToString();
            s += String.Format("{0}{1}", t, ";");
         }
         return s;
      }
      /// <summary>
      /// Writes the camera name only when the pick differs from what the page showed, shows a
      /// notice about when it takes effect, and always returns true so OK returns to the previous
      /// page.
      /// </summary>
      private bool cameraSettingsDoApply()
      {
         bool b = false;
         // cameraSettingsDoit selects a row on entry, so SelectedItem has a value here.
         string s = cameraSettings_list.SelectedItem.ToString();
         // The translated "First Available" entry is stored as an empty string, so it matches an
         // empty configured name.
         if (s == svif.callTRL("First Available")) s = "";
         if (s != m_ini_cameraName)
         {
            svif.callWriteConfigValue((uint)svif.reg.REG_CAMERAFAMILY, s);
            b = true;
            MessageBox.Show(svif.callTRL(@"The new webcam selection will be active at the next reboot or after FastAccess is disabled and then enabled."), svif.callTRL("Notice"));
         }
         // Commits only when the camera name was written.
         if (b == true)
         {
            svif.callCommitChanges((int)svif.CommitChangesType.ChangedNoUpdate);
         }
         return true;
      }
      private bool cameraSettingsAbortChangesMade()
      {
         // Same comparison as cameraSettingsDoApply, but a difference leads to a discard prompt
         // instead of a write.
         bool b = false;
         string s = cameraSettings_list.SelectedItem.ToString();
         if (s == svif.callTRL("First Available")) s = "";
         if (s != m_ini_cameraName)
         {
            b = true;
         }
         if (b == true)
         {
            if (MessageBox.Show(svif.callTRL("Do you want to discard changes made?"),
                    svif.callTRL("Confirm Cancel"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
               return false;
            }
         }
         return true;
      }
      private bool progExlistDoApply()
      {
         // Each of the three settings is written only when it differs from its loaded value, and
         // the commit runs once if any was written.
         bool b = false;

         string s = formProgExListVar();
         if (s != m_ini_disableOnProgList)
         {
            svif.callWriteConfigValue((uint)svif.reg.REG_DEVICENAMEEXCLUDE, s);
            b = true;
         }
         if (progExlist_radio1.Checked != m_ini_disableOnProg)
         {
            svif.callWriteConfigValue((uint)svif.reg.REG_USERPRESENCEENABLE,
                        progExlist_radio1.Checked ? "true" : "false");
            b = true;
         }
         if (progExlist_fullscreen.Checked != m_ini_disableOnFullScreen)
         {
            svif.callWriteConfigValue((uint)svif.reg.REG_FULLSCREENDETECTION,
                        progExlist_fullscreen.Checked ? "true" : "false");
            b = true;
         }

         if (b == true)
         {
            svif.callCommitChanges((int)svif.CommitChangesType.ChangedNoUpdate);
         }

         return true;
      }
      #endregion

      private void cameraPropsDoit()
      {
         // Only the first two shared headers are set here; this page fills no list.
         cameraProps_hdr1 = bioDBlist_hdr1;
         cameraProps_hdr2 = bioDBlist_hdr2;

         cameraProps_hdr1.Text = svif.callTRL("Camera Properties");
         cameraProps_hdr1.Visible = true;
         cameraProps_hdr2.Text = svif.callTRL(@"To change camera properties, use the adjacent dialog box shown.");
         cameraProps_hdr2.Visible = true;
         // The dialog runs on its own thread, given this form's handle, while the loop below keeps
         // this form responsive.
         ShowCameraProps scp = new ShowCameraProps(this.Handle);
         cameraPropsThread = new System.Threading.Thread
                          (new ThreadStart(scp.ShowCameraPropsDialog));
         cameraPropsThread.Start();
         // Spins until the dialog thread has started, since the wait below relies on that thread
         // creating the window.
         while (cameraPropsThread.IsAlive != true)
         {
         }
         IntPtr h = IntPtr.Zero;
         // Polls up to 500000 times, sleeping 1 ms each time, for a standard dialog (class #32770)
         // captioned "Properties" in English or the translated text. DoEvents keeps this form
         // painting and responding meanwhile.
         int c = 500000;
         while (h == IntPtr.Zero)
         {
            if (c-- <= 0)
               break;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            h = FindWindow("#32770", "Properties");
            if (h == IntPtr.Zero)
               h = FindWindow("#32770", svif.callTRL("Properties"));
         }
         if (h != IntPtr.Zero)
         {
            Int64 x, y;
            // The point returned for the dialog window is the upper bound for x1 and y1 below.
            svif.fGetPointAtLowerRight(h, out x, out y);
            // The target is 150 pixels in from the form's right edge and 50 down, capped at the
            // point returned for the dialog. For example, a form at X=100 and 800 wide gives
            // x1=750.
            Int32 x1 = this.Location.X + this.Size.Width - 150;
            Int32 y1 = this.Location.Y + 50;
            if (x1 > x)
               x1 = (Int32)x;
            if (y1 > y)
               y1 = (Int32)y;

            // SWP_NOSIZE keeps the dialog's own size, so the zero width and height are ignored.
            SetWindowPos(h, IntPtr.Zero, x1, y1, 0, 0, (uint)(SWPFlags.SWP_NOSIZE | SWPFlags.SWP_SHOWWINDOW));
         }
         // These run after the dialog is placed or the wait runs out. cameraPropsEnd undoes
         // showVideo and the LED.
         svif.EnableFA();
         svif.SetCameraLED(true);
         showVideo = true;
      }
      private void cameraPropsEnd()
      {
         // showVideo and the LED are reset even when no dialog thread was started.
         if (this.cameraPropsThread != null)
          this.cameraPropsThread.Abort();
         showVideo = false;
         svif.SetCameraLED(false);
         // Asks for a repaint now that showVideo is false.
         this.Invalidate();
      }

      private void cameraSettingsDoit()
      {
         cameraSettings_list = bioDBlist_list;
         cameraSettings_hdr1 = bioDBlist_hdr1;
         cameraSettings_hdr2 = bioDBlist_hdr2;
         cameraSettings_hdr3 = bioDBlist_hdr3;

         cameraSettings_list.Items.Clear();
         // Index 0 is always the translated "First Available" entry, so stored camera names start
         // at index 1.
         cameraSettings_list.Items.Add(svif.callTRL("First Available"));
         ArrayList camlist = svif.callReadConfigValueAL((uint)svif.reg.REG_FAMILYMEMBERNAMES, (char)0);
         if (camlist != null)
         {
            for (int i = 0; i < camlist.Count; i++)
            {
               cameraSettings_list.Items.Add(camlist[i].ToString());
            }
         }
         String s = svif.callReadConfigValue((uint)svif.reg.REG_CAMERAFAMILY);
         // An empty or unknown configured name falls back to "First Available" at index 0.
         // FindStringExact ignores case.
         if (cameraSettings_list.FindStringExact(s) < 0)
         {
            cameraSettings_list.SelectedIndex = 0;
         }
         else
         {
            cameraSettings_list.SelectedIndex = cameraSettings_list.FindStringExact(s);
         }
         // Apply and Back compare with the entry shown, so an unplugged camera or a name that
         // differs in case is not rewritten unless another entry is picked.
         m_ini_cameraName = cameraSettings_list.SelectedIndex == 0 ? "" : cameraSettings_list.SelectedItem.ToString();

         cameraSettings_list.Visible = true;
         cameraSettings_hdr1.Text = svif.callTRL("Camera Selection");
         cameraSettings_hdr1.Visible = true;
         // callTRL is given an empty string, so the second header gets whatever that call returns
         // for it.
         cameraSettings_hdr2.Text = svif.callTRL("");
         cameraSettings_hdr2.Visible = true;
         cameraSettings_hdr3.Text = svif.callTRL("Camera Selection");
         cameraSettings_hdr3.Visible = true;
         cameraSettings_list.SelectionMode = SelectionMode.One;
         cameraSettings_list.Focus();
      }

      private void recognitionPageDoit()
      {
         // Current and initial values both start from the stored one, so leaving the page
         // untouched shows no prompt.
         m_cur_recoStrength = m_ini_recoStrength = svif.callReadConfigInt((uint)svif.reg.REG_RECOSTRENGTH);
         
         recognitionPage_hdr1 = bioDBlist_hdr1;
         recognitionPage_hdr2 = bioDBlist_hdr2;
         recognitionPage_hdr3 = bioDBlist_hdr3;

         recognitionPage_hdr1.Text = svif.callTRL("Recognition");
         recognitionPage_hdr1.Visible = true;

         
         recoStrength_hdr1.Text = svif.callTRL("Recognition Strength Adjustment");
         recoStrength_hdr1.Visible = true;
         // If setting Value raises ValueChanged, the handler finds the value already in
         // m_cur_recoStrength and changes nothing.
         recoStrength_trackBar.Value = m_cur_recoStrength;
         recoStrength_trackBar.Visible = true;
         
      }
      /// <summary>
      /// Writes and commits only when the slider moved from its loaded value, and always returns
      /// true so OK goes back.
      /// </summary>
      private bool recognitionPageDoApply()
      {
         bool b = false;
         // Apply compares the slider itself with the loaded value, not m_cur_recoStrength.
         if (recoStrength_trackBar.Value != m_ini_recoStrength)
         {
            svif.callWriteConfigInt((uint)svif.reg.REG_RECOSTRENGTH, recoStrength_trackBar.Value);
            b = true;
         }
       
         if (b == true)
         {
            svif.callCommitChanges((int)svif.CommitChangesType.ChangedNoUpdate);
            
         }

         return true;
      }
      private bool recognitionPageAbortChangesMade()
      {
         bool b = false;

         // Compares m_cur_recoStrength, the value kept by the slider handler; a true result lets
         // the caller leave the page.
         if (m_ini_recoStrength != m_cur_recoStrength) b = true;
         
         if (b == true)
         {
            if (MessageBox.Show(svif.callTRL("Do you want to discard changes made?"),
                    svif.callTRL("Confirm Cancel"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
               return false;
            }
         }
         return true;
      }

      private void setSecfacText()
      {
         bool b = true;
         string secfac_numChars = "";
         string secfac_timeDelay = "";
         // Levels 1 to 7 pair the required password characters with a delay. For example, level 4
         // means 3 characters after 1 hour. Level 0 disables the feature, and any other value
         // blanks the text.
         switch (m_cur_secfac)
         {
            case 0:
               secfacPage_hdr1.Text = svif.callTRL("Face + Password is disabled.");
               // b false skips the formatted text below, so the disabled message stays.
               b = false;
               break;

            case 1:
               secfac_numChars = "2"; secfac_timeDelay = svif.callTRL("4 hours");
               break;

            case 2:
               secfac_numChars = "2"; secfac_timeDelay = svif.callTRL("1 hour");
               break;

            case 3:
               secfac_numChars = "2"; secfac_timeDelay = svif.callTRL("15 minutes");
               break;

            case 4:
               secfac_numChars = "3"; secfac_timeDelay = svif.callTRL("1 hour");
               break;

            case 5:
               secfac_numChars = "3"; secfac_timeDelay = svif.callTRL("15 minutes");
               break;

            case 6:
               secfac_numChars = svif.callTRL("All"); secfac_timeDelay = svif.callTRL("10 minutes");
               break;

            case 7:
               secfac_numChars = svif.callTRL("All"); secfac_timeDelay = svif.callTRL("Never");
               break;

            default:
               secfacPage_hdr1.Text = "";
               break;
         }
         // For values outside 0 to 7 b is still true, so the text is replaced by the format with
         // both fields empty.
         if (b)
         {
            secfacPage_hdr1.Text = string.Format(svif.callTRL
               ("Number of Password Characters required: {0}\n" +
                "Time delay before requiring a Password and Face: {1}")
                , secfac_numChars, secfac_timeDelay);
         }
      }

      private void enhancedSecurityPageDoit()
      {
         // Current and initial levels both start from the store, so leaving without moving the
         // slider asks nothing.
         m_cur_secfac = m_ini_secfac = svif.callReadConfigInt((uint)svif.reg.REG_SECFAC_STRENGTH);

         enhancedSecurityPage_hdr1 = bioDBlist_hdr1;
         enhancedSecurityPage_hdr2 = bioDBlist_hdr2;
         enhancedSecurityPage_hdr3 = bioDBlist_hdr3;

         enhancedSecurityPage_hdr1.Text = svif.callTRL("Enhanced Security");
         enhancedSecurityPage_hdr1.Visible = true;
         enhancedSecurityPage_hdr2.Text = svif.callTRL("Using a face plus your password makes the computer more secure.");
         enhancedSecurityPage_hdr2.Visible = true;

         secfac_hdr1.Text = svif.callTRL("Face + Password Setting");
         secfac_hdr1.Visible = true;
         secfacPage_hdr1.Visible = true;
         secfac_trackBar.Visible = true;
         // The slider is set before setSecfacText, and m_cur_secfac is already loaded, so the text
         // shows the loaded level whether or not ValueChanged fires.
         secfac_trackBar.Value = m_cur_secfac;
         setSecfacText();
         secfac_link.Text = svif.callTRL("Help");
         secfac_link.Visible = true;

         requirePasswords_hdr1.Text = svif.callTRL("Require Passwords:");
         requirePasswords_hdr1.Visible = true;
         requirePasswords_enable1.Text = svif.callTRL("Enable");
         requirePasswords_enable1.Visible = true;
         requirePasswords_enable2.Text = svif.callTRL("Disable");
         requirePasswords_groupBox1.Visible = true;
         requirePasswords_enable2.Visible = true;
      }
      private bool enhancedSecurityPageDoApply()
      {
         bool b = false;
         // Only the face plus password strength is written here; the require-passwords radios are
         // saved with the main values in saveMainValues.
         if (secfac_trackBar.Value != m_ini_secfac)
         {
            svif.callWriteConfigInt((uint)svif.reg.REG_SECFAC_STRENGTH, secfac_trackBar.Value);
            b = true;
         }

         if (b == true)
         {
            svif.callCommitChanges((int)svif.CommitChangesType.ChangedNoUpdate);

         }

         return true;
      }
      private bool enhancedSecurityPageAbortChangesMade()
      {
         bool b = false;

         // Uses m_cur_secfac, which secfac_trackBar_ValueChanged updates on every move.
         if (m_ini_secfac != m_cur_secfac) b = true;

         if (b == true)
         {
            if (MessageBox.Show(svif.callTRL("Do you want to discard changes made?"),
                    svif.callTRL("Confirm Cancel"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
               return false;
            }
         }
         return true;
      }
      #region WEBPASSWORD
      private string makeNonEmpty(string s)
      {
         // Returns its argument as given; each value passed to UpdateSSOEntry goes through it.
         return s;
      }

      private bool manageWebSitesDoApply()
      {
         // Returns true only when no row is selected. After a blank title or a save it returns
         // false.
         bool b = true;
         int listIndex = webSitelist_list.SelectedIndex;
         if (listIndex >= 0)
         {
            if (webSitelist_textbox1.Text.Length == 0)
            {
               MessageBox.Show(svif.callTRL("Title cannot be blank"), svif.callTRL("Warning"));
               return false;
            }
            // SSO_list is flat, holding NUM_FIELDS values per site, so the fields of row n start
            // at n * NUM_FIELDS.
            listIndex *= (int)SSO_array.IDX.NUM_FIELDS;
            // The row's stored KEY1 and KEY2 are passed with a fresh time stamp, the edited field
            // names and title, and the exact-match box.
            svif.UpdateSSOEntry(svif.GetCurTimeStamp(), makeNonEmpty((String)SSO_list[listIndex + (int)SSO_array.IDX.KEY1]), makeNonEmpty((String)SSO_list[listIndex + (int)SSO_array.IDX.KEY2]),
                                               makeNonEmpty(webSitelist_textbox2.Text), makeNonEmpty(webSitelist_textbox3.Text),
                                               makeNonEmpty(webSitelist_textbox1.Text), webSitelist_checkbox2.Checked);
            // Saved before manageWebSitesDoit, which reloads SSO_list and clears the text boxes.
            string title = webSitelist_textbox1.Text;
            // Rebuilding the list clears the selection, so it is restored by title. If no title
            // matches, FindStringExact returns -1 and no row is selected.
            manageWebSitesDoit();
            // Setting the selection raises SelectedIndexChanged, which fills the boxes from the
            // reloaded row without a prompt because webSitelist_curSel is -1.
            webSitelist_list.SelectedIndex = webSitelist_list.FindStringExact(title);
            // false keeps the page open for more edits, since goBackIf then does nothing.
            b = false;
         }
         return b;
      }

      private bool manageWebSitesAbortChangesMade(bool useCurSel)
      {
         // With useCurSel, the comparison uses the row recorded in webSitelist_curSel instead of
         // the live selection. When none is recorded there is nothing to discard.
         if (useCurSel &&  (webSitelist_curSel < 0) )
         {
            return true;
         }
         bool b = false;
         int listIndex = useCurSel ? webSitelist_curSel : webSitelist_list.SelectedIndex;
         if (listIndex >= 0)
         {
            // An index past the end of SSO_list or a non-string entry is caught and treated as no
            // change.
            try
            {
               listIndex *= (int)SSO_array.IDX.NUM_FIELDS;
               // The exact-match flag is stored as "1" when set.
               if (webSitelist_textbox1.Text != (String)SSO_list[listIndex + (int)SSO_array.IDX.LABEL] ||
                     webSitelist_textbox2.Text != (String)SSO_list[listIndex + (int)SSO_array.IDX.USERNAMEOBJECT] ||
                     webSitelist_textbox3.Text != (String)SSO_list[listIndex + (int)SSO_array.IDX.PASSWORDOBJECT] ||
                     webSitelist_checkbox2.Checked != ((String)SSO_list[listIndex + (int)SSO_array.IDX.EXACTMATCH] == "1"))
               {
                  b = true;
               }
            }
            catch (Exception) { }

         }

         if (b)
         {
            if (MessageBox.Show(svif.callTRL("Do you want to discard changes made?"),
                    svif.callTRL("Confirm Cancel"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
               return false;
            }
         }
         return true;
      }

      private void manageWebSitesDoit()
      {
         // SSO_list is replaced on each call, and row n of the list box is record n of this flat
         // array.
         SSO_list = svif.callLoadSSOListAL();
         webSitelist_textbox1 = textBox_1;
         webSitelist_textbox2 = textBox_2;
         webSitelist_textbox3 = textBox_3;
         webSitelist_checkbox2 = checkBox_2;
         // Cleared before the list so that emptying it asks nothing.
         webSitelist_curSel = -1;
         webSitelist_list.Items.Clear();
         // The bound stops at the last full record, so a trailing partial record gets no row: with
         // N fields per record, 2N+1 entries give 2 rows.
         for (int i = 0; i + (int)SSO_array.IDX.NUM_FIELDS <= SSO_list.Count; i += (int)SSO_array.IDX.NUM_FIELDS)
            webSitelist_list.Items.Add(SSO_list[i + (int)SSO_array.IDX.LABEL]);
         webSitelist_list.Visible = true;

         bioDBlist_hdr1.Text = svif.callTRL("Manage My Websites");
         bioDBlist_hdr1.Visible = true;
         Label[] captions = { hdr_2, hdr_3, hdr_4 };
         TextBox[] boxes = { webSitelist_textbox1, webSitelist_textbox2, webSitelist_textbox3 };
         string[] texts = { "Title:", "User Name Field:", "Password Field:" };
         for (int i = 0; i < 3; i++)
         {
            captions[i].Text = svif.callTRL(texts[i]);
            // Rows are 24 apart: y is 303, 327 and 351 for the title, user name field and password
            // field.
            captions[i].Location = MySizedPoint(77, 303 + 24 * i);
            boxes[i].Location = MySizedPoint(220, 303 + 24 * i);
            boxes[i].Clear();
            captions[i].Visible = boxes[i].Visible = true;
         }
         webSitelist_checkbox2.Text = svif.callTRL("Exact Match");
         webSitelist_checkbox2.Location = MySizedPoint(220, 375);
         // The box is reset with the others; a row's value is loaded only when the row is
         // selected.
         webSitelist_checkbox2.Checked = false;
         webSitelist_checkbox2.Visible = true;
      }

      private void webSitelist_list_SelectedIndexChanged(object sender, EventArgs e)
      {
         int row = webSitelist_list.SelectedIndex;
         // Returns when the selection has not moved, including the event raised when the selection
         // is put back below.
         if (row == webSitelist_curSel)
            return;
         // Kept edits keep their row selected.
         if (!manageWebSitesAbortChangesMade(true))
         {
            webSitelist_list.SelectedIndex = webSitelist_curSel;
            return;
         }
         // Recorded only after the prompt, so the comparison above used the row being left.
         webSitelist_curSel = row;
         // -1 when the selection is cleared; the boxes keep their text.
         if (row < 0)
            return;
         row *= (int)SSO_array.IDX.NUM_FIELDS;
         webSitelist_textbox1.Text = (String)SSO_list[row + (int)SSO_array.IDX.LABEL];
         webSitelist_textbox2.Text = (String)SSO_list[row + (int)SSO_array.IDX.USERNAMEOBJECT];
         webSitelist_textbox3.Text = (String)SSO_list[row + (int)SSO_array.IDX.PASSWORDOBJECT];
         // The exact-match box is checked only when the stored field is "1".
         webSitelist_checkbox2.Checked = (String)SSO_list[row + (int)SSO_array.IDX.EXACTMATCH] == "1";
      }
      #endregion

      #region MAINPAGES
      /// <summary>
      /// Sets the pair from the stored flag, where 1 means on, and returns it for the matching
      /// m_ini_ field.
      /// </summary>
      private bool loadRadio(RadioButton on, RadioButton off, svif.reg id)
      {
         bool b = svif.callReadConfigBool((uint)id) == 1;
         on.Checked = b;
         off.Checked = !b;
         return b;
      }

      /// <summary>
      /// Loads the main pages' settings. Levels and times are taken as the slider shows them.
      /// </summary>
      private void loadMainValues()
      {
         // The stored level is turned into a slider position and back through secLevels, so
         // m_ini_seclevel holds the level the slider stands for.
         m_cur_seclevel = m_ini_seclevel = secLevels[seclevel2sliderpos(svif.callReadConfigInt((uint)svif.reg.REG_SECLEVEL))];
         // The same round trip through lockingTimes gives the time the locking slider shows.
         m_cur_lockingtime = m_ini_lockingtime = lockingTimes[lockingTime2SliderVal(svif.callReadConfigInt((uint)svif.reg.REG_LOCKINGTIME))];
         m_ini_webPassword = loadRadio(webPassword_enable1, webPassword_enable2, svif.reg.REG_WEBPASSWORD);
         m_ini_balloonMessages = loadRadio(balloonMessages_enable1, balloonMessages_enable2, svif.reg.REG_BALLOONMESSAGES);
         // HideTrayIcon_enable1 is "Disable": checked means the icon is hidden.
         m_ini_hideTrayIcon = loadRadio(HideTrayIcon_enable1, HideTrayIcon_enable2, svif.reg.REG_HIDETRAYICON);
         m_ini_picturelog = loadRadio(picturelog_enable1, picturelog_enable2, svif.reg.REG_PICTURELOG);
         m_ini_requirePasswords = loadRadio(requirePasswords_enable1, requirePasswords_enable2, svif.reg.REG_REQUIREPASSWORDS);
      }

      /// <summary>
      /// Radio buttons are compared as they stand, while the level and time use the m_cur_ fields
      /// the slider handlers keep.
      /// </summary>
      private bool ChangesHaveBeenMade()
      {
         return m_cur_seclevel != m_ini_seclevel || m_cur_lockingtime != m_ini_lockingtime ||
                webPassword_enable1.Checked != m_ini_webPassword || balloonMessages_enable1.Checked != m_ini_balloonMessages ||
                HideTrayIcon_enable1.Checked != m_ini_hideTrayIcon || picturelog_enable1.Checked != m_ini_picturelog ||
                requirePasswords_enable1.Checked != m_ini_requirePasswords;
      }

      /// <summary>
      /// Returns whether it wrote, so saveMainValues knows whether a commit is needed.
      /// </summary>
      private bool saveRadio(RadioButton on, bool ini, svif.reg id)
      {
         if (on.Checked == ini)
            return false;
         svif.callWriteConfigValue((uint)id, on.Checked ? "true" : "false");
         return true;
      }

      private void saveMainValues()
      {
         // Each setting is written only when changed, and one commit follows if any was.
         bool b = false;
         if (m_cur_seclevel != m_ini_seclevel)
         {
            svif.callWriteConfigInt((uint)svif.reg.REG_SECLEVEL, m_cur_seclevel);
            b = true;
         }
         if (m_cur_lockingtime != m_ini_lockingtime)
         {
            svif.callWriteConfigInt((uint)svif.reg.REG_LOCKINGTIME, m_cur_lockingtime);
            b = true;
         }
         // |= does not short-circuit, so every saveRadio call runs even after b is true.
         b |= saveRadio(webPassword_enable1, m_ini_webPassword, svif.reg.REG_WEBPASSWORD);
         b |= saveRadio(balloonMessages_enable1, m_ini_balloonMessages, svif.reg.REG_BALLOONMESSAGES);
         b |= saveRadio(HideTrayIcon_enable1, m_ini_hideTrayIcon, svif.reg.REG_HIDETRAYICON);
         b |= saveRadio(picturelog_enable1, m_ini_picturelog, svif.reg.REG_PICTURELOG);
         b |= saveRadio(requirePasswords_enable1, m_ini_requirePasswords, svif.reg.REG_REQUIREPASSWORDS);
         if (b)
            svif.callCommitChanges((int)svif.CommitChangesType.ChangedNoUpdate);
      }

      private void closeConsole()
      {
         // Closes this form, then its m_parent form.
         Close();
         m_parent.Close();
      }

      private void setgoback(ref bool b)
      {
         // b reports whether a different page is restored. Afterwards config_state equals
         // prevconfig_state, so a second back changes nothing.
         b = config_state != prevconfig_state;
         config_state = prevconfig_state;
         hideMainButtons = false;
      }

      // Goes back to the previous page when ok is true.
      private void goBackIf(bool ok)
      {
         bool b = false;
         if (ok)
            setgoback(ref b);
         // pageInit is skipped when ok is false or the previous page is the current one.
         if (b)
            pageInit();
      }

      private void okButton_Click(object sender, EventArgs e)
      {
         // OK applies the current subpage and returns to the page before it; on the main pages it
         // saves all main values and closes the console.
         switch (config_state)
         {
            case config_states.bioDBlist:
               // Deleting keeps the enrollment page open; the result is not used.
               bioDBlistDoDelete();
               break;
            case config_states.viewLogs:
               // The log page has nothing to apply, so OK just goes back.
               goBackIf(true);
               break;
            case config_states.manageProgramExceptions:
               goBackIf(progExlistDoApply());
               break;
            case config_states.manageWebSites:
               // manageWebSitesDoApply returns false after a save, so the page stays; with no row
               // selected OK goes back.
               goBackIf(manageWebSitesDoApply());
               break;
            case config_states.cameraSettings:
               goBackIf(cameraSettingsDoApply());
               break;
            case config_states.cameraProperties:
               // The properties thread, video and LED are stopped before leaving.
               cameraPropsEnd();
               goBackIf(true);
               break;
            case config_states.recognitionPage:
               goBackIf(recognitionPageDoApply());
               break;
            case config_states.enhancedSecurityPage:
               goBackIf(enhancedSecurityPageDoApply());
               break;
            default:
               saveMainValues();
               closeConsole();
               break;
         }
      }

      private void cancelButton_Click(object sender, EventArgs e)
      {
         // Each subpage asks about unsaved edits and goes back only when they may be discarded;
         // the enrollment and log pages just go back.
         switch (config_state)
         {
            case config_states.bioDBlist:
            case config_states.viewLogs:
               goBackIf(true);
               break;
            case config_states.manageProgramExceptions:
               goBackIf(progExlistAbortChangesMade());
               break;
            case config_states.manageWebSites:
               // false compares against the live selection instead of the recorded row.
               goBackIf(manageWebSitesAbortChangesMade(false));
               break;
            case config_states.cameraSettings:
               goBackIf(cameraSettingsAbortChangesMade());
               break;
            case config_states.cameraProperties:
               cameraPropsEnd();
               goBackIf(true);
               break;
            case config_states.recognitionPage:
               goBackIf(recognitionPageAbortChangesMade());
               break;
            case config_states.enhancedSecurityPage:
               goBackIf(enhancedSecurityPageAbortChangesMade());
               break;
            default:
               // Closes without asking when nothing changed; otherwise it closes unless the answer
               // is No, which is the default button.
               if (ChangesHaveBeenMade() == false || MessageBox.Show(svif.callTRL("Do you want to discard changes made?"),
                       svif.callTRL("Confirm Cancel"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                       MessageBoxDefaultButton.Button2) != DialogResult.No)
               {
                  closeConsole();
               }
               break;
         }
      }

      private bool confirmKeep(string question)
      {
         // Shows the translated question with a warning icon; true means the new value is kept.
         return MessageBox.Show(svif.callTRL(question), svif.callTRL("Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
      }

      private void timerSecLevel_Tick(object sender, EventArgs e)
      {
         // Stopped first so the prompt appears once and not again every 200 ms while it is open.
         timerSecLevel.Stop();
         // No further confirmation starts while this one is answered or the slider is put back.
         m_confirmingSecurityLevel = m_confirmingSecurityLevel2 = true;
         if ((m_cur_seclevel == (int)svif.SecurityLevelType.Continuous || m_cur_seclevel == (int)svif.SecurityLevelType.Disabled) && !confirmKeep("Do you want to keep this security level?"))
            seclevel_trackBar.Value = seclevel2sliderpos(m_ini_seclevel);
         // Cleared afterwards, so a later move to either extreme asks again.
         m_confirmingSecurityLevel = m_confirmingSecurityLevel2 = false;
      }

      private void timerDelayLocking_Tick(object sender, EventArgs e)
      {
         // Stopped before the prompt, as in timerSecLevel_Tick, so only one question is shown.
         timerDelayLocking.Stop();
         m_confirmingLockingTime = true;
         if (m_cur_lockingtime == 0 && !confirmKeep("Do you want to keep a locking time of 0?"))
            locktime_trackBar.Value = lockingTime2SliderVal(m_ini_lockingtime);
         m_confirmingLockingTime = false;
      }

      private void loadDefaults_button1_Click(object sender, EventArgs e)
      {
         if (MessageBox.Show(svif.callTRL("Do you want to load the default settings?"), svif.callTRL("Load Defaults"),
                 MessageBoxButtons.YesNo) == DialogResult.Yes)
         {
            // After the defaults are written and committed, loadMainValues reads them into the
            // m_ini_ and m_cur_ fields and the radio buttons, and pageInit is called.
            svif.callLoadDefaults();
            svif.callCommitChanges((int)svif.CommitChangesType.ChangedNoUpdate);
            loadMainValues();
            pageInit();
         }
      }
      #endregion

      private bool callValidateFaceOn(svif.ValidateCallerType caller)
      {
         // Shows an Access Denied message when svif.ValidateFaceOn fails, and the caller chooses
         // where to go next.
         if (svif.ValidateFaceOn(caller))
            return true;
         MessageBox.Show(svif.callTRL("Your face was not recognized."), svif.callTRL("Access Denied"));
         return false;
      }

      private void secfac_trackBar_ValueChanged(object sender, decimal value)
      {
         // Unlike the other sliders this one needs no confirmation; its text is refreshed on every
         // change.
         m_cur_secfac = secfac_trackBar.Value;
         setSecfacText();
      }

      private void logDBlist_button1_Click(object sender, EventArgs e)
      {
         // The same button serves the log page and the program exception page, told apart by
         // config_state.
         if (config_state == config_states.viewLogs)
         {
            if (MessageBox.Show(svif.callTRL("Are you sure you want to delete the usage log?"), svif.callTRL("Confirm Delete"),
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
               svif.callDeleteAuditLog();
               // Only the shown rows are cleared; the image list keeps its images until the page
               // is built again.
               logDBlist_list.Items.Clear();
            }
         }
         else if (progExlist_list.SelectedIndex >= 0)
         {
            // Removing a row changes only the list; the store is updated when OK runs
            // progExlistDoApply.
            progExlist_list.Items.RemoveAt(progExlist_list.SelectedIndex);
         }
      }

      private void button_1_Click(object sender, EventArgs e)
      {
         // Any non-empty text is added exactly as typed, and it reaches the store only through
         // progExlistDoApply.
         if (progExlist_textbox1.Text != "")
         {
            progExlist_list.Items.Add(progExlist_textbox1.Text);
            progExlist_textbox1.Clear();
         }
      }
   }

}
