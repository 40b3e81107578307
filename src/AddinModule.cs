/*
 * Shows a read-receipt command for Outlook mail on the reading tab, the mail explorer tab and the
 * mail item context menu, and sends a receipt report when it is clicked. Selection-change,
 * context-menu and inspector-activation events pass the current mail item to RefreshRR. RefreshRR
 * shows the controls only for received IPM.Note messages. It sets their captions and tips, and
 * sets a Tag of 0 (not yet sent) or 1 (already sent). A click reads that Tag and hands the item to
 * SendAndUpdate, which sends the receipt, stamps the item with a date-time user property and calls
 * RefreshRR again. The ribbon controls are the shared state, so a click always acts on whatever
 * the last RefreshRR left in them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using _Outlook = Microsoft.Office.Interop.Outlook;

namespace IReadIt
{
    /// <summary>
    ///   Add-in Express Add-in Module
    /// </summary>
    [Guid("4E28FFB1-3BF9-42C6-B821-39EF27AE10AE"),
    ProgId("IReadIt.AddinModule")]
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Maximum length of each detail line in the tooltip preview before it is cut and given
        /// "...".
        /// </summary>
        private static int iPreviewLength = 32;
        /// <summary>
        /// Three spaces that indent the To, Subject and Sent lines of the receipt text.
        /// </summary>
        private static string sIndent = new string(' ', 3);
        /// <summary>
        /// Name of the mail item user property that holds the time the last receipt was sent; its
        /// presence is what marks an item as already answered.
        /// </summary>
        private static string userPropertyName = "RRsentOn";
        /// <summary>
        /// Counts sends made through this module instance since the last prompt; SendAndUpdate
        /// resets it once it passes 5.
        /// </summary>
        private int irrCounter = 0;

        public AddinModule()
        {
            // Required for Windows Forms
            System.Windows.Forms.Application.EnableVisualStyles();
            // Creates the ribbon controls and attaches the event handlers, so no handler below can
            // fire before this runs.
            InitializeComponent();
        }

        // Required by Add-in Express - Do not remove
        // Outlook uses the function to get menus, ribbon XML, and images
        public override IContainer GetContainer()
        {
            // A container is required if you are going to use Add-In Express components
            if (components == null)
                components = new Container();
            // Lazily creates the container so a call made before InitializeComponent still gets a
            // usable instance.
            return components;
        }

        #region Add-in Express automatic code

        // Required by Add-in Express - Do not remove
        // Used to register COM Add-in
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        // Required by Add-in Express - Do not remove
        // Used to unregister the add-in
        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        // Required by Add-in Express - Do not remove
        // Return the add-in module instance
        public static AddinModule CurrentInstance
        {
            get
            {
                // Null when the running module is not an AddinModule.
                return ADXAddinModule.CurrentInstance as AddinModule;
            }
        }
        #endregion

        #region Host Wrappers

        public _Application OutlookApp
        {
            // Null when the host is not Outlook, and every Outlook call below goes through this
            // cast.
            get { return this.HostApplication as _Application; }
        }
        #endregion

        private void adxOutlookAppEvents1_ItemContextMenuDisplay(object sender, object commandBar, object target)
        {
            // The selection handler ignores both arguments and reads the active explorer itself,
            // so passing nulls is enough to refresh the context menu button before it appears.
            adxOutlookAppEvents1_ExplorerSelectionChange(null, null);
        }

        private void adxOutlookAppEvents1_ExplorerSelectionChange(object sender, object explorer)
        {
            // Everything is hidden first, so any early exit (no selection, non-mail item, failed
            // lookup) leaves the controls hidden; only RefreshRR can show them again.
            adxRibbonGroup1.Visible = false;
            adxRibbonGroup2.Visible = false;
            adxRibbonButtonContextExpl.Visible = false;
            Selection selection = null;
            try
            {
                // ActiveExplorer can fail or return null, for example with no explorer window
                // open; the empty catch leaves selection null and the controls stay hidden.
                selection = OutlookApp.ActiveExplorer().Selection;
            }
            catch
            {
            }
            if (null != selection)
            {
                if (selection.Count > 0)
                {
                    // Outlook collections are 1-based, and with several items selected only the
                    // first one drives the controls.
                    object selItem = selection[1];
                    if (null != selItem)
                    {
                        if (selItem is _Outlook.MailItem)
                        {
                            MailItem mail = null;
                            try
                            {
                                mail = selItem as MailItem;
                            }
                            catch { }
                            if (null != mail)
                            {
                                RefreshRR(mail);
                                // The mail and selItem variables refer to the same item, so the
                                // object is released through both variables once RefreshRR has
                                // finished with it.
                                Marshal.ReleaseComObject(mail);
                                mail = null;
                            }
                        }
                        Marshal.ReleaseComObject(selItem);
                        selItem = null;
                    }
                }
                Marshal.ReleaseComObject(selection);
                selection = null;
            }
        }

        private void adxOutlookAppEvents1_InspectorActivate(object sender, object inspector, string folderName)
        {
            _Outlook.Inspector insp = null;
            try
            {
                insp = inspector as _Outlook.Inspector;
            }
            catch
            {
            }
            if (null != insp)
            {
                object item = null;
                try
                {
                    // Reading CurrentItem can throw; the item is then treated as absent and the
                    // controls keep their current state.
                    item = insp.CurrentItem;
                }
                catch
                {
                }
                if (null != item)
                    if (item is _Outlook.MailItem)
                    {
                        // The inspector path calls RefreshRR without hiding the controls first, so
                        // for a non-mail item they keep whatever state they had before.
                        MailItem mail = item as _Outlook.MailItem;
                        RefreshRR(mail);
                    }
                insp = null;
            }
        }

        /// <summary>
        /// Decides the item was received by this user. It reads a string via a MAPI property tag as
        /// the owner address. It then walks the Exchange mailbox accounts and compares each
        /// account's current user address with that owner, ignoring case. Returns true on the first
        /// match and false if any lookup fails or no account matches.
        /// </summary>
        private bool detectIngoing(_Outlook.MailItem mail)
        {
            bool bIngoing = false;
            string owner = null;
       
            _Outlook.PropertyAccessor pa = mail.PropertyAccessor;

            try
            {
                owner = pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0076001F").ToString();
            }
            catch { }
            
            string owner2 = null;
            try
            {
                // This first lookup only gates the account loop: if the sending account has no
                // current user address, the loop is skipped and the result is false.
                _Outlook.Account sendUsing = mail.SendUsingAccount;
                _Outlook.Recipient CurrUser = sendUsing.CurrentUser;
                _Outlook.AddressEntry ae = CurrUser.AddressEntry;
                owner2 = ae.Address;
                ae = null;
                CurrUser = null;
                sendUsing = null;
            }
            catch { }

            if (!String.IsNullOrEmpty(owner2))
            {
                Microsoft.Office.Interop.Outlook.NameSpace NS = OutlookApp.GetNamespace("MAPI");
                foreach (Microsoft.Office.Interop.Outlook.Account ac in NS.Accounts)
                {
                    Store store = null;
                    try
                    {
                        store = ac.DeliveryStore;
                    }
                    catch { }

                    // Only primary or additional Exchange mailbox stores take part; accounts of
                    // other store types are never compared.
                    if ((null != store) 
                        && ((store.ExchangeStoreType == OlExchangeStoreType.olPrimaryExchangeMailbox) || (store.ExchangeStoreType == OlExchangeStoreType.olAdditionalExchangeMailbox)))
                    {
                        try
                        {
                            Microsoft.Office.Interop.Outlook.Recipient CurrUser = ac.CurrentUser;
                            Microsoft.Office.Interop.Outlook.AddressEntry ae = CurrUser.AddressEntry;
                            owner2 = ae.Address;
                            ae = null;
                            CurrUser = null;
                        }
                        catch { }
                        if (!String.IsNullOrEmpty(owner2))
                        {
                            // With owner left null by a failed property read, the comparison is
                            // nonzero and the account does not count as a match.
                            if (String.Compare(owner, owner2, true) == 0)
                            {
                                bIngoing = true;
                                break;
                            }
                        }
                        store = null;
                    }
                }
               
            }
            return bIngoing;
        }

        /// <summary>
        /// Second test for incoming mail: three boolean MAPI properties are read, and any one of
        /// them being true marks the item as received. A missing property throws and is taken as
        /// false.
        /// </summary>
        private bool detectIngoingByRecipientFlags(_Outlook.MailItem mail)
        {
            bool bIngoing = false;
            _Outlook.PropertyAccessor pa = mail.PropertyAccessor;

            bool p1 = false;
            bool p2 = false;
            bool p3 = false;
            try
            {
                p1 = (bool)pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0059000B");
            }
            catch { }
            try
            {
                p2 = (bool)pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0057000B");
            }
            catch { }

            try
            {
                p3 = (bool)pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0058000B");
            }
            catch { }

            bIngoing = (p1 || p2 || p3);
            return bIngoing;
        }

        /// <summary>
        /// Single place that sets visibility, captions, tips, labels and the 0/1 Tag on all the
        /// read-receipt controls from one mail item; the click handlers and SendAndUpdate rely on
        /// the Tag it leaves.
        /// </summary>
        private void RefreshRR(MailItem mail)
        {
            // Short-circuit: the recipient-flag test runs only when the owner comparison finds no
            // match.
            bool bIngoing = detectIngoing(mail) || detectIngoingByRecipientFlags(mail);
            // The comparison is against the whole class in upper case, so derived classes such as
            // IPM.Note.Something are hidden as well.
            if ((mail.MessageClass.ToUpper() != "IPM.NOTE") || (false == bIngoing))
            {
                adxRibbonGroup1.Visible = false;
                adxRibbonGroup2.Visible = false;
                adxRibbonButtonContextExpl.Visible = false;
            }
            else
            {
                adxRibbonGroup1.Visible = true;
                adxRibbonGroup2.Visible = true;
                adxRibbonButtonContextExpl.Visible = true;

                // The preview form of the receipt text, cut per line, becomes the inspector
                // button's rich tooltip.
                adxRibbonButtonInsp.SuperTip = ReadReceiptBody(mail, true);
                int newVsSent = 0;

                string caption = "  Send RR";
                string screenTip = "Send Read Receipt";
                // A stored send time switches the buttons to their resend texts and sets newVsSent
                // to 1.
                if (UserPropertyExists(mail.UserProperties))
                {
                    caption = "Resend";
                    screenTip = "Resend Read Receipt";
                    newVsSent = 1;
                }
                adxRibbonButtonInsp.Caption = caption;
                adxRibbonButtonContextExpl.Caption = screenTip;
                // The Tag carries 0 or 1 to the click handlers, which ignore clicks on buttons
                // whose Tag is anything else.
                adxRibbonButtonInsp.Tag = newVsSent;
                adxRibbonButtonContextExpl.Tag = newVsSent;

                
                if (newVsSent == 0)
                {
                    adxRibbonButtonInsp.ScreenTip = "Send Read Receipt";
                    adxRibbonLabel1.Caption = string.Empty;
                    adxRibbonLabel1.Visible = false;
                }
                else
                {
                    // Safe to cast only because SendAndUpdate creates this property as an
                    // olDateTime.
                    DateTime RRsent = (DateTime)mail.UserProperties[userPropertyName].Value;
                    // Splits the time over three label lines: weekday, day-month-year, then
                    // hours:minutes.
                    string sentReceipt = RRsent.ToString("ddd,\n dd MMM yyy\n HH:mm");
                    adxRibbonButtonInsp.ScreenTip = "Send additional Read Receipt";
                    adxRibbonLabel1.Caption = "Sent on " + sentReceipt;
                    adxRibbonLabel1.Visible = true;
                }
                // These copies must come after the inspector controls are set, since the context
                // menu button, the explorer button and the second label mirror them.
                adxRibbonButtonContextExpl.ScreenTip = adxRibbonButtonInsp.ScreenTip;
                adxRibbonButtonContextExpl.SuperTip = adxRibbonButtonInsp.SuperTip;

                adxRibbonButton3.Caption = adxRibbonButtonInsp.Caption;
                adxRibbonButton3.Tag = adxRibbonButtonInsp.Tag;
                adxRibbonButton3.ScreenTip = adxRibbonButtonInsp.ScreenTip;
                adxRibbonButton3.SuperTip = adxRibbonButtonInsp.SuperTip;

                adxRibbonLabel2.Caption = adxRibbonLabel1.Caption;
                adxRibbonLabel2.Visible = adxRibbonLabel1.Visible;


            }
        }    

        private void adxRibbonButtonInsp_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            int itag = -1;
            ADXRibbonButton g = null;
            try
            {
                g = sender as ADXRibbonButton;
            }
            catch
            {
            }
            if (null != g)
            {
                // Unboxes the 0 or 1 that RefreshRR stored; itag stays -1 when the sender is not a
                // ribbon button.
                itag = (int)g.Tag;
            }

            if (itag == 0 || itag == 1)
            {
                Inspector insp = null;
                try
                {
                    // Uses the active inspector, so the item sent is whichever message window has
                    // focus at click time.
                    insp = OutlookApp.ActiveInspector();
                }
                catch
                {
                }
                if (null != insp)
                {
                    //runs from TabReadMessage
                    SendAndUpdate(insp.CurrentItem, itag);
                    Marshal.ReleaseComObject(insp);
                    insp = null;
                }
            }
        }

        private void adxRibbonButtonExpl_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            int itag = -1;
            ADXRibbonButton g = null;
            try
            {
                g = sender as ADXRibbonButton;
            }
            catch
            {
            }
            if (null != g)
            {
                itag = (int)g.Tag;
            }

            if (itag == 0 || itag == 1)
            {
                Selection selection = null;
                try
                {
                    // Same Tag rule as the inspector handler; the explorer tab button and the
                    // context menu button both read the first selected item of the active
                    // explorer.
                    selection = OutlookApp.ActiveExplorer().Selection;
                }
                catch
                {
                }
                if (null != selection)
                {
                    if (selection.Count > 0)
                    {
                        //runs from TabMail or context menu
                        SendAndUpdate(selection[1], itag);
                    }
                    Marshal.ReleaseComObject(selection);
                    selection = null;
                }

            }
        }

        /// <summary>
        /// Sends the receipt for one item and records it. It then updates the item's stored send
        /// time and refreshes the controls. Takes ownership of selItem and releases it before
        /// returning.
        /// </summary>
        private void SendAndUpdate(object selItem, int iTag)
        {
            if (null != selItem)
            {
                if (selItem is _Outlook.MailItem)
                {
                    MailItem mail = null;
                    try
                    {
                        mail = selItem as MailItem;
                    }
                    catch
                    {
                    }
                    if (null != mail)
                    {
                        //Sending RR
                        _Outlook.MailItem MailReply = mail.Reply();
                        // The reply's default subject is replaced with the original subject.
                        MailReply.Subject = mail.Subject;
                        // The full, uncut receipt text is the body; the cut version is only for
                        // tooltips.
                        MailReply.Body = ReadReceiptBody(mail, false);
                        MailReply.BodyFormat = OlBodyFormat.olFormatPlain; 
                        // The sent receipt is not kept as a copy in Sent Items.
                        MailReply.DeleteAfterSubmit = true;
                        // Changing the class turns the reply into a read-notification report
                        // rather than an ordinary message.
                        MailReply.MessageClass = "REPORT.IPM.Note.IPNRN";
                        MailReply.Send();
                        

                        irrCounter++;
                        // The counter reaches 6 on the sixth send, shows the prompt, then goes
                        // back to 0, so the prompt repeats every six sends.
                        if (irrCounter > 5)
                        {
                            DialogResult confirm = MessageBox.Show(
                                "You are running a demo version of IReadIt add-in\nDo you want to buy the full version?", "IReadIt",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
                            if (confirm == DialogResult.Yes)
                            {
                                Process.Start("https://garnovo.com/ireadit.shtml?#prices");
                            }
                            irrCounter = 0;
                        }

                        // Both callers pass only 0 or 1, so this block runs on every send.
                        if (iTag == 0 || iTag == 1)
                        {
                            //add or update date sent custom message property 
                            bool bExists = UserPropertyExists(mail.UserProperties);
                            UserProperty up = null;

                            // An existing property is reused, so a resend overwrites the stored
                            // time rather than adding a second property. With no property present,
                            // a new one is added below.
                            if (bExists)
                            {
                                try
                                {
                                    up = mail.UserProperties[userPropertyName];
                                }
                                catch { }


                            }
                            if (!bExists)
                            {
                                try
                                {
                                    up = mail.UserProperties.Add(userPropertyName, OlUserPropertyType.olDateTime, Type.Missing, Type.Missing);
                                }
                                catch { }
                            }
                            // If both the lookup and the add failed, the item is neither saved nor
                            // refreshed.
                            if (null != up)
                            {
                                up.Value = DateTime.Now;
                                // Marking the item read and saving it keeps the new time;
                                // RefreshRR then sees the property and shows the resend texts and
                                // the time label.
                                mail.UnRead = false;
                                mail.Save();
                                RefreshRR(mail);
                            }
                        }
                        Marshal.ReleaseComObject(mail);
                        mail = null;
                    }
                }
                // Releases the caller's reference too, including the CurrentItem passed from the
                // inspector handler.
                Marshal.ReleaseComObject(selItem);
                selItem = null;
            }
        }

        /// <summary>
        /// Builds the receipt text. With blnPreView set, each detail line is cut to iPreviewLength
        /// (32) characters plus "...". Since "   To: " takes 7 characters, a preview shows only the
        /// first 25 characters of the name. The sent body is never cut.
        /// </summary>
        private string ReadReceiptBody(_Outlook.MailItem mail, bool blnPreView)
        {
            // The receipt text always starts with this marker line.
            string strBody = "[IReadIt DEMO VERSION]";

            strBody += "\nYour message";

            string strTo = sIndent +"To: " + mail.ReceivedByName;
		    // The length check includes the indent and the label. For example, "   To: " plus a
		    // 30-character name is 37 characters, which becomes the first 32 plus "...".
		    if (strTo.Length > iPreviewLength && blnPreView)
            {
                strTo = strTo.Substring(0, iPreviewLength) + "...";
            }
            strBody += "\n" + "\n" + strTo;

            string strSubj = sIndent + "Subject: " + mail.Subject;
		    if (strSubj.Length > iPreviewLength && blnPreView)
            {
                strSubj = strSubj.Substring(0, iPreviewLength) + "...";
            }
			strBody += "\n" + strSubj;

		    string strSent = sIndent + "Sent: " + DateTimeStamp(mail.SentOn);
		    if (strSent.Length > iPreviewLength && blnPreView)
            {
                strSent = strSent.Substring(0, iPreviewLength) + "...";
            }
            strBody += "\n" + strSent;     

            strBody += "\n" + "\nwas read on " + DateTimeStamp(System.DateTime.Now);

            return strBody;
        }

        private string DateTimeStamp(DateTime today)
        {
            // The "r" format writes the value as given, without converting it to UTC, and always
            // ends with the literal GMT. The code below swaps that suffix for the real local
            // offset.
            string strToday = today.ToString("r");
            System.TimeZone zone = System.TimeZone.CurrentTimeZone;
            // A TimeSpan prints as hh:mm:ss with a leading minus only when negative, so
            // non-negative offsets get a plus sign added here.
            string strTZ = zone.GetUtcOffset(today).ToString();
            if (!strTZ.StartsWith("-"))
            {
                strTZ = "+" + strTZ;
            }
            // Keeping six characters drops the seconds. For example "+02:00:00" gives "+02:00" and
            // "-05:00:00" gives "-05:00", so "14:30:00 GMT" becomes "14:30:00 (UTC +02:00)".
            strTZ = strTZ.Substring(0, 6);
            strTZ = "(UTC " + strTZ + ")";
            return strToday.Replace("GMT", strTZ);
        }

        private bool UserPropertyExists(UserProperties up)
        {
            bool bExists = false;
            // Walks the 1-based collection from Count down to 1 and stops at the first matching
            // name; an empty collection returns false.
            for (int i = up.Count; i > 0; i--)
            {
                if (up[i].Name == userPropertyName)
                {
                    bExists = true;
                    break;
                }
            }
            return bExists;
        }

    }
}
