// Plays Outlook's part for the add-in through the stand-ins in stubs/: registers it as regasm does,
// or loads it on a mailbox file and acts as the user, one command a line (see the README).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace IReadIt.Example
{
    public static class Host
    {
        /// <summary>
        /// The path is relative to HKCU. Register, PrintAddinsKey and LoadAddins all open this same
        /// key, so LoadAddins finds whatever subkeys the registration methods wrote here.
        /// </summary>
        private const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins";
        /// <summary>
        /// LoadMailbox stores the sixth field of each mail record (f[5]) under this schema name,
        /// through the mail's PropertyAccessor.
        /// </summary>
        private const string ReceivedByAddress = "http://schemas.microsoft.com/mapi/proptag/0x0076001F";

        /// <summary>
        /// These are the words allowed in a mail record's ninth field. Every mail gets all three
        /// properties set, true for the listed words and false for the rest, so reading any of them
        /// never throws on a mail loaded from a file.
        /// </summary>
        private static readonly Dictionary<string, string> Flags = new Dictionary<string, string>
        {
            { "to-me", "http://schemas.microsoft.com/mapi/proptag/0x0057000B" },
            { "cc-me", "http://schemas.microsoft.com/mapi/proptag/0x0058000B" },
            { "recip-me", "http://schemas.microsoft.com/mapi/proptag/0x0059000B" }
        };

        /// <summary>
        /// This maps the third field of an account record; a word that is not a key throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        private static readonly Dictionary<string, Outlook.OlExchangeStoreType> StoreTypes = new Dictionary<string, Outlook.OlExchangeStoreType>
        {
            { "primary", Outlook.OlExchangeStoreType.olPrimaryExchangeMailbox },
            { "additional", Outlook.OlExchangeStoreType.olAdditionalExchangeMailbox },
            { "none", Outlook.OlExchangeStoreType.olNotExchange }
        };

        /// <summary>
        /// This maps the word after "click" to the IdMso of the tab that Click searches. The word
        /// "menu" is handled separately and has no entry here.
        /// </summary>
        private static readonly Dictionary<string, string> Tabs = new Dictionary<string, string>
        {
            { "tab", "TabMail" },
            { "inspector", "TabReadMessage" }
        };

        /// <summary>
        /// Main returns 2 for a wrong argument count, 1 when no add-in gets loaded and 0 otherwise.
        /// The loop ends at end of input or on a line that is "quit" after trimming.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: IReadIt.Example.exe register | unregister | <mailbox file>");
                return 2;
            }
            // Both modes look only at types in the assembly that defines AddinModule.
            Assembly addin = typeof(AddinModule).Assembly;
            if (args[0] == "register" || args[0] == "unregister")
            {
                // The key is printed after unregistering as well, so the listing shows that the
                // add-in's subkey is gone.
                Register(addin, args[0] == "register" ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute));
                PrintAddinsKey();
                return 0;
            }
            List<Outlook.MailItem> mails = new List<Outlook.MailItem>();
            // Mails are added in file order, so the command number n addresses mails[n - 1].
            Outlook.Application app = LoadMailbox(File.ReadAllLines(args[0]), mails);
            // Only subkeys with LoadBehavior 3 are loaded, so the mailbox mode finds nothing until
            // "register" has been run.
            List<ADXAddinModule> modules = LoadAddins(app, addin);
            if (modules.Count == 0)
            {
                Console.WriteLine("No add-in is registered.");
                return 1;
            }
            int printed = 0;
            string line;
            while (null != (line = Console.ReadLine()) && line.Trim() != "quit")
            {
                // Runs of spaces collapse, so "select   2" still gives two words.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int n = 0;
                if (words.Length == 2 && (words[0] == "select" || words[0] == "open"))
                {
                    // With three mails loaded, "select 0", "select 4" and "select x" all print
                    // this message and skip the control printout.
                    if (!int.TryParse(words[1], out n) || n < 1 || n > mails.Count)
                    {
                        Console.WriteLine("No mail " + words[1] + ": the mailbox holds " + mails.Count + ".");
                        continue;
                    }
                    if (words[0] == "select")
                        app.Select(mails[n - 1]);
                    else
                        app.Open(mails[n - 1]);
                }
                else if (words.Length == 1 && words[0] == "menu")
                    app.ShowItemContextMenu();
                else if (words.Length == 2 && words[0] == "click" && (words[1] == "menu" || Tabs.ContainsKey(words[1])))
                    modules.ForEach(module => Click(module, words[1]));
                else
                {
                    // Unknown commands also skip the printout, so controls are printed only after
                    // a command that reached the add-in.
                    Console.WriteLine("Unknown command: " + line.Trim());
                    continue;
                }
                modules.ForEach(PrintControls);
                // Skip(printed) lists only receipts submitted since the previous command. The
                // Replace indents every body line by two spaces under its "Submitted:" line.
                foreach (Outlook.MailItem sent in app.Submitted.Skip(printed))
                    Console.WriteLine(("Submitted: to " + sent.To + "; subject \"" + sent.Subject + "\"; " + sent.MessageClass + "; "
                        + sent.BodyFormat + "; delete after submit " + sent.DeleteAfterSubmit + "\n" + sent.Body).Replace("\n", "\n  "));
                printed = app.Submitted.Count;
            }
            return 0;
        }

        /// <summary>
        /// What regasm does: calls each method of the add-in marked with the attribute, with its type.
        /// </summary>
        public static void Register(Assembly addin, Type attribute)
        {
            // Without FlattenHierarchy, GetMethods returns no static methods inherited from base
            // classes, so only methods declared by the add-in's own types are found. Each method
            // is invoked with its declaring type as the single argument, so a marked method needs
            // exactly one parameter that accepts a Type.
            foreach (Type type in addin.GetTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    if (method.IsDefined(attribute, false))
                        method.Invoke(null, new object[] { type });
        }

        private static void PrintAddinsKey()
        {
            // This lists every add-in under the key, not just this one. CreateSubKey creates the
            // key if it is missing, so a fresh registry prints only the header.
            Console.WriteLine(@"HKCU\" + AddinsKey + ":");
            using (RegistryKey addins = Registry.CurrentUser.CreateSubKey(AddinsKey))
                foreach (string name in addins.GetSubKeyNames())
                    using (RegistryKey key = addins.OpenSubKey(name))
                    {
                        Console.WriteLine("  " + name);
                        foreach (string value in key.GetValueNames())
                            Console.WriteLine("    " + value + " = " + key.GetValue(value));
                    }
        }

        /// <summary>
        /// Builds the application from the mailbox file's records (see the README); the first account
        /// is every mail's SendUsingAccount.
        /// </summary>
        public static Outlook.Application LoadMailbox(IEnumerable<string> lines, List<Outlook.MailItem> mails)
        {
            Outlook.Application app = new Outlook.Application();
            foreach (string line in lines)
            {
                // Everything after the first '#' is dropped, then the record is trimmed and split
                // on '|'. A blank or comment-only line gives f[0] == "" and matches neither kind,
                // so it is skipped. A field cannot contain '|' or '#', and a mail record with
                // fewer than nine fields throws IndexOutOfRangeException.
                string[] f = line.Split('#')[0].Trim().Split('|');
                if (f[0] == "account")
                    app.Session.Accounts.Add(new Outlook.Account(f[1], StoreTypes[f[2]]));
                else if (f[0] == "mail")
                {
                    Outlook.MailItem mail = new Outlook.MailItem(app)
                    {
                        Subject = f[1],
                        SenderName = f[2],
                        SenderEmailAddress = f[3],
                        ReceivedByName = f[4],
                        SentOn = DateTime.ParseExact(f[6], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                        MessageClass = f[7]
                    };
                    mail.PropertyAccessor.SetProperty(ReceivedByAddress, f[5]);
                    foreach (KeyValuePair<string, string> flag in Flags)
                        mail.PropertyAccessor.SetProperty(flag.Value, f[8].Split(',').Contains(flag.Key));
                    mails.Add(mail);
                }
            }
            // This runs after all lines are read, so an account listed after the mails still
            // counts. A file with no account leaves SendUsingAccount null.
            mails.ForEach(mail => mail.SendUsingAccount = app.Session.Accounts.FirstOrDefault());
            return app;
        }

        /// <summary>
        /// What Outlook does at start: creates and connects each add-in registered with LoadBehavior 3,
        /// the class whose ProgId is the key's name, ignoring case.
        /// </summary>
        public static List<ADXAddinModule> LoadAddins(Outlook.Application app, Assembly addin)
        {
            List<ADXAddinModule> modules = new List<ADXAddinModule>();
            using (RegistryKey addins = Registry.CurrentUser.CreateSubKey(AddinsKey))
                foreach (string name in addins.GetSubKeyNames())
                    using (RegistryKey key = addins.OpenSubKey(name))
                    {
                        // GenerateProgIdForType gives the ProgIdAttribute value, or else the full
                        // type name. A subkey belonging to another program matches no type and is
                        // skipped.
                        Type type = addin.GetTypes().FirstOrDefault(t => string.Equals(Marshal.GenerateProgIdForType(t), name, StringComparison.OrdinalIgnoreCase));
                        // A boxed int equals only an Int32 of 3. A DWORD value read back as Int32
                        // 3 matches, but a string "3" does not.
                        if (3.Equals(key.GetValue("LoadBehavior")) && null != type)
                        {
                            // The type needs a public parameterless constructor and must derive
                            // from ADXAddinModule, otherwise this line throws. The module is
                            // connected before it is added to the list.
                            ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(type);
                            module.OnConnection(app);
                            modules.Add(module);
                        }
                    }
            return modules;
        }

        /// <summary>
        /// Clicks the first button that the tab or the context menu shows; a hidden control hides all it holds.
        /// </summary>
        public static void Click(ADXAddinModule module, string place)
        {
            // "menu" takes the first context menu in the container; any other place takes the
            // first tab with the mapped IdMso. First throws InvalidOperationException when there
            // is none.
            ComponentCollection components = module.GetContainer().Components;
            ADXRibbonControl top = place == "menu"
                ? (ADXRibbonControl)components.OfType<ADXRibbonContextMenu>().First()
                : components.OfType<ADXRibbonTab>().First(tab => tab.IdMso == Tabs[place]);
            ADXRibbonButton button = ShownButton(top);
            if (null == button)
                Console.WriteLine("The " + place + " shows no button of the add-in.");
            else
                button.Click();
        }

        private static ADXRibbonButton ShownButton(ADXRibbonControl control)
        {
            // A hidden control yields null before its children are looked at, so nothing inside a
            // hidden group can be clicked.
            if (!control.Visible)
                return null;
            // A visible button is returned itself. Any other control searches its children depth
            // first, in list order, and returns the first shown button found; a hidden group is
            // passed over for the next one.
            return control as ADXRibbonButton ?? control.Controls.Select(ShownButton).FirstOrDefault(button => null != button);
        }

        /// <summary>
        /// The add-in's controls as the ribbon shows them: each tab and context menu with what it holds.
        /// </summary>
        private static void PrintControls(ADXAddinModule module)
        {
            // The container also holds every group, button and label. Only tabs and context menus
            // start a printout, so nested controls appear once, under their parent.
            foreach (ADXRibbonControl top in module.GetContainer().Components.OfType<ADXRibbonControl>())
                if (top is ADXRibbonTab || top is ADXRibbonContextMenu)
                    Print(top, "");
        }

        private static void Print(ADXRibbonControl control, string indent)
        {
            // A separator is skipped together with anything under it.
            if (control is ADXRibbonMenuSeparator)
                return;
            string name = control is ADXRibbonTab ? ((ADXRibbonTab)control).IdMso
                : control is ADXRibbonContextMenu ? "item context menu" : "\"" + control.Caption + "\"";
            // Substring(9) drops the nine-character "ADXRibbon" prefix, so ADXRibbonButton prints
            // as "Button".
            string line = indent + control.GetType().Name.Substring(9) + " " + name + ": " + (control.Visible ? "shown" : "hidden");
            ADXRibbonButton button = control as ADXRibbonButton;
            if (null != button)
                line += "; screen tip \"" + button.ScreenTip + "\"; super tip \"" + button.SuperTip + "\"";
            // Newlines are escaped so that a multi-line super tip stays on one output line.
            Console.WriteLine(line.Replace("\n", "\\n"));
            foreach (ADXRibbonControl child in control.Controls)
                Print(child, indent + "  ");
        }
    }
}
