// A plain stand-in of Outlook, the add-in's host program, which can't run here: the object model in
// memory, with only the types and members that the add-in calls, and what a host needs to act as the
// user (select a mail, open one, show the item context menu), each raising its event.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlExchangeStoreType { olPrimaryExchangeMailbox, olAdditionalExchangeMailbox, olNotExchange }

    public enum OlBodyFormat { olFormatUnspecified, olFormatPlain }

    public enum OlUserPropertyType { olDateTime }

    public interface _Application
    {
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        NameSpace GetNamespace(string Type);
    }

    /// <summary>
    /// One explorer, the active inspector, the session's accounts, and the items submitted by Send.
    /// </summary>
    public class Application : _Application
    {
        private readonly Explorer explorer = new Explorer();
        private Inspector inspector;

        public NameSpace Session { get; } = new NameSpace();
        public List<MailItem> Submitted { get; } = new List<MailItem>();

        public event Action<Explorer> ExplorerSelectionChange;
        public event Action<Inspector> InspectorActivate;
        public event Action<Selection> ItemContextMenuDisplay;

        public Explorer ActiveExplorer()
        {
            return explorer;
        }

        public Inspector ActiveInspector()
        {
            return inspector;
        }

        /// <summary>
        /// The argument is ignored and the session is returned for any value; Outlook supports only
        /// "MAPI" here.
        /// </summary>
        public NameSpace GetNamespace(string Type)
        {
            return Session;
        }

        public void Select(MailItem mail)
        {
            explorer.Selection = new Selection(mail);
            ExplorerSelectionChange?.Invoke(explorer);
        }

        public void Open(MailItem mail)
        {
            inspector = new Inspector { CurrentItem = mail };
            InspectorActivate?.Invoke(inspector);
        }

        public void ShowItemContextMenu()
        {
            ItemContextMenuDisplay?.Invoke(explorer.Selection);
        }
    }

    public class Explorer
    {
        public Selection Selection { get; internal set; } = new Selection();
    }

    /// <summary>
    /// A 1-based collection, as in COM.
    /// </summary>
    public class Selection
    {
        private readonly object[] items;

        public Selection(params object[] items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Length; }
        }

        public object this[object Index]
        {
            get { return items[(int)Index - 1]; }
        }
    }

    public class Inspector
    {
        public object CurrentItem { get; internal set; }
    }

    public class NameSpace
    {
        /// <summary>
        /// This is a plain List that the loader fills with Add, whereas Outlook's Accounts is a
        /// read-only, 1-based COM collection.
        /// </summary>
        public List<Account> Accounts { get; } = new List<Account>();
    }

    public class Account
    {
        public Account(string address, OlExchangeStoreType storeType)
        {
            CurrentUser = new Recipient { AddressEntry = new AddressEntry { Address = address } };
            DeliveryStore = new Store { ExchangeStoreType = storeType };
        }

        public Recipient CurrentUser { get; }
        public Store DeliveryStore { get; }
    }

    public class Recipient
    {
        public AddressEntry AddressEntry { get; internal set; }
    }

    public class AddressEntry
    {
        public string Address { get; internal set; }
    }

    public class Store
    {
        public OlExchangeStoreType ExchangeStoreType { get; internal set; }
    }

    /// <summary>
    /// Saved turns false when the item's read state or user properties change, and true on Save.
    /// </summary>
    public class MailItem
    {
        private readonly Application application;
        private bool unRead = true;

        public MailItem(Application application)
        {
            this.application = application;
            UserProperties = new UserProperties(this);
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string ReceivedByName { get; set; }
        public string MessageClass { get; set; }
        public DateTime SentOn { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public bool DeleteAfterSubmit { get; set; }
        public Account SendUsingAccount { get; set; }
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
        public UserProperties UserProperties { get; }
        public bool Saved { get; internal set; } = true;

        public bool UnRead
        {
            get { return unRead; }
            set { unRead = value; Saved = false; }
        }

        /// <summary>
        /// Only To and Subject are set; Outlook's Reply also quotes the original message in the
        /// body.
        /// </summary>
        public MailItem Reply()
        {
            return new MailItem(application)
            {
                To = SenderName + " <" + SenderEmailAddress + ">",
                Subject = "RE: " + Subject
            };
        }

        public void Send()
        {
            // The item is only appended to Submitted, where the host reads it; Outlook would hand
            // it to the mail transport.
            application.Submitted.Add(this);
        }

        public void Save()
        {
            Saved = true;
        }
    }

    /// <summary>
    /// MAPI properties by their schema names. Reading one the item lacks throws, as Outlook does.
    /// </summary>
    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetProperty(string SchemaName)
        {
            object value;
            if (!properties.TryGetValue(SchemaName, out value))
                throw new COMException("The item has no property " + SchemaName + ".");
            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            properties[SchemaName] = Value;
        }
    }

    /// <summary>
    /// 1-based by index, or by name (null when no property has that name).
    /// </summary>
    public class UserProperties
    {
        private readonly MailItem item;
        private readonly List<UserProperty> properties = new List<UserProperty>();

        internal UserProperties(MailItem item)
        {
            this.item = item;
        }

        public int Count
        {
            get { return properties.Count; }
        }

        public UserProperty this[object Index]
        {
            get
            {
                string name = Index as string;
                return null == name ? properties[(int)Index - 1] : properties.Find(p => p.Name == name);
            }
        }

        /// <summary>
        /// Type, AddToFolderFields and DisplayFormat are ignored here; Outlook creates the property
        /// with the given type.
        /// </summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty property = new UserProperty(item, Name);
            properties.Add(property);
            item.Saved = false;
            return property;
        }
    }

    public class UserProperty
    {
        private readonly MailItem item;
        private object value;

        internal UserProperty(MailItem item, string name)
        {
            this.item = item;
            Name = name;
        }

        public string Name { get; }

        public object Value
        {
            get { return value; }
            set { this.value = value; item.Saved = false; }
        }
    }
}
