/*
 * Shows the update history log as a tree of sessions and their updates, with links and menus that
 * expand or collapse it, ask the program-updates module to edit schedules or check for updates,
 * and start a separate proxy settings program. The page also answers framework requests through
 * OnRequest: "Refresh" rebuilds the tree, and the yellow-bar queries reread the same history file
 * through RefreshDataForYellowBarWarnings. That method fills two shared fields, the count of
 * unseen failed scheduled sessions and the newest successful patch date, which OnRequest reads
 * straight after. The "seen" cutoffs are kept in two places: last_checked inside the history file
 * for errors, and a "NewPatchesCheck" property in the updates config for patches. Every timestamp
 * here is read and written as "dd/MM/yyyy HH:mm:ss" with the invariant culture, so both sides must
 * keep that exact format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.IO;
using System.Globalization;


using GfiAppFramework;
using gfiappframeworkex;
using RemediationDeployment;
using Utils;
using YellowBarUtils;
using GfiAppFramework.UI;
using CRMIMODULELib;
using Resources = OperationsUpdates.Properties.Resources;

namespace OperationsUpdates
{
	/// <summary>
	/// navigationControl, panelPageContent, panelPlaceHolder and splitter are not declared in this
	/// class, so they come from the PageControl base; InitializeComponent only fills and positions
	/// them.
	/// </summary>
	[PagePartAttribute()]
	public class UpdatesHistory : GfiAppFramework.UI.PageControl
	{
		#region Component Designer generated code

		/// <summary>
		/// Owns imageListMain and both context menus, since those were created with this container,
		/// so Dispose releases them through it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelPlaceHolder2;
		private GfiAppFramework.UI.ActionsNavigationPanel navActions;
		private GfiAppFramework.UI.ActionsNavigationPanel navCommonTasks;
		private GfiAppFramework.UI.ActionLinkLabel commonEditScheduledUpdates;
		private GfiAppFramework.UI.ActionLinkLabel commonCheckForUpdates;
		private System.Windows.Forms.ImageList imageListMain;
		private System.Windows.Forms.Panel panelContentMain;
		private GfiAppFramework.UI.ActionLinkLabel commonTaskNewScheduledScan;
		private System.Windows.Forms.TreeView treeViewUpdates;
		private GfiAppFramework.UI.ActionLinkLabel actionExpandAll;
		private GfiAppFramework.UI.ActionLinkLabel actionCollapseAll;
		private gfiappframeworkex.PageHeaderEx pageHeaderUpdates;
		private System.ComponentModel.BackgroundWorker backgroundUpdatePipeThread;
		private GfiAppFramework.UI_Controls.ActionsNavigationPanelEx navHelp;
		private GfiAppFramework.UI.ActionLinkLabel helpProgramUpdates;
		private GfiAppFramework.UI.ActionLinkLabel helpMonitorScheduledOperations;
		/// <summary>
		/// Set as the page-level context menu in the constructor, so a right-click outside the tree
		/// offers the same three commands as the common-task links.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuNode;
		private System.Windows.Forms.ToolStripMenuItem mniEditSchedUpdatesOptions;
		private System.Windows.Forms.ToolStripMenuItem mniCheckForUpdates;
		private GfiAppFramework.UI.ActionLinkLabel actionExpand;
		private GfiAppFramework.UI.ActionLinkLabel actionCollapse;
		/// <summary>
		/// Attached to the tree only; its items take their enabled state from the action links each
		/// time it opens.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuTvUpdates;
		private System.Windows.Forms.ToolStripMenuItem mniExpand;
		private System.Windows.Forms.ToolStripMenuItem mniCollapse;
		private System.Windows.Forms.ToolStripMenuItem mniExpandAll;
		private System.Windows.Forms.ToolStripMenuItem mniCollapseAll;
		private GfiAppFramework.UI.ActionLinkLabel commonEditProxySettings;
		private System.Windows.Forms.ToolStripMenuItem editProxySettingsToolStripMenuItem;

		/// <summary>
		/// The container is disposed only on an explicit dispose, while the base cleanup runs in
		/// both cases.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the controls, suspends layout, applies localized resources, wires every event
		/// handler and then resumes layout. The image indices used by LoadHistory refer to the key
		/// order set on imageListMain here, so reordering those images changes the tree icons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatesHistory));
			this.imageListMain = new System.Windows.Forms.ImageList(this.components);
			this.panelPlaceHolder2 = new System.Windows.Forms.Panel();
			this.navActions = new GfiAppFramework.UI.ActionsNavigationPanel();
			this.actionExpand = new GfiAppFramework.UI.ActionLinkLabel();
			this.actionCollapse = new GfiAppFramework.UI.ActionLinkLabel();
			this.actionExpandAll = new GfiAppFramework.UI.ActionLinkLabel();
			this.actionCollapseAll = new GfiAppFramework.UI.ActionLinkLabel();
			this.navCommonTasks = new GfiAppFramework.UI.ActionsNavigationPanel();
			this.commonEditScheduledUpdates = new GfiAppFramework.UI.ActionLinkLabel();
			this.commonCheckForUpdates = new GfiAppFramework.UI.ActionLinkLabel();
			this.commonEditProxySettings = new GfiAppFramework.UI.ActionLinkLabel();
			this.panelContentMain = new System.Windows.Forms.Panel();
			this.treeViewUpdates = new System.Windows.Forms.TreeView();
			this.contextMenuTvUpdates = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mniExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.mniCollapse = new System.Windows.Forms.ToolStripMenuItem();
			this.mniExpandAll = new System.Windows.Forms.ToolStripMenuItem();
			this.mniCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
			this.commonTaskNewScheduledScan = new GfiAppFramework.UI.ActionLinkLabel();
			this.pageHeaderUpdates = new gfiappframeworkex.PageHeaderEx();
			this.backgroundUpdatePipeThread = new System.ComponentModel.BackgroundWorker();
			this.navHelp = new GfiAppFramework.UI_Controls.ActionsNavigationPanelEx();
			this.helpMonitorScheduledOperations = new GfiAppFramework.UI.ActionLinkLabel();
			this.helpProgramUpdates = new GfiAppFramework.UI.ActionLinkLabel();
			this.contextMenuNode = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mniEditSchedUpdatesOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.mniCheckForUpdates = new System.Windows.Forms.ToolStripMenuItem();
			this.editProxySettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.navigationControl.SuspendLayout();
			this.panelPageContent.SuspendLayout();
			this.panelContentMain.SuspendLayout();
			this.contextMenuTvUpdates.SuspendLayout();
			this.contextMenuNode.SuspendLayout();
			this.SuspendLayout();
			// 
			// navigationControl
			// 
			this.navigationControl.Controls.Add(this.navCommonTasks);
			this.navigationControl.Controls.Add(this.panelPlaceHolder2);
			this.navigationControl.Controls.Add(this.navActions);
			this.navigationControl.Controls.Add(this.navHelp);
			resources.ApplyResources(this.navigationControl, "navigationControl");
			this.navigationControl.Controls.SetChildIndex(this.navHelp, 0);
			this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
			this.navigationControl.Controls.SetChildIndex(this.navActions, 0);
			this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder2, 0);
			this.navigationControl.Controls.SetChildIndex(this.navCommonTasks, 0);
			// 
			// panelPageContent
			// 
			this.panelPageContent.Controls.Add(this.panelContentMain);
			this.panelPageContent.Controls.Add(this.pageHeaderUpdates);
			resources.ApplyResources(this.panelPageContent, "panelPageContent");
			// 
			// panelPlaceHolder
			// 
			resources.ApplyResources(this.panelPlaceHolder, "panelPlaceHolder");
			// 
			// splitter
			// 
			resources.ApplyResources(this.splitter, "splitter");
			// 
			// imageListMain
			// 
			this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
			this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListMain.Images.SetKeyName(0, "3_16x16_16m(2).ico");
			this.imageListMain.Images.SetKeyName(1, "8_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(2, "2_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(3, "7_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(4, "10_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(5, "6_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(6, "Applications-all.png");
			this.imageListMain.Images.SetKeyName(7, "9_32x32_16m.ico");
			this.imageListMain.Images.SetKeyName(8, "8_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(9, "8_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(10, "7_16x16_16m.ico");
			this.imageListMain.Images.SetKeyName(11, "Exclamation 1.ico");
			// 
			// panelPlaceHolder2
			// 
			resources.ApplyResources(this.panelPlaceHolder2, "panelPlaceHolder2");
			this.panelPlaceHolder2.Name = "panelPlaceHolder2";
			// 
			// navActions
			// 
			this.navActions.ActionsList.Add(this.actionExpand);
			this.navActions.ActionsList.Add(this.actionCollapse);
			this.navActions.ActionsList.Add(this.actionExpandAll);
			this.navActions.ActionsList.Add(this.actionCollapseAll);
			this.navActions.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.navActions, "navActions");
			this.navActions.Name = "navActions";
			// 
			// actionExpand
			// 
			resources.ApplyResources(this.actionExpand, "actionExpand");
			this.actionExpand.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.actionExpand.LinkColor = System.Drawing.Color.RoyalBlue;
			this.actionExpand.Name = "actionExpand";
			this.actionExpand.StartsGroup = false;
			this.actionExpand.TabStop = true;
			this.actionExpand.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.actionExpand.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionExpand_LinkClicked);
			// 
			// actionCollapse
			// 
			resources.ApplyResources(this.actionCollapse, "actionCollapse");
			this.actionCollapse.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.actionCollapse.LinkColor = System.Drawing.Color.RoyalBlue;
			this.actionCollapse.Name = "actionCollapse";
			this.actionCollapse.StartsGroup = false;
			this.actionCollapse.TabStop = true;
			this.actionCollapse.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.actionCollapse.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionCollapse_LinkClicked);
			// 
			// actionExpandAll
			// 
			resources.ApplyResources(this.actionExpandAll, "actionExpandAll");
			this.actionExpandAll.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.actionExpandAll.LinkColor = System.Drawing.Color.RoyalBlue;
			this.actionExpandAll.Name = "actionExpandAll";
			this.actionExpandAll.StartsGroup = false;
			this.actionExpandAll.TabStop = true;
			this.actionExpandAll.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.actionExpandAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionExpandAll_LinkClicked);
			// 
			// actionCollapseAll
			// 
			resources.ApplyResources(this.actionCollapseAll, "actionCollapseAll");
			this.actionCollapseAll.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.actionCollapseAll.LinkColor = System.Drawing.Color.RoyalBlue;
			this.actionCollapseAll.Name = "actionCollapseAll";
			this.actionCollapseAll.StartsGroup = false;
			this.actionCollapseAll.TabStop = true;
			this.actionCollapseAll.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.actionCollapseAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionCollapseAll_LinkClicked);
			// 
			// navCommonTasks
			// 
			this.navCommonTasks.ActionsList.Add(this.commonEditScheduledUpdates);
			this.navCommonTasks.ActionsList.Add(this.commonCheckForUpdates);
			this.navCommonTasks.ActionsList.Add(this.commonEditProxySettings);
			this.navCommonTasks.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.navCommonTasks, "navCommonTasks");
			this.navCommonTasks.Name = "navCommonTasks";
			// 
			// commonEditScheduledUpdates
			// 
			resources.ApplyResources(this.commonEditScheduledUpdates, "commonEditScheduledUpdates");
			this.commonEditScheduledUpdates.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.commonEditScheduledUpdates.LinkColor = System.Drawing.Color.RoyalBlue;
			this.commonEditScheduledUpdates.Name = "commonEditScheduledUpdates";
			this.commonEditScheduledUpdates.StartsGroup = false;
			this.commonEditScheduledUpdates.TabStop = true;
			this.commonEditScheduledUpdates.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.commonEditScheduledUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.commonEditScheduledUpdates_LinkClicked);
			// 
			// commonCheckForUpdates
			// 
			resources.ApplyResources(this.commonCheckForUpdates, "commonCheckForUpdates");
			this.commonCheckForUpdates.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.commonCheckForUpdates.LinkColor = System.Drawing.Color.RoyalBlue;
			this.commonCheckForUpdates.Name = "commonCheckForUpdates";
			this.commonCheckForUpdates.StartsGroup = false;
			this.commonCheckForUpdates.TabStop = true;
			this.commonCheckForUpdates.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.commonCheckForUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.commonCheckForUpdates_LinkClicked);
			// 
			// commonEditProxySettings
			// 
			resources.ApplyResources(this.commonEditProxySettings, "commonEditProxySettings");
			this.commonEditProxySettings.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.commonEditProxySettings.LinkColor = System.Drawing.Color.RoyalBlue;
			this.commonEditProxySettings.Name = "commonEditProxySettings";
			this.commonEditProxySettings.StartsGroup = false;
			this.commonEditProxySettings.TabStop = true;
			this.commonEditProxySettings.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.commonEditProxySettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.commonEditProxySettings_LinkClicked);
			// 
			// panelContentMain
			// 
			this.panelContentMain.Controls.Add(this.treeViewUpdates);
			resources.ApplyResources(this.panelContentMain, "panelContentMain");
			this.panelContentMain.Name = "panelContentMain";
			// 
			// treeViewUpdates
			// 
			resources.ApplyResources(this.treeViewUpdates, "treeViewUpdates");
			this.treeViewUpdates.ContextMenuStrip = this.contextMenuTvUpdates;
			this.treeViewUpdates.ImageList = this.imageListMain;
			this.treeViewUpdates.Name = "treeViewUpdates";
			this.treeViewUpdates.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewUpdates_AfterCollapse);
			this.treeViewUpdates.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewUpdates_AfterSelect);
			this.treeViewUpdates.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewUpdates_MouseDown);
			this.treeViewUpdates.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewUpdates_AfterExpand);
			// 
			// contextMenuTvUpdates
			// 
			this.contextMenuTvUpdates.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mniExpand,
				this.mniCollapse,
				this.mniExpandAll,
				this.mniCollapseAll});
			this.contextMenuTvUpdates.Name = "contextMenuTvUpdates";
			resources.ApplyResources(this.contextMenuTvUpdates, "contextMenuTvUpdates");
			this.contextMenuTvUpdates.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuTvUpdates_Opening);
			// 
			// mniExpand
			// 
			this.mniExpand.Name = "mniExpand";
			resources.ApplyResources(this.mniExpand, "mniExpand");
			this.mniExpand.Click += new System.EventHandler(this.mniExpand_Click);
			// 
			// mniCollapse
			// 
			this.mniCollapse.Name = "mniCollapse";
			resources.ApplyResources(this.mniCollapse, "mniCollapse");
			this.mniCollapse.Click += new System.EventHandler(this.mniCollapse_Click);
			// 
			// mniExpandAll
			// 
			this.mniExpandAll.Name = "mniExpandAll";
			resources.ApplyResources(this.mniExpandAll, "mniExpandAll");
			this.mniExpandAll.Click += new System.EventHandler(this.mniExpandAll_Click);
			// 
			// mniCollapseAll
			// 
			this.mniCollapseAll.Name = "mniCollapseAll";
			resources.ApplyResources(this.mniCollapseAll, "mniCollapseAll");
			this.mniCollapseAll.Click += new System.EventHandler(this.mniCollapseAll_Click);
			// 
			// commonTaskNewScheduledScan
			// 
			resources.ApplyResources(this.commonTaskNewScheduledScan, "commonTaskNewScheduledScan");
			this.commonTaskNewScheduledScan.Name = "commonTaskNewScheduledScan";
			this.commonTaskNewScheduledScan.StartsGroup = false;
			// 
			// pageHeaderUpdates
			// 
			this.pageHeaderUpdates.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.pageHeaderUpdates, "pageHeaderUpdates");
			this.pageHeaderUpdates.DescriptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.pageHeaderUpdates.ImageMain = Resources.ProductUpdates48x48;
			this.pageHeaderUpdates.MinimumSize = new System.Drawing.Size(100, 50);
			this.pageHeaderUpdates.Name = "pageHeaderUpdates";
			this.pageHeaderUpdates.TitleColor = System.Drawing.SystemColors.ControlText;
			this.pageHeaderUpdates.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 14F);
			// 
			// backgroundUpdatePipeThread
			// 
			this.backgroundUpdatePipeThread.WorkerReportsProgress = true;
			this.backgroundUpdatePipeThread.WorkerSupportsCancellation = true;
			// 
			// navHelp
			// 
			this.navHelp.ActionsList.Add(this.helpMonitorScheduledOperations);
			this.navHelp.ActionsList.Add(this.helpProgramUpdates);
			this.navHelp.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.navHelp, "navHelp");
			this.navHelp.Image = ((System.Drawing.Image)(resources.GetObject("navHelp.Image")));
			this.navHelp.Name = "navHelp";
			// 
			// helpMonitorScheduledOperations
			// 
			resources.ApplyResources(this.helpMonitorScheduledOperations, "helpMonitorScheduledOperations");
			this.helpMonitorScheduledOperations.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.helpMonitorScheduledOperations.LinkColor = System.Drawing.Color.RoyalBlue;
			this.helpMonitorScheduledOperations.Name = "helpMonitorScheduledOperations";
			this.helpMonitorScheduledOperations.StartsGroup = false;
			this.helpMonitorScheduledOperations.TabStop = true;
			this.helpMonitorScheduledOperations.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.helpMonitorScheduledOperations.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.helpMonitorScheduledOperations_LinkClicked);
			// 
			// helpProgramUpdates
			// 
			resources.ApplyResources(this.helpProgramUpdates, "helpProgramUpdates");
			this.helpProgramUpdates.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.helpProgramUpdates.LinkColor = System.Drawing.Color.RoyalBlue;
			this.helpProgramUpdates.Name = "helpProgramUpdates";
			this.helpProgramUpdates.StartsGroup = false;
			this.helpProgramUpdates.TabStop = true;
			this.helpProgramUpdates.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
			this.helpProgramUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.helpProgramUpdates_LinkClicked);
			// 
			// contextMenuNode
			// 
			this.contextMenuNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mniEditSchedUpdatesOptions,
				this.mniCheckForUpdates,
				this.editProxySettingsToolStripMenuItem});
			this.contextMenuNode.Name = "contextMenuStripUpdatesHistory";
			resources.ApplyResources(this.contextMenuNode, "contextMenuNode");
			// 
			// mniEditSchedUpdatesOptions
			// 
			this.mniEditSchedUpdatesOptions.Name = "mniEditSchedUpdatesOptions";
			resources.ApplyResources(this.mniEditSchedUpdatesOptions, "mniEditSchedUpdatesOptions");
			this.mniEditSchedUpdatesOptions.Click += new System.EventHandler(this.mniEditSchedUpdatesOptions_Click);
			// 
			// mniCheckForUpdates
			// 
			this.mniCheckForUpdates.Name = "mniCheckForUpdates";
			resources.ApplyResources(this.mniCheckForUpdates, "mniCheckForUpdates");
			this.mniCheckForUpdates.Click += new System.EventHandler(this.mniCheckForUpdates_Click);
			// 
			// editProxySettingsToolStripMenuItem
			// 
			this.editProxySettingsToolStripMenuItem.Name = "editProxySettingsToolStripMenuItem";
			resources.ApplyResources(this.editProxySettingsToolStripMenuItem, "editProxySettingsToolStripMenuItem");
			this.editProxySettingsToolStripMenuItem.Click += new System.EventHandler(this.editProxySettingsToolStripMenuItem_Click);
			// 
			// UpdatesHistory
			// 
			this.Caption = "Scheduled Scans Operations";
			this.ID = "idOperationsDeploy";
			this.Name = "UpdatesHistory";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.UpdatesHistory_Load);
			this.Controls.SetChildIndex(this.navigationControl, 0);
			this.Controls.SetChildIndex(this.splitter, 0);
			this.Controls.SetChildIndex(this.panelPageContent, 0);
			this.navigationControl.ResumeLayout(false);
			this.panelPageContent.ResumeLayout(false);
			this.panelContentMain.ResumeLayout(false);
			this.contextMenuTvUpdates.ResumeLayout(false);
			this.contextMenuNode.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// InitializeComponent has to run first, because the later steps use controls it creates.
		/// </summary>
		public UpdatesHistory() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Logging is set up before any handler can run, since nearly every method here logs
			// its caught exceptions.
			GFILoggingUtils.GFILog.InitializeLogging( Utils.MODULE_NAME, "dashboard" );

			// Force creation of the handle
			this.CreateControl();

			// The tree keeps its own contextMenuTvUpdates, which takes over for right-clicks on
			// the tree itself.
			this.ContextMenuStrip = contextMenuNode;
		}
		
		/// <summary>
		/// Dispatches on the method string. Only "CheckForUpdatesErros" and "CheckForNewPatches"
		/// return a bool; every other path, including a caught exception, falls through to return
		/// null.
		/// </summary>
		public override object OnRequest(String senderId, String method, params object[] list)
		{
			try
			{
				if (method == "ShowUpdatesBar")
				{
                    //retrieve license and v/o settings
                    Framework.SendRequest("idOperationsUpdates", "LNSSVersion", "WAKE_UP", false, true, null);
                    // Both WAKE_UP requests are sent before the bar is initialized and drawn; the
                    // remediation deployment module is woken only after the bar update.
                    Framework.SendRequest("idOperationsUpdates", "LNSSLicense", "WAKE_UP", false, true, null);

                    //show the bar
					YellowBar.Initialize(this, this.Framework);
					YellowBar.Update();

                    this.Framework.SendRequest(this.ID, "idRemediationDeployment", "WAKE_UP", false, null);
				}
				else if ( method == "Refresh" )
				{
					// Clearing the tree drops the selection, so the action states are recomputed
					// right after the reload.
					LoadHistory();
					UpdateActionsState();
				}
				else if (method == "CheckForUpdatesErros")
				{
					RefreshDataForYellowBarWarnings();
					// The count is rebuilt from the file on each query. For example, two unseen
					// failed scheduled sessions answer false and a third makes it true; failed
					// manual sessions never count.
					if (errorsFoundOnScheduledUpdates >= 3)
						return true;
					else
						return false;
				}
				else if (method == "UpdateCheckForUpdatesErros")
				{
					// Writes the current time as last_checked in the history file, so sessions
					// performed before now stop counting as unseen errors.
					SetErrorsLastCheckTimestamp();
				}
				else if (method == "CheckForNewPatches")
				{
					RefreshDataForYellowBarWarnings();
					// When no successful patch update is found, latestPatchesUpdated stays at 1
					// Jan 2008, and an unset stored check also reads as 1 Jan 2008, so the
					// comparison is not greater and the answer is false.
					if (this.latestPatchesUpdated > GetNewPatchesLastCheckTimestamp())
						return true;
					else
						return false;
				}
				else if (method == "UpdateCheckForNewPatchesTimestamp")
				{
					// Stores the current time as the patch cutoff, so only patches dated after
					// this moment raise the warning again.
					SetNewPatchesLastCheckTimestamp();
				}
				else if (method == "from framework" && list.Length > 0 && list[0] is string)
				{
					string sMessage = (string)list[0];
					// The string argument is parsed as a module message, and its call method
					// selects the yellow-bar action.
					moduleType objType = moduleType.Load( sMessage );
					if (objType.call.method == "UpdateYellowBar" )
					{
						if (objType.call.@params.Length > 0)
						{
							int nParam = -1;
							string sParam = objType.call.@params[0].value;

							// If the first parameter is not a number, TryParse sets nParam to 0,
							// not -1, and 0 is passed on.
							int.TryParse(sParam, out nParam);
							YellowBar.InterpretNagWareResponse(nParam);
						}
					}
					else if ( objType.call.method == "RefreshYellowBar" )
					{
						// Redraws the bar without touching the history tree.
						YellowBar.Update();
					}
				}
				else if (method == "select" && list.Length > 0 && list[0] is string)
				{
					string sMessage = (string)list[0];
					// Any other selection string is ignored.
					if (sMessage == "EditProxySettings")
					{
						EditProxySettings();
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is only logged, so a failing yellow-bar query returns null rather
				// than false.
				GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
			}

			return null;
		}

		// manage status bar navigation
		public override void OnSelect()
		{
			// if the status bar is in the relic state we remove it 
			this.Framework.SetStatusBar("", -1, false);
			// then we proceed with the default OnSelect();
			base.OnSelect();
		}

		#endregion

		#region Public and Helper Methods
		/// <summary>
		/// Get the path to the file containing the log of the last updates
		/// </summary>
		/// <returns></returns>
		private string GetHistoryFilePath()
		{
			// The path depends on the executable's startup folder, whereas EditProxySettings looks
			// beside the executing assembly.
			return System.Windows.Forms.Application.StartupPath + @"\Data\Update\updatehistory.xml";
		}
		        
        /// <summary>
        /// Rebuilds the whole tree from the history file. Each session is a root node, with an
        /// optional details child followed by one child per update, and each update has detail
        /// leaves. An exception stops the build, leaves whatever nodes were already added and is
        /// only logged.
        /// </summary>
        public void LoadHistory()
		{
			try
			{
                //reset tree view
				this.treeViewUpdates.Nodes.Clear();

                //load history
                string sHistoryFilePath = GetHistoryFilePath();
                UpdatesHistoryLog logHistory = UpdatesHistoryLog.Load(sHistoryFilePath);

                //insert new nodes
                if (logHistory.Session == null)
                {
                    // With no sessions the tree stays empty, and UpdateActionsState then disables
                    // all four expand and collapse actions.
                    GFILoggingUtils.GFILog.LogInfo("LoadOptions - There is no update history to load");
                    return;
                }
                
                foreach (UpdatesHistoryLogSession session in logHistory.Session)
                {
                	//determine session icon
					TreeNode ndeSession;
					// Status is stored as text, so it is compared with the numeric value of each
					// Status member turned into a string. Any status other than Done,
					// DoneWithErrors, Canceled or Postponed is shown as failed.
					if (session.status == ((int)Status.Done).ToString())
					{
						// Convert.ToInt32 throws on a non-numeric session type, which ends the
						// whole build in the outer catch; the performed text is shown as stored.
						ndeSession = this.treeViewUpdates.Nodes.Add( string.Format( Resources.IDS_SessionDone, GetSessionTypeString((SessionType)Convert.ToInt32(session.type)), session.performed ) );
						ndeSession.ImageIndex = 0;
					}
					else if (session.status == ((int)Status.DoneWithErrors).ToString())
					{
						ndeSession = this.treeViewUpdates.Nodes.Add( string.Format( Resources.IDS_SessionDoneErrors, GetSessionTypeString((SessionType)Convert.ToInt32(session.type)), session.performed ) );
						ndeSession.ImageIndex = 1;
					}
					else if (session.status == ((int)Status.Canceled).ToString())
                    {
						ndeSession = this.treeViewUpdates.Nodes.Add( string.Format( Resources.IDS_SessionCancel, GetSessionTypeString((SessionType)Convert.ToInt32(session.type)), session.performed ) );
						ndeSession.ImageIndex = 10;
                    }
					else if (session.status == ((int)Status.Postponed).ToString())
					{
						ndeSession = this.treeViewUpdates.Nodes.Add( string.Format( Resources.IDS_SessionPostponed, GetSessionTypeString((SessionType)Convert.ToInt32(session.type)), session.performed ) );
						// Postponed sessions use the same icon as sessions done with errors.
						ndeSession.ImageIndex = 1;
					}
					else
					{
						ndeSession = this.treeViewUpdates.Nodes.Add(  string.Format( Resources.IDS_SessionFailed, GetSessionTypeString((SessionType)Convert.ToInt32(session.type)), session.performed ) );
						ndeSession.ImageIndex = 2;
					}
					// The selected icon is set to match, so the icon stays the same when the node
					// is selected.
					ndeSession.SelectedImageIndex = ndeSession.ImageIndex;

					// The details child appears only when the session has status text.
					if (session.StatusDetails != null && session.StatusDetails != "")
					{
						TreeNode ndeSessionDetails = ndeSession.Nodes.Add( string.Format( Resources.IDS_SessionDetails, session.StatusDetails ) );
						ndeSessionDetails.ImageIndex = 9;
						ndeSessionDetails.SelectedImageIndex = ndeSessionDetails.ImageIndex;
					}
					
					//create updates nodes
					if (session.Update != null)
					{
						foreach (UpdatesHistoryLogSessionUpdate sessionUpdate in session.Update)
						{
							//determine update icon
							TreeNode ndeUpdate;
							// Updates use their own icon set: failed and canceled updates share
							// image 4, and postponed updates use image 11.
							if (sessionUpdate.status == ((int)Status.Done).ToString())
							{
								ndeUpdate = ndeSession.Nodes.Add( string.Format( Resources.IDS_UpdateSucceeded, sessionUpdate.name ) );
								ndeUpdate.ImageIndex = 3;
							}
							else if (sessionUpdate.status == ((int)Status.Canceled).ToString())
							{
								ndeUpdate = ndeSession.Nodes.Add( string.Format( Resources.IDS_UpdateCanceled, sessionUpdate.name ) );
								ndeUpdate.ImageIndex = 4;
							}
							else if (sessionUpdate.status == ((int)Status.Postponed).ToString())
							{
								ndeUpdate = ndeSession.Nodes.Add( string.Format( Resources.IDS_UpdatePostponed, sessionUpdate.name ) );
								ndeUpdate.ImageIndex = 11;
							}
							else
							{
								ndeUpdate = ndeSession.Nodes.Add( string.Format( Resources.IDS_UpdateFailed, sessionUpdate.name ) );
								ndeUpdate.ImageIndex = 4;
							}
							ndeUpdate.SelectedImageIndex = ndeUpdate.ImageIndex;

							try
							{
								if (sessionUpdate.UpdateDate != "")
									DateTime.ParseExact(sessionUpdate.UpdateDate, "dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
							}
							catch (System.Exception ex)
							{
								GFILoggingUtils.GFILog.LogError( "LoadHistory - Exception caught on parsing \"{1}\"'s date {2} : {0}", ex.Message, sessionUpdate.name, sessionUpdate.UpdateDate);
								GFILoggingUtils.GFILog.LogError( "LoadHistory - Now is saved as: {0}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
							}

							//update details nodes
							ndeUpdate.Nodes.Add( "", string.Format( Resources.IDS_StatusDetails, sessionUpdate.StatusDetails ), 5, 5);
							// The status-details leaf just above is added even when its text is
							// empty; the filename, version, timestamp and description leaves
							// appear only when they have a value.
							if (sessionUpdate.UpdateFileName != null && sessionUpdate.UpdateFileName != "")
								ndeUpdate.Nodes.Add( "", string.Format( Resources.IDS_Filename, sessionUpdate.UpdateFileName ), 6, 6);
							// A version of "0" is treated as absent, just like null or empty.
							if (sessionUpdate.UpdateVersion != null && sessionUpdate.UpdateVersion != "" && sessionUpdate.UpdateVersion != "0")
								ndeUpdate.Nodes.Add( "", string.Format( Resources.IDS_Version, sessionUpdate.UpdateVersion ), 7, 7);
							if (sessionUpdate.UpdateDate != null && sessionUpdate.UpdateDate != "")
								ndeUpdate.Nodes.Add( "",  string.Format( Resources.IDS_Timestamp, sessionUpdate.UpdateDate ), 8, 8);
							if (sessionUpdate.UpdateDescription != null && sessionUpdate.UpdateDescription != "")
								ndeUpdate.Nodes.Add( "", string.Format( Resources.IDS_Description, sessionUpdate.UpdateDescription ), 9, 9);
						}
					}
                }
			}
			catch (Exception ex)
			{
				GFILoggingUtils.GFILog.LogError( "LoadHistory - Exception caught: {0}", ex.Message ) ;
			}
		}

		/// <summary>
		/// Maps the three known session types to localized text. Any other value returns an empty
		/// string, so the session label is shown without a type.
		/// </summary>
		private string GetSessionTypeString(SessionType updateSessionType)
		{
			string sSessionTypeString = "";
			try
			{
				switch (updateSessionType)
				{ 
					case SessionType.Manual:
						sSessionTypeString = Resources.IDS_SessionType_Manual;      
						break;
					case SessionType.Scheduled:
						sSessionTypeString = Resources.IDS_SessionType_Scheduled;      
						break;
					case SessionType.Auto:
						sSessionTypeString = Resources.IDS_SessionType_Auto;      
						break;
				}
			}
			catch( System.Exception x )
			{
				GFILoggingUtils.GFILog.LogError( "Exception caught: {0}", x.Message );
			}
			return sSessionTypeString;
		}
		#endregion

		#region Action Methods

        /// <summary>
        /// Builds a module message from MOD_COMM_XML with this page's ID, the target module and the
        /// command, then sends it. CheckForUpdates differs only in the command string.
        /// </summary>
        private void EditScheduledUpdatesOptions()
        {
            string Program_mod_comm_xml = string.Format( Utils.MOD_COMM_XML, this.ID, Utils.MID_ProgramUpdates, "ShowProgramUpdates" );
            this.Framework.SendRequest(ID, Utils.MID_ProgramUpdates, "", true, true, Program_mod_comm_xml);
        }

        private void CheckForUpdates()
        {
            string Program_mod_comm_xml = string.Format( Utils.MOD_COMM_XML, ID, Utils.MID_ProgramUpdates, "CheckForUpdates" );
            Framework.SendRequest(ID, Utils.MID_ProgramUpdates, "", true, true, Program_mod_comm_xml);
        }

        /// <summary>
        /// Expands the whole subtree of the selected node and flips the two link states directly;
        /// the AfterExpand handler recomputes them as well.
        /// </summary>
        private void ExpandSelected()
        {
            try
            {
                if (treeViewUpdates.SelectedNode != null)
                {
                    treeViewUpdates.SelectedNode.ExpandAll();
                    actionCollapse.Enabled = true;
                    actionExpand.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when no node is selected, which is also the only case where the links stay
        /// unchanged.
        /// </summary>
        private void CollapseSelected()
        {
            try
            {
                if (treeViewUpdates.SelectedNode != null)
                {
                    treeViewUpdates.SelectedNode.Collapse();
                    actionExpand.Enabled = true;
                    actionCollapse.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Expand and Collapse are enabled only for a selected node that has children, and only one
        /// of them at a time, chosen by IsExpanded. For example, selecting a leaf such as a
        /// filename line disables both. Expand All and Collapse All only need the tree to have at
        /// least one node.
        /// </summary>
        private void UpdateActionsState()
        {
            try
            {
                if (treeViewUpdates.SelectedNode != null && treeViewUpdates.SelectedNode.Nodes != null && treeViewUpdates.SelectedNode.Nodes.Count > 0)
                {
                    if (treeViewUpdates.SelectedNode.IsExpanded)
                    {
                        actionCollapse.Enabled = true;
                        actionExpand.Enabled = false;
                    }
                    else
                    {
                        actionCollapse.Enabled = false;
                        actionExpand.Enabled = true;
                    }
                }
                else
                {
                    actionCollapse.Enabled = false;
                    actionExpand.Enabled = false;
                }

                if (treeViewUpdates.Nodes != null && treeViewUpdates.Nodes.Count > 0)
                {
                    actionExpandAll.Enabled = true;
                    actionCollapseAll.Enabled = true;
                }
                else
                {
                    actionExpandAll.Enabled = false;
                    actionCollapseAll.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

		#endregion

		#region YellowBar Functions

        /// <summary>
        /// Hides the bottom note bar, then starts proxychecks.exe from the folder of the executing
        /// assembly with the argument "10". It does not wait for the process to finish; a start
        /// failure, such as a missing file, is only logged.
        /// </summary>
        private void EditProxySettings()
        {
            try
            {
                this.Framework.HideBottomNoteBar();

                string sExePath = string.Format("{0}\\proxychecks.exe", System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                GFILoggingUtils.GFILog.LogInfo("Lunching Porxy Settings Dialog: {0}", sExePath);
                ProcessStartInfo oExePsi = new ProcessStartInfo(sExePath, "10");
                Process.Start(oExePsi);
            }
            catch (Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }


        /// <summary>
        /// Number of failed non-manual sessions performed after the last_checked cutoff. It is
        /// reset on each refresh.
        /// </summary>
        int errorsFoundOnScheduledUpdates = 0;
        /// <summary>
        /// A 1 Jan 2008 baseline. The same date is the fallback for unparsable dates here and the
        /// default in GetNewPatchesLastCheckTimestamp.
        /// </summary>
        DateTime latestPatchesUpdated = new DateTime(2008,1,1);
        /// <summary>
        /// Get the last error found and the last patch installed so that we could show them correctly in the YellowBar
        /// </summary>
        public void RefreshDataForYellowBarWarnings()
        {
            try
            {
                //every once in a while this page is reloaded, so this initialization is as good as any
                errorsFoundOnScheduledUpdates = 0;
                latestPatchesUpdated = new DateTime(2008,1,1);

                //load history
                string sHistoryFilePath = GetHistoryFilePath();
                // Reads the same file that LoadHistory displays, so the warnings and the tree come
                // from one source.
                UpdatesHistoryLog logHistory = UpdatesHistoryLog.Load(sHistoryFilePath);

                //determine the last time the user opened the Page_History.  We don't need to warn him again about the things he just saw since the last time he opened the page
                DateTime dtLastDataRetrieved = DateTime.Today;
                // If last_checked is missing or unparsable, the cutoff stays at midnight today, so
                // only sessions performed today can count.
                if (logHistory.last_checked != null && logHistory.last_checked != "")
                {
                    try
                    {
                        if (logHistory.last_checked != "")
                            dtLastDataRetrieved = DateTime.ParseExact(logHistory.last_checked, "dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    }
                    catch (System.Exception ex)
                    {
                        GFILoggingUtils.GFILog.LogError( "Exception caught on parsing last check: {0}", ex.Message );
                    }
                }

                //find all the unseen updates and unseen errors
                DateTime dtSessionPerformedTimestamp = new DateTime();
                DateTime dtUpdateTimestamp = new DateTime();
                if (logHistory.Session == null)
                {
                    GFILoggingUtils.GFILog.LogInfo("There is no udpate history to load");
                    return;
                }

                foreach (UpdatesHistoryLogSession session in logHistory.Session)
                {
                    // An empty or unparsable performed date falls back to 1 Jan 2008, which is
                    // earlier than the default cutoff of today, so that session is not counted.
                    dtSessionPerformedTimestamp = new DateTime(2008, 1, 1);
                    try
                    {
                        if (session.performed != "")
                            dtSessionPerformedTimestamp = DateTime.ParseExact(session.performed, "dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    }
                    catch(System.Exception ex)
                    {
                        GFILoggingUtils.GFILog.LogError( "Exception caught on parsing {1}: {0}", ex.Message, session.performed );
                    }

                    // For example, with a cutoff of 10/03/2024 09:00:00, a Failed Scheduled
                    // session performed at 12:00:00 that day is counted, while the same session of
                    // type Manual is not.
                    if (dtSessionPerformedTimestamp > dtLastDataRetrieved) //if there is an unseen session
                    {
                        if (session.status == Convert.ToString((int)Status.Failed))
                        {
                            if (session.type != Convert.ToString((int)SessionType.Manual))
                                errorsFoundOnScheduledUpdates++;
                        }
                    }

                    // The patch scan ignores the cutoff and looks at Done updates in every
                    // session, keeping the newest date.
                    if (session.Update != null)
                    {
                        foreach (UpdatesHistoryLogSessionUpdate sessionUpdate in session.Update)
                        {
                            if (sessionUpdate.status == Convert.ToString((int)Status.Done))
                            {
                                dtUpdateTimestamp = new DateTime(2008, 1, 1);
                                try
                                {
                                    if (sessionUpdate.UpdateDate != "")
                                        dtUpdateTimestamp = DateTime.ParseExact(sessionUpdate.UpdateDate, "dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                                }
                                catch (System.Exception ex)
                                {
                                    GFILoggingUtils.GFILog.LogError("Exception caught on parsing {1} date's {2} : {0}", ex.Message, sessionUpdate.name, sessionUpdate.UpdateDate);
                                }
                                // An empty or bad date falls back to 1 Jan 2008, so that update
                                // never counts. Only names starting with the patches resource
                                // string count.
                                if (sessionUpdate.name.StartsWith(Resources.IDS_MsPatches) && latestPatchesUpdated < dtUpdateTimestamp)
                                {
                                    latestPatchesUpdated = dtUpdateTimestamp;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Writes the current time into the updates config through the COM class and saves it;
        /// GetNewPatchesLastCheckTimestamp reads the same property back.
        /// </summary>
        private void SetNewPatchesLastCheckTimestamp()
        {
            try
            {
                UpdatesConfig UpdatesConfigLib = new UpdatesConfigClass();
                UpdatesConfigLib.SetProperty( "NewPatchesCheck" , DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
                UpdatesConfigLib.SaveUpdates();
            }
            catch (System.Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// A missing, empty or unparsable value gives 1 Jan 2008, so any dated patch after that
        /// counts as new.
        /// </summary>
        private DateTime GetNewPatchesLastCheckTimestamp()
        {
            DateTime dtLastCheck = new DateTime(2008,1,1); //just an old date

            try
            {
                UpdatesConfig UpdatesConfigLib = new UpdatesConfigClass();
                string sTemp = UpdatesConfigLib.GetProperty( "NewPatchesCheck" );
                if (sTemp != null && sTemp != "")
                    dtLastCheck = DateTime.ParseExact(sTemp, "dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            }
            catch (System.Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }

            return dtLastCheck;
        }

        /// <summary>
        /// Loads the log, changes only last_checked and writes the whole log back to the file that
        /// LoadHistory reads.
        /// </summary>
        private void SetErrorsLastCheckTimestamp()
        {
            try
            {
                string sHistoryFilePath = GetHistoryFilePath();
                UpdatesHistoryLog logHistory = UpdatesHistoryLog.Load(sHistoryFilePath);
                logHistory.last_checked = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                logHistory.Save(sHistoryFilePath);
            }
            catch (System.Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

		#endregion

		#region GUI events

        private void UpdatesHistory_Load(object sender, EventArgs e)
        {
            // The product name fills the placeholder in the header description.
            pageHeaderUpdates.Description = string.Format( Resources.IDS_PageHeaderDescription , LsapiDotnet.BrandingLsapi.LoadBrandingString( LsapiDotnet.BrandingLsapi.BrandingConstants.PRODUCT_NAME ));

            // The tree is loaded before the action states are set, because those states depend on
            // its nodes.
            LoadHistory();
            UpdateActionsState();
        }

        /// <summary>
        /// Expands every node in the tree, whatever is selected.
        /// </summary>
        private void actionExpandAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.treeViewUpdates.ExpandAll();
        }

        private void actionCollapseAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.treeViewUpdates.CollapseAll();
        }

        private void commonEditScheduledUpdates_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.EditScheduledUpdatesOptions();
        }

        private void commonCheckForUpdates_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.CheckForUpdates();
        }
		
		/// <summary>
		/// Both help links open topics through the shared help launcher, each with its own resource
		/// topic ID.
		/// </summary>
		private void helpProgramUpdates_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			global::Utils.HelpLauncher.Launch( this, Resources.IDS_HelpTopicID );
		}

		private void helpMonitorScheduledOperations_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			global::Utils.HelpLauncher.Launch( this, Resources.IDS_HelpTopicID_0 );
		}

        private void mniEditSchedUpdatesOptions_Click(object sender, EventArgs e)
        {
            this.EditScheduledUpdatesOptions();
        }

        private void mniCheckForUpdates_Click(object sender, EventArgs e)
        {
            this.CheckForUpdates();
        }

        private void actionExpand_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ExpandSelected();
        }

        private void actionCollapse_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CollapseSelected();
        }

        private void mniExpand_Click(object sender, EventArgs e)
        {
            ExpandSelected();
        }

        private void mniCollapse_Click(object sender, EventArgs e)
        {
            CollapseSelected();
        }

        private void mniExpandAll_Click(object sender, EventArgs e)
        {
            treeViewUpdates.ExpandAll();
        }

        private void mniCollapseAll_Click(object sender, EventArgs e)
        {
            treeViewUpdates.CollapseAll();
        }

        /// <summary>
        /// Each change of selection recomputes which expand and collapse actions apply.
        /// </summary>
        private void treeViewUpdates_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateActionsState();
        }

        private void contextMenuTvUpdates_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Copying the link states keeps the menu and the action links in agreement; this
            // relies on UpdateActionsState having run for the current selection.
            mniExpand.Enabled = actionExpand.Enabled;
            mniCollapse.Enabled = actionCollapse.Enabled;
            mniExpandAll.Enabled = actionExpandAll.Enabled;
            mniCollapseAll.Enabled = actionCollapseAll.Enabled;
        }

        /// <summary>
        /// Setting SelectedNode raises AfterSelect, so the action states are refreshed before the
        /// tree's context menu opens and copies them. A press on empty space leaves the previous
        /// selection in place.
        /// </summary>
        private void treeViewUpdates_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                //determine the node underlyng the mouse position.  
                //Because the Mousedown event occurs after the MouseClick event a Mouse Click does not select the current node
                TreeViewHitTestInfo hit = treeViewUpdates.HitTest(e.Location);
                if (hit.Node != null)
                {
                    treeViewUpdates.SelectedNode = hit.Node;
                }
            }
            catch (System.Exception ex)
            {
                GFILoggingUtils.GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Collapsing or expanding by the plus sign, by keyboard or by the action links all pass
        /// through these two handlers, so the link states follow the selected node.
        /// </summary>
        private void treeViewUpdates_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            UpdateActionsState();
        }

        private void treeViewUpdates_AfterExpand(object sender, TreeViewEventArgs e)
        {
            UpdateActionsState();
        }

        /// <summary>
        /// The link, the menu item and the "select" request all route to EditProxySettings.
        /// </summary>
        private void commonEditProxySettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditProxySettings();
        }
		
		private void editProxySettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			EditProxySettings();	
		}


		#endregion
    }
}
