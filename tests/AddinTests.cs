using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using IReadIt.Example;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace IReadIt.Tests
{
    /// <summary>
    /// Drives the add-in as Outlook does, through the example host and the stand-ins in stubs/.
    /// </summary>
    public class AddinTests
    {
        /// <summary>
        /// Me is used both as the account's address and as the received-by address, which is the
        /// match the theory below expects to show the controls.
        /// </summary>
        private const string Me = "/o=Contoso/cn=ann";
        private const string Subject = "Quarterly figures for the board meeting";
        private const string KeyName = @"Software\Microsoft\Office\Outlook\Addins\IReadIt.AddinModule";
        private readonly List<Outlook.MailItem> mails = new List<Outlook.MailItem>();
        private Outlook.Application app;
        private AddinModule module;

        /// <summary>
        /// This builds a nine-field record in the order LoadMailbox parses, with the sent time
        /// fixed at 2026-12-01 09:30. Mail(Me, "to-me") ends with "|IPM.Note|to-me".
        /// </summary>
        private static string Mail(string receivedBy, string flags = "", string messageClass = "IPM.Note", string subject = Subject)
        {
            return "mail|" + subject + "|Bob|bob@example.com|Ann Smith|" + receivedBy + "|2026-12-01 09:30|" + messageClass + "|" + flags;
        }

        /// <summary>
        /// The module is connected directly rather than through the registry, so these tests do not
        /// depend on registration. xUnit creates a new instance for each test, so mails starts
        /// empty.
        /// </summary>
        private void Start(params string[] mailbox)
        {
            app = Host.LoadMailbox(mailbox, mails);
            module = new AddinModule();
            module.OnConnection(app);
        }

        private static void Register(bool register)
        {
            Host.Register(typeof(AddinModule).Assembly, register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute));
        }

        /// <summary>
        /// First throws when no such tab or menu exists, which fails the test.
        /// </summary>
        private ADXRibbonControl Top(string idMso)
        {
            return module.GetContainer().Components.OfType<ADXRibbonControl>()
                .First(c => idMso == null ? c is ADXRibbonContextMenu : (c as ADXRibbonTab)?.IdMso == idMso);
        }

        private ADXRibbonGroup Group(string idMso)
        {
            // Single requires exactly one group in the tab.
            return Top(idMso).Controls.OfType<ADXRibbonGroup>().Single();
        }

        private ADXRibbonButton Button(string idMso)
        {
            // The context menu holds its button directly, while a tab holds it inside its group.
            return (idMso == null ? Top(null) : Group(idMso)).Controls.OfType<ADXRibbonButton>().Single();
        }

        private ADXRibbonLabel Label(string idMso)
        {
            return Group(idMso).Controls.OfType<ADXRibbonLabel>().Single();
        }

        [Fact]
        public void RegisterWritesTheOutlookAddinKeyAndUnregisterRemovesIt()
        {
            Register(true);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                Assert.Equal("IReadIt(DEMO)", key.GetValue("FriendlyName"));
                Assert.StartsWith("This Outlook add-in", (string)key.GetValue("Description"));
                // The stored DWORD reads back as a boxed Int32, which is why it equals 3.
                Assert.Equal(3, key.GetValue("LoadBehavior"));
            }
            Register(false);
            Assert.Null(Registry.CurrentUser.OpenSubKey(KeyName));
        }

        [Fact]
        public void OutlookLoadsTheRegisteredAddinAndConnectsIt()
        {
            app = Host.LoadMailbox(new[] { "account|" + Me + "|primary", Mail(Me) }, mails);
            Register(true);
            // The finally block removes the key even when an assertion fails, so the next line can
            // check that nothing is loaded afterward.
            try
            {
                module = (AddinModule)Host.LoadAddins(app, typeof(AddinModule).Assembly).Single();
                Assert.Same(module, AddinModule.CurrentInstance);
                Assert.Same(app, module.OutlookApp);
                app.Select(mails[0]);
                Assert.True(Group("TabMail").Visible);
            }
            finally
            {
                Register(false);
            }
            Assert.Empty(Host.LoadAddins(app, typeof(AddinModule).Assembly));
        }

        [Fact]
        public void SelectingAMailShowsTheControlsOnlyForAnIncomingOne()
        {
            Start("account|" + Me + "|primary", Mail(Me), Mail("list@example.org"));
            app.Select(mails[0]);
            Assert.True(Group("TabMail").Visible);
            // The tab caption starts with two spaces, unlike the context menu caption.
            Assert.Equal("  Send RR", Button("TabMail").Caption);
            Assert.Equal("Send Read Receipt", Button("TabMail").ScreenTip);
            Assert.StartsWith("[IReadIt DEMO VERSION]\nYour message", Button("TabMail").SuperTip);
            Assert.False(Label("TabMail").Visible);
            Assert.True(Button(null).Visible);
            Assert.Equal("Send Read Receipt", Button(null).Caption);

            app.Select(mails[1]);
            Assert.False(Group("TabMail").Visible);
            Assert.False(Button(null).Visible);
        }

        [Fact]
        public void TheContextMenuRefreshesForTheSelectedMail()
        {
            // Clicking the tab sends a receipt for A. Opening B, which has no receipt, shows "
            // Send RR", but showing the context menu refreshes the tab for the selection, still A,
            // so its caption becomes Resend.
            Start("account|" + Me + "|primary", Mail(Me, subject: "A"), Mail(Me, subject: "B"));
            app.Select(mails[0]);
            Host.Click(module, "tab");
            app.Open(mails[1]);
            Assert.Equal("  Send RR", Button("TabMail").Caption);

            app.ShowItemContextMenu();
            Assert.Equal("Resend", Button("TabMail").Caption);
            Assert.Equal("Resend Read Receipt", Button(null).Caption);
        }

        [Fact]
        public void OpeningAMailRefreshesItsRibbon()
        {
            Start("account|" + Me + "|primary", Mail("list@example.org"), Mail(Me));
            app.Select(mails[0]);
            // Selecting a non-incoming mail hides the read-message group. Opening an incoming one
            // shows it, so InspectorActivate refreshes TabReadMessage.
            Assert.False(Group("TabReadMessage").Visible);

            app.Open(mails[1]);
            Assert.True(Group("TabReadMessage").Visible);
            Assert.Equal("  Send RR", Button("TabReadMessage").Caption);
        }

        [Fact]
        public void TheOpenedMailsButtonSendsAReceiptAndMarksTheMail()
        {
            Start("account|" + Me + "|primary", Mail(Me));
            app.Open(mails[0]);
            Host.Click(module, "inspector");

            Outlook.MailItem receipt = app.Submitted.Single();
            Assert.Equal("Bob <bob@example.com>", receipt.To);
            Assert.Equal(Subject, receipt.Subject);
            Assert.Equal("REPORT.IPM.Note.IPNRN", receipt.MessageClass);
            Assert.Equal(Outlook.OlBodyFormat.olFormatPlain, receipt.BodyFormat);
            Assert.True(receipt.DeleteAfterSubmit);
            Assert.Contains("\n   Subject: " + Subject + "\n", receipt.Body);
            // The offset is matched loosely because it depends on the machine's time zone.
            Assert.Matches(@"\n   Sent: Tue, 01 Dec 2026 09:30:00 \(UTC [+-]\d\d:\d\d\)\n\nwas read on .* \(UTC [+-]\d\d:\d\d\)$", receipt.Body);

            Outlook.MailItem mail = mails[0];
            Assert.InRange((DateTime)mail.UserProperties["RRsentOn"].Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.False(mail.UnRead);
            // Saved is true only if the add-in saves after setting UnRead and RRsentOn, since both
            // setters clear it.
            Assert.True(mail.Saved);
            Assert.Equal("Resend", Button("TabReadMessage").Caption);
            Assert.StartsWith("Sent on ", Label("TabReadMessage").Caption);
        }

        [Fact]
        public void TheMailTabAndContextMenuButtonsSendAndResendForTheSelection()
        {
            Start("account|" + Me + "|primary", Mail(Me));
            app.Select(mails[0]);
            Host.Click(module, "tab");
            object firstSent = mails[0].UserProperties["RRsentOn"].Value;
            app.ShowItemContextMenu();
            Host.Click(module, "menu");

            Assert.Equal(2, app.Submitted.Count);
            Assert.All(app.Submitted, receipt => Assert.Equal("REPORT.IPM.Note.IPNRN", receipt.MessageClass));
            // A count of 1 shows that the resend reassigned RRsentOn rather than adding a second
            // property. Each assignment stores a new boxed DateTime, so NotSame proves the
            // reassignment.
            Assert.Equal(1, mails[0].UserProperties.Count);
            Assert.NotSame(firstSent, mails[0].UserProperties["RRsentOn"].Value);
            Assert.Equal("Resend Read Receipt", Button(null).Caption);
            Assert.True(Label("TabMail").Visible);
        }

        /// <summary>
        /// Controls show for an Exchange store (primary or additional) when received-by equals the
        /// account address. Otherwise a to-me, cc-me or recip-me flag is needed. The S/MIME class
        /// hides them even when address and flag match. A null store passes an empty record, which
        /// LoadMailbox skips, leaving no account at all.
        /// </summary>
        [Theory]
        [InlineData("primary", Me, "", "IPM.Note", true)]
        [InlineData("additional", Me, "", "IPM.Note", true)]
        [InlineData("none", Me, "", "IPM.Note", false)]
        [InlineData(null, Me, "", "IPM.Note", false)]
        [InlineData("none", "list@example.org", "to-me", "IPM.Note", true)]
        [InlineData("none", "list@example.org", "cc-me", "IPM.Note", true)]
        [InlineData("none", "list@example.org", "recip-me", "IPM.Note", true)]
        [InlineData("primary", "list@example.org", "", "IPM.Note", false)]
        [InlineData("primary", Me, "to-me", "IPM.Note.SMIME", false)]
        public void OnlyAnIncomingNoteShowsTheControls(string store, string receivedBy, string flags, string messageClass, bool shown)
        {
            Start(store == null ? "" : "account|" + Me + "|" + store, Mail(receivedBy, flags, messageClass));
            app.Select(mails[0]);
            Assert.Equal(shown, Group("TabMail").Visible);
        }

        [Fact]
        public void ThePreviewCutsEachLineAt32Characters()
        {
            Start("account|" + Me + "|primary", Mail(Me));
            app.Select(mails[0]);
            string[] preview = Button("TabMail").SuperTip.Split('\n');
            // The preview cuts each line at 32 characters. "   Subject: " is 12 characters, plus
            // 20 of the subject makes 32, then "...". "   Sent: " is 9, plus "Tue, 01 Dec 2026
            // 09:30:" at 23 makes 32. The To line has 16 characters and stays whole.
            Assert.Equal("   To: Ann Smith", preview[3]);
            Assert.Equal("   Subject: Quarterly figures fo...", preview[4]);
            Assert.Equal("   Sent: Tue, 01 Dec 2026 09:30:...", preview[5]);
            Assert.StartsWith("was read on ", preview[7]);
        }
    }
}
