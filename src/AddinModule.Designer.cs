using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using AddinExpress.MSO;



namespace IReadIt
{
    public partial class AddinModule
    {
        #region Designer generated code

        private System.ComponentModel.IContainer components;
        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookAppEvents1;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabInsp;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButtonInsp;
        private AddinExpress.MSO.ADXRibbonLabel adxRibbonLabel1;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabWExpl;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton3;
        private AddinExpress.MSO.ADXRibbonLabel adxRibbonLabel2;
        private AddinExpress.MSO.ADXRibbonContextMenu adxRibbonContextMenuExpl;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButtonContextExpl;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        
        protected override void Dispose(bool disposing)
        {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxOutlookAppEvents1 = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.adxRibbonTabInsp = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButtonInsp = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonLabel1 = new AddinExpress.MSO.ADXRibbonLabel(this.components);
            this.adxRibbonTabWExpl = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButton3 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonLabel2 = new AddinExpress.MSO.ADXRibbonLabel(this.components);
            this.adxRibbonContextMenuExpl = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxRibbonButtonContextExpl = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // adxOutlookAppEvents1
            //             
            this.adxOutlookAppEvents1.InspectorActivate += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookAppEvents1_InspectorActivate);
            this.adxOutlookAppEvents1.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookAppEvents1_ExplorerSelectionChange);
            this.adxOutlookAppEvents1.ItemContextMenuDisplay += new AddinExpress.MSO.ADXOlItemContextMenu_EventHandler(this.adxOutlookAppEvents1_ItemContextMenuDisplay);

            // 
            // adxRibbonTabInsp
            // 
            this.adxRibbonTabInsp.Controls.Add(this.adxRibbonGroup1);
            this.adxRibbonTabInsp.Id = "adxRibbonTab_90ebc57b5972429cbc6b5bef6b34bffb";
            this.adxRibbonTabInsp.IdMso = "TabReadMessage";
            this.adxRibbonTabInsp.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.Caption = "Read Receipt";
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonButtonInsp);
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonLabel1);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_bbe9cd5f6ec04e4ca4fd95cc835cc0c6";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // adxRibbonButtonInsp
            // 
            this.adxRibbonButtonInsp.Caption = "   Send RR   ";
            this.adxRibbonButtonInsp.Id = "adxRibbonButton_1ccf903270b14821a68533aba1008194";
            this.adxRibbonButtonInsp.ImageMso = "PostReply";
            this.adxRibbonButtonInsp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonInsp.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            this.adxRibbonButtonInsp.ScreenTip = "Send Read Receipt";
            this.adxRibbonButtonInsp.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonInsp_OnClick);
            // 
            // adxRibbonLabel1
            // 
            this.adxRibbonLabel1.Id = "adxRibbonLabel_0c572a074722426ea40d98f031b920c0";
            this.adxRibbonLabel1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // adxRibbonTabWExpl
            // 
            this.adxRibbonTabWExpl.Controls.Add(this.adxRibbonGroup2);
            this.adxRibbonTabWExpl.Id = "adxRibbonTab_53257ab2c5384ca380383e40ca4eab2a";
            this.adxRibbonTabWExpl.IdMso = "TabMail";
            this.adxRibbonTabWExpl.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonGroup2
            // 
            this.adxRibbonGroup2.Caption = "Read Receipt";
            this.adxRibbonGroup2.Controls.Add(this.adxRibbonButton3);
            this.adxRibbonGroup2.Controls.Add(this.adxRibbonLabel2);
            this.adxRibbonGroup2.Id = "adxRibbonGroup_22b3d9d6e7cc401dbe1705b66dcf5048";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonGroup2.Visible = false;
            // 
            // adxRibbonButton3
            // 
            this.adxRibbonButton3.Caption = "Send RR";
            this.adxRibbonButton3.Id = "adxRibbonButton_131d2559ef3c42c49401e56a96056bec";
            this.adxRibbonButton3.ImageMso = "PostReply";
            this.adxRibbonButton3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton3.SuperTip = "Send Read Receipt";
            this.adxRibbonButton3.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonExpl_OnClick);
            // 
            // adxRibbonLabel2
            // 
            this.adxRibbonLabel2.Id = "adxRibbonLabel_67a236a1d2b642f39371cb6f2f5a9dde";
            this.adxRibbonLabel2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonContextMenuExpl
            // 
            this.adxRibbonContextMenuExpl.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuMailItem"});
            this.adxRibbonContextMenuExpl.Controls.Add(this.adxRibbonMenuSeparator1);
            this.adxRibbonContextMenuExpl.Controls.Add(this.adxRibbonButtonContextExpl);
            this.adxRibbonContextMenuExpl.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenuSeparator1
            // 
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_00ca28cc45214c86b964d3f458d69b3d";
            this.adxRibbonMenuSeparator1.InsertAfterIdMso = "MarkAsUnread";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonButtonContextExpl
            // 
            this.adxRibbonButtonContextExpl.Caption = "   Send Read Receipt";
            this.adxRibbonButtonContextExpl.Id = "adxRibbonButton_e2d08a586e284127aa50c04e1937df35";
            this.adxRibbonButtonContextExpl.ImageMso = "PostReply";
            this.adxRibbonButtonContextExpl.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonContextExpl.InsertAfterIdMso = "MarkAsUnread";
            this.adxRibbonButtonContextExpl.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButtonContextExpl.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonExpl_OnClick);
            // 
            // AddinModule
            // 
            this.AddinName = "IReadIt(DEMO)";
            this.Description = "This Outlook add-in  allows you to send a read receipt even the original message s" +
                "ender did not ask for that.";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;

        }
        #endregion
    }
}
