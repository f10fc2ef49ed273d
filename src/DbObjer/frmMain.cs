/*
 * Collects a SQL Server connection string, namespaces, output folders, two regex patterns and a
 * template folder, then generates source files from every file in the template folder. Clicking
 * Make Objects copies the fields into Settings.Global, adds a trailing backslash to each folder,
 * creates the output folders and calls Write. Write configures one ClassBuilder and, for each
 * template, chooses a target path from the template file name's prefix. Solution-wide templates
 * are written once, fed with the list of table names. Per-table templates are written once per
 * user table, fed with that table's columns read from sysobjects and syscolumns. Each metadata
 * query opens and closes its own connection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace DbObjer
{
	/// <summary>
	/// Simple form to make the database objects
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private TextBox txtConString;
		private Button btnMake;
		private FolderBrowserDialog folderBrowserDialog1;
		private TextBox txtPrefixToIgnore;
		private TextBox txtTemplatePath;
		private TextBox txtBLLNamespace;
		private TextBox txtDALNamespace;
		/// <summary>
		/// Filled in btnMake_Click by splitting the ignore-pattern text on commas.
		/// </summary>
		private string[] sPrefixes;
		private TextBox txtBLLDirectory;
		private TextBox txtDALDirectory;
		private GroupBox grpConnection;
		private Label lblConnString;
		private GroupBox grpCode;
		private Label lblDALNameSpace;
		private Button btnTemplatePath;
		private Label lblTemplatePath;
		private Label lblPrefixToIgnore;
		private Label lblBLLNameSpace;
		private Label lblLanguage;
		private Button btnBLLPath;
		private Label lblBLLPath;
		private GroupBox grpOutput;
		private Label lblDALPath;
		private Button btnDALPath;
		private Label lblLangNotice;
		private TextBox txtUINamespace;
		private Label lblUINamespace;
		private Label lblUIPath;
		private Button btnUIPath;
		private TextBox txtUIDirectory;
		private CheckBox chkConStr;
		private Label lblKeys;
		private TextBox txtKeys;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string sResults = string.Empty;
		private string sPropertyTemplate = string.Empty;

		/// <summary>
		/// Load the form, set values from Settings
		/// </summary>
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// One dialog is shared by all four Browse buttons. Each handler seeds SelectedPath
			// from its own text box, so the dialog opens at that box's current folder.
			folderBrowserDialog1 = new FolderBrowserDialog();

			// btnMake_Click writes these same ten settings back from the boxes, so the form opens
			// with the values last stored there.
			txtConString.Text = Settings.Global.ConnectionString;
			txtDALNamespace.Text = Settings.Global.DALNamespace;
			txtBLLNamespace.Text = Settings.Global.BLLNamespace;
			txtUINamespace.Text = Settings.Global.UINamespace;
			txtDALDirectory.Text = Settings.Global.OutputDALDirectory;
			txtBLLDirectory.Text = Settings.Global.OutputBLLDirectory;
			txtUIDirectory.Text = Settings.Global.OutputUIDirectory;
			txtKeys.Text = Settings.Global.KeyDetectionRegex;
			txtPrefixToIgnore.Text = Settings.Global.IgnoreFieldsRegex;
			txtTemplatePath.Text = Settings.Global.TemplateDirectory;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Construct all the gui components
		/// </summary>
		private void InitializeComponent()
		{
			this.grpConnection = new System.Windows.Forms.GroupBox();
			this.chkConStr = new System.Windows.Forms.CheckBox();
			this.txtConString = new System.Windows.Forms.TextBox();
			this.lblConnString = new System.Windows.Forms.Label();
			this.btnMake = new System.Windows.Forms.Button();
			this.grpCode = new System.Windows.Forms.GroupBox();
			this.lblKeys = new System.Windows.Forms.Label();
			this.txtKeys = new System.Windows.Forms.TextBox();
			this.txtUINamespace = new System.Windows.Forms.TextBox();
			this.lblUINamespace = new System.Windows.Forms.Label();
			this.lblLangNotice = new System.Windows.Forms.Label();
			this.lblDALNameSpace = new System.Windows.Forms.Label();
			this.txtDALNamespace = new System.Windows.Forms.TextBox();
			this.btnTemplatePath = new System.Windows.Forms.Button();
			this.txtTemplatePath = new System.Windows.Forms.TextBox();
			this.lblTemplatePath = new System.Windows.Forms.Label();
			this.lblPrefixToIgnore = new System.Windows.Forms.Label();
			this.txtPrefixToIgnore = new System.Windows.Forms.TextBox();
			this.txtBLLNamespace = new System.Windows.Forms.TextBox();
			this.lblBLLNameSpace = new System.Windows.Forms.Label();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.btnBLLPath = new System.Windows.Forms.Button();
			this.txtBLLDirectory = new System.Windows.Forms.TextBox();
			this.lblBLLPath = new System.Windows.Forms.Label();
			this.grpOutput = new System.Windows.Forms.GroupBox();
			this.txtUIDirectory = new System.Windows.Forms.TextBox();
			this.lblUIPath = new System.Windows.Forms.Label();
			this.btnUIPath = new System.Windows.Forms.Button();
			this.lblDALPath = new System.Windows.Forms.Label();
			this.txtDALDirectory = new System.Windows.Forms.TextBox();
			this.btnDALPath = new System.Windows.Forms.Button();
			this.grpConnection.SuspendLayout();
			this.grpCode.SuspendLayout();
			this.grpOutput.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpConnection
			// 
			this.grpConnection.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.grpConnection.Controls.Add(this.chkConStr);
			this.grpConnection.Controls.Add(this.txtConString);
			this.grpConnection.Controls.Add(this.lblConnString);
			this.grpConnection.Location = new System.Drawing.Point(8, 8);
			this.grpConnection.Name = "grpConnection";
			this.grpConnection.Size = new System.Drawing.Size(608, 56);
			this.grpConnection.TabIndex = 0;
			this.grpConnection.TabStop = false;
			this.grpConnection.Text = "SQL Connection Information";
			// 
			// chkConStr
			// 
			this.chkConStr.Checked = true;
			this.chkConStr.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkConStr.Location = new System.Drawing.Point(520, 16);
			this.chkConStr.Name = "chkConStr";
			this.chkConStr.Size = new System.Drawing.Size(80, 32);
			this.chkConStr.TabIndex = 2;
			this.chkConStr.Text = "Include in Code?";
			// 
			// txtConString
			// 
			this.txtConString.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtConString.Location = new System.Drawing.Point(120, 24);
			this.txtConString.Name = "txtConString";
			this.txtConString.Size = new System.Drawing.Size(392, 20);
			this.txtConString.TabIndex = 1;
			this.txtConString.Text = "";
			// 
			// lblConnString
			// 
			this.lblConnString.Location = new System.Drawing.Point(8, 24);
			this.lblConnString.Name = "lblConnString";
			this.lblConnString.Size = new System.Drawing.Size(104, 23);
			this.lblConnString.TabIndex = 0;
			this.lblConnString.Text = "Connection String:";
			this.lblConnString.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnMake
			// 
			this.btnMake.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnMake.Location = new System.Drawing.Point(528, 424);
			this.btnMake.Name = "btnMake";
			this.btnMake.Size = new System.Drawing.Size(88, 23);
			this.btnMake.TabIndex = 1;
			this.btnMake.Text = "Make Objects";
			this.btnMake.Click += new System.EventHandler(this.btnMake_Click);
			// 
			// grpCode
			// 
			this.grpCode.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.grpCode.Controls.Add(this.lblKeys);
			this.grpCode.Controls.Add(this.txtKeys);
			this.grpCode.Controls.Add(this.txtUINamespace);
			this.grpCode.Controls.Add(this.lblUINamespace);
			this.grpCode.Controls.Add(this.lblLangNotice);
			this.grpCode.Controls.Add(this.lblDALNameSpace);
			this.grpCode.Controls.Add(this.txtDALNamespace);
			this.grpCode.Controls.Add(this.btnTemplatePath);
			this.grpCode.Controls.Add(this.txtTemplatePath);
			this.grpCode.Controls.Add(this.lblTemplatePath);
			this.grpCode.Controls.Add(this.lblPrefixToIgnore);
			this.grpCode.Controls.Add(this.txtPrefixToIgnore);
			this.grpCode.Controls.Add(this.txtBLLNamespace);
			this.grpCode.Controls.Add(this.lblBLLNameSpace);
			this.grpCode.Controls.Add(this.lblLanguage);
			this.grpCode.Location = new System.Drawing.Point(8, 72);
			this.grpCode.Name = "grpCode";
			this.grpCode.Size = new System.Drawing.Size(608, 240);
			this.grpCode.TabIndex = 2;
			this.grpCode.TabStop = false;
			this.grpCode.Text = "Code Information";
			// 
			// lblKeys
			// 
			this.lblKeys.Location = new System.Drawing.Point(8, 192);
			this.lblKeys.Name = "lblKeys";
			this.lblKeys.Size = new System.Drawing.Size(504, 16);
			this.lblKeys.TabIndex = 19;
			this.lblKeys.Text = "Primary/Foreign key detection (Regular expression pattern):";
			// 
			// txtKeys
			// 
			this.txtKeys.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtKeys.Location = new System.Drawing.Point(120, 208);
			this.txtKeys.Name = "txtKeys";
			this.txtKeys.Size = new System.Drawing.Size(392, 20);
			this.txtKeys.TabIndex = 18;
			this.txtKeys.Text = "";
			// 
			// txtUINamespace
			// 
			this.txtUINamespace.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtUINamespace.Location = new System.Drawing.Point(120, 56);
			this.txtUINamespace.Name = "txtUINamespace";
			this.txtUINamespace.Size = new System.Drawing.Size(392, 20);
			this.txtUINamespace.TabIndex = 17;
			this.txtUINamespace.Text = "";
			// 
			// lblUINamespace
			// 
			this.lblUINamespace.Location = new System.Drawing.Point(8, 56);
			this.lblUINamespace.Name = "lblUINamespace";
			this.lblUINamespace.Size = new System.Drawing.Size(104, 23);
			this.lblUINamespace.TabIndex = 16;
			this.lblUINamespace.Text = "UI Namespace:";
			this.lblUINamespace.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblLangNotice
			// 
			this.lblLangNotice.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lblLangNotice.Location = new System.Drawing.Point(120, 24);
			this.lblLangNotice.Name = "lblLangNotice";
			this.lblLangNotice.Size = new System.Drawing.Size(480, 24);
			this.lblLangNotice.TabIndex = 15;
			this.lblLangNotice.Text = "Determined at run-time by template extension";
			// 
			// lblDALNameSpace
			// 
			this.lblDALNameSpace.Location = new System.Drawing.Point(8, 104);
			this.lblDALNameSpace.Name = "lblDALNameSpace";
			this.lblDALNameSpace.TabIndex = 14;
			this.lblDALNameSpace.Text = "DAL Namespace:";
			this.lblDALNameSpace.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtDALNamespace
			// 
			this.txtDALNamespace.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtDALNamespace.Location = new System.Drawing.Point(120, 104);
			this.txtDALNamespace.Name = "txtDALNamespace";
			this.txtDALNamespace.Size = new System.Drawing.Size(392, 20);
			this.txtDALNamespace.TabIndex = 13;
			this.txtDALNamespace.Text = "";
			// 
			// btnTemplatePath
			// 
			this.btnTemplatePath.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnTemplatePath.Location = new System.Drawing.Point(520, 128);
			this.btnTemplatePath.Name = "btnTemplatePath";
			this.btnTemplatePath.TabIndex = 12;
			this.btnTemplatePath.Text = "Browse";
			this.btnTemplatePath.Click += new System.EventHandler(this.btnTemplatePath_Click);
			// 
			// txtTemplatePath
			// 
			this.txtTemplatePath.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtTemplatePath.Location = new System.Drawing.Point(120, 128);
			this.txtTemplatePath.Name = "txtTemplatePath";
			this.txtTemplatePath.Size = new System.Drawing.Size(392, 20);
			this.txtTemplatePath.TabIndex = 11;
			this.txtTemplatePath.Text = "";
			// 
			// lblTemplatePath
			// 
			this.lblTemplatePath.Location = new System.Drawing.Point(8, 128);
			this.lblTemplatePath.Name = "lblTemplatePath";
			this.lblTemplatePath.Size = new System.Drawing.Size(104, 23);
			this.lblTemplatePath.TabIndex = 10;
			this.lblTemplatePath.Text = "Template directory:";
			this.lblTemplatePath.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPrefixToIgnore
			// 
			this.lblPrefixToIgnore.Location = new System.Drawing.Point(8, 152);
			this.lblPrefixToIgnore.Name = "lblPrefixToIgnore";
			this.lblPrefixToIgnore.Size = new System.Drawing.Size(504, 16);
			this.lblPrefixToIgnore.TabIndex = 9;
			this.lblPrefixToIgnore.Text = "Tables and Fields to Ignore  (Regular expression pattern):";
			// 
			// txtPrefixToIgnore
			// 
			this.txtPrefixToIgnore.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtPrefixToIgnore.Location = new System.Drawing.Point(120, 168);
			this.txtPrefixToIgnore.Name = "txtPrefixToIgnore";
			this.txtPrefixToIgnore.Size = new System.Drawing.Size(392, 20);
			this.txtPrefixToIgnore.TabIndex = 8;
			this.txtPrefixToIgnore.Text = "";
			// 
			// txtBLLNamespace
			// 
			this.txtBLLNamespace.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtBLLNamespace.Location = new System.Drawing.Point(120, 80);
			this.txtBLLNamespace.Name = "txtBLLNamespace";
			this.txtBLLNamespace.Size = new System.Drawing.Size(392, 20);
			this.txtBLLNamespace.TabIndex = 7;
			this.txtBLLNamespace.Text = "";
			// 
			// lblBLLNameSpace
			// 
			this.lblBLLNameSpace.Location = new System.Drawing.Point(8, 80);
			this.lblBLLNameSpace.Name = "lblBLLNameSpace";
			this.lblBLLNameSpace.Size = new System.Drawing.Size(104, 23);
			this.lblBLLNameSpace.TabIndex = 6;
			this.lblBLLNameSpace.Text = "BLL Namespace:";
			this.lblBLLNameSpace.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblLanguage
			// 
			this.lblLanguage.Location = new System.Drawing.Point(8, 24);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(104, 23);
			this.lblLanguage.TabIndex = 2;
			this.lblLanguage.Text = "Language:";
			this.lblLanguage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnBLLPath
			// 
			this.btnBLLPath.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnBLLPath.Location = new System.Drawing.Point(528, 40);
			this.btnBLLPath.Name = "btnBLLPath";
			this.btnBLLPath.Size = new System.Drawing.Size(75, 24);
			this.btnBLLPath.TabIndex = 5;
			this.btnBLLPath.Text = "Browse";
			this.btnBLLPath.Click += new System.EventHandler(this.btnBLLPath_Click);
			// 
			// txtBLLDirectory
			// 
			this.txtBLLDirectory.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtBLLDirectory.Location = new System.Drawing.Point(128, 40);
			this.txtBLLDirectory.Name = "txtBLLDirectory";
			this.txtBLLDirectory.Size = new System.Drawing.Size(392, 20);
			this.txtBLLDirectory.TabIndex = 4;
			this.txtBLLDirectory.Text = "";
			// 
			// lblBLLPath
			// 
			this.lblBLLPath.Location = new System.Drawing.Point(16, 40);
			this.lblBLLPath.Name = "lblBLLPath";
			this.lblBLLPath.Size = new System.Drawing.Size(104, 23);
			this.lblBLLPath.TabIndex = 3;
			this.lblBLLPath.Text = "BLL Directory:";
			this.lblBLLPath.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// grpOutput
			// 
			this.grpOutput.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.grpOutput.Controls.Add(this.txtUIDirectory);
			this.grpOutput.Controls.Add(this.lblUIPath);
			this.grpOutput.Controls.Add(this.btnUIPath);
			this.grpOutput.Controls.Add(this.lblDALPath);
			this.grpOutput.Controls.Add(this.txtDALDirectory);
			this.grpOutput.Controls.Add(this.btnDALPath);
			this.grpOutput.Controls.Add(this.txtBLLDirectory);
			this.grpOutput.Controls.Add(this.lblBLLPath);
			this.grpOutput.Controls.Add(this.btnBLLPath);
			this.grpOutput.Location = new System.Drawing.Point(8, 320);
			this.grpOutput.Name = "grpOutput";
			this.grpOutput.Size = new System.Drawing.Size(608, 96);
			this.grpOutput.TabIndex = 3;
			this.grpOutput.TabStop = false;
			this.grpOutput.Text = "Output Information";
			// 
			// txtUIDirectory
			// 
			this.txtUIDirectory.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtUIDirectory.Location = new System.Drawing.Point(128, 16);
			this.txtUIDirectory.Name = "txtUIDirectory";
			this.txtUIDirectory.Size = new System.Drawing.Size(392, 20);
			this.txtUIDirectory.TabIndex = 10;
			this.txtUIDirectory.Text = "";
			// 
			// lblUIPath
			// 
			this.lblUIPath.Location = new System.Drawing.Point(16, 16);
			this.lblUIPath.Name = "lblUIPath";
			this.lblUIPath.Size = new System.Drawing.Size(104, 23);
			this.lblUIPath.TabIndex = 9;
			this.lblUIPath.Text = "UI Directory:";
			this.lblUIPath.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnUIPath
			// 
			this.btnUIPath.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnUIPath.Location = new System.Drawing.Point(528, 16);
			this.btnUIPath.Name = "btnUIPath";
			this.btnUIPath.Size = new System.Drawing.Size(75, 24);
			this.btnUIPath.TabIndex = 11;
			this.btnUIPath.Text = "Browse";
			this.btnUIPath.Click += new System.EventHandler(this.btnUIPath_Click);
			// 
			// lblDALPath
			// 
			this.lblDALPath.Location = new System.Drawing.Point(16, 64);
			this.lblDALPath.Name = "lblDALPath";
			this.lblDALPath.TabIndex = 8;
			this.lblDALPath.Text = "DAL Directory:";
			this.lblDALPath.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtDALDirectory
			// 
			this.txtDALDirectory.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtDALDirectory.Location = new System.Drawing.Point(128, 64);
			this.txtDALDirectory.Name = "txtDALDirectory";
			this.txtDALDirectory.Size = new System.Drawing.Size(392, 20);
			this.txtDALDirectory.TabIndex = 7;
			this.txtDALDirectory.Text = "";
			// 
			// btnDALPath
			// 
			this.btnDALPath.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnDALPath.Location = new System.Drawing.Point(528, 64);
			this.btnDALPath.Name = "btnDALPath";
			this.btnDALPath.TabIndex = 6;
			this.btnDALPath.Text = "Browse";
			this.btnDALPath.Click += new System.EventHandler(this.btnDALPath_Click);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(624, 453);
			this.Controls.Add(this.grpOutput);
			this.Controls.Add(this.grpCode);
			this.Controls.Add(this.btnMake);
			this.Controls.Add(this.grpConnection);
			this.MinimumSize = new System.Drawing.Size(496, 376);
			this.Name = "frmMain";
			this.Text = "Db Object-er";
			this.grpConnection.ResumeLayout(false);
			this.grpCode.ResumeLayout(false);
			this.grpOutput.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// User selecting a new folder to place the UI
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnUIPath_Click(object sender, System.EventArgs e)
		{
			// ShowDialog's result is not checked, so the box is reassigned from SelectedPath
			// whichever button closed the dialog.
			folderBrowserDialog1.SelectedPath = txtUIDirectory.Text;
			folderBrowserDialog1.ShowDialog();
			txtUIDirectory.Text = folderBrowserDialog1.SelectedPath;
		}

		/// <summary>
		/// User clicking button to select BLL location
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBLLPath_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.SelectedPath = txtBLLDirectory.Text;
			folderBrowserDialog1.ShowDialog();
			txtBLLDirectory.Text = folderBrowserDialog1.SelectedPath;
		}

		/// <summary>
		/// User selecting new directory for the templates
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnTemplatePath_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.SelectedPath = txtTemplatePath.Text;
			folderBrowserDialog1.ShowDialog();
			txtTemplatePath.Text = folderBrowserDialog1.SelectedPath;	
		}

		/// <summary>
		/// User clicking button to select DAL location
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDALPath_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.SelectedPath = txtDALDirectory.Text;
			folderBrowserDialog1.ShowDialog();
			txtDALDirectory.Text = folderBrowserDialog1.SelectedPath;
		}

		/// <summary>
		/// User clicking button to create the Database objects
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnMake_Click(object sender, System.EventArgs e)
		{
			// Settings are stored before any folder fixing or generation, so they keep the user's
			// text even if Write later throws, and they lack the backslash added below.
			Settings.Global.ConnectionString = txtConString.Text;

			Settings.Global.DALNamespace = txtDALNamespace.Text;
			Settings.Global.BLLNamespace = txtBLLNamespace.Text;
			Settings.Global.UINamespace = txtUINamespace.Text;

			Settings.Global.OutputDALDirectory = txtDALDirectory.Text;
			Settings.Global.OutputBLLDirectory = txtBLLDirectory.Text;
			Settings.Global.OutputUIDirectory = txtUIDirectory.Text;

			Settings.Global.KeyDetectionRegex = txtKeys.Text;
			Settings.Global.IgnoreFieldsRegex = txtPrefixToIgnore.Text;
			Settings.Global.TemplateDirectory = txtTemplatePath.Text;

			sResults = string.Empty;

			// A blank ignore box still yields a one-element array holding an empty string.
			sPrefixes = txtPrefixToIgnore.Text.Trim().Split(',') ;

			// Write builds file paths by plain concatenation, so each folder must end in a
			// separator: "C:\out" + "Customer.cs" would otherwise give "C:\outCustomer.cs".
			if (!txtUIDirectory.Text.Trim().EndsWith("\\"))
			{
				txtUIDirectory.Text += "\\";
			}

			if (!txtBLLDirectory.Text.Trim().EndsWith("\\"))
			{
				txtBLLDirectory.Text += "\\";
			}

			if (!txtDALDirectory.Text.Trim().EndsWith("\\"))
			{
				txtDALDirectory.Text += "\\";
			}

			if (!txtTemplatePath.Text.Trim().EndsWith("\\"))
			{
				txtTemplatePath.Text += "\\";
			}

			// CreateDirectory also makes missing parent folders and does nothing when the folder
			// exists. The template folder is not created; Write throws if it is missing.
			Directory.CreateDirectory(txtUIDirectory.Text);
			Directory.CreateDirectory(txtBLLDirectory.Text);
			Directory.CreateDirectory(txtDALDirectory.Text);

			// Exceptions from Write leave this handler, so "Complete" appears only when every
			// template was written.
			Write();

			MessageBox.Show( "Complete" );
		}
		#endregion

		#region Methods

		/// <summary>
		/// Get the set of columns for a specific database table
		/// </summary>
		/// <param name="conString">Database connection string</param>
		/// <param name="table">Table name we're interested in</param>
		/// <returns>Data table containing one row for each column in the table</returns>
		private static DataTable TableInformation( string conString, string table ) 
		{
			// Returns one row per column of the named user table, ordered by colid so row order
			// matches the table's column order. DataType is the raw syscolumns.xtype code and
			// Length its stored length.
			StringBuilder sbSQL = new StringBuilder();
			sbSQL.Append("SELECT sysobjects.name AS TableName, ");
			sbSQL.Append("syscolumns.name AS ColumnName, ");
			sbSQL.Append("syscolumns.colid AS ColumnSequence, ");
			sbSQL.Append("syscolumns.xtype AS DataType, ");
			sbSQL.Append("syscolumns.length AS Length ");
			sbSQL.Append("FROM sysobjects INNER JOIN syscolumns ON "); 
			sbSQL.Append("sysobjects.id = syscolumns.id ");
			sbSQL.Append("WHERE (sysobjects.name = @table) AND ");
			sbSQL.Append("(sysobjects.xtype = 'U') AND "); 
			sbSQL.Append("(sysobjects.name <> N'dtproperties') ");
			sbSQL.Append("ORDER BY sysobjects.name, syscolumns.colid");

			SqlConnection con = new SqlConnection( conString );
			SqlCommand cmd = new SqlCommand( sbSQL.ToString(), con );
			// The table name is passed as a parameter. A null name becomes an empty string, which
			// matches no table and gives a zero-row result.
			cmd.Parameters.AddWithValue( "@table", table ?? string.Empty );

			try
			{
				con.Open();

				SqlDataAdapter adapter = new SqlDataAdapter( cmd );

				DataSet ds = new DataSet();

				adapter.Fill( ds );

				// Fill creates exactly one table for this single SELECT, so index 0 holds the
				// column rows.
				return ds.Tables[0];
			}
			catch( Exception oEx )
			{
				// Every failure, including a failed Open, is wrapped with the table name, and the
				// original is kept as the inner exception.
				throw new ApplicationException( "Could not read table '" + table + "' information from database.", oEx );
			}
			finally
			{
				// The connection is closed only if Open succeeded.
				if( con != null && con.State == ConnectionState.Open )
				{
					con.Close();
				}
			}
		}

		/// <summary>
		/// Determines the pk table name from the fk table name
		/// </summary>
		/// <param name="fkName">ColumnName</param>
		internal static string TableForPK(string conString, string fkName,string fkRegex , out string pkName)
		{
			// Fetches every table name, then queries each table's columns in turn, so each call
			// opens one connection per table plus one. Matches of fkRegex are stripped from
			// fkName, and each table's first column (lowest colid) is treated as its key. For
			// example, with fkRegex "^(fk|pk)", "fkCustomerID" becomes "CustomerID"; a table
			// Customer whose first column is "pkCustomerID" strips to "CustomerID", so the method
			// returns "Customer" and sets pkName to "pkCustomerID".
			string [] tableNames = Tables( conString );
			pkName = "";
			string sColumn = Regex.Replace(fkName, fkRegex, "");
			for( int i = 0; i < tableNames.Length; i++ )
			{
				DataTable td = TableInformation(conString, tableNames[i]);
				DataRow dr = td.Rows[0];
				string pk = dr["ColumnName"].ToString();
					
				//remove the prefix used to designate a pk
				string c = Regex.Replace(pk,fkRegex, "");
	
				//If the columnname matches the table then we've found the correct table
				if( sColumn == c || sColumn.IndexOf(c) >= 0 )
				{
					pkName = pk;
					return tableNames[i];
				}
			}
			// No match returns null and leaves pkName as an empty string.
			return null;
		}

		/// <summary>
		/// Get a list of all the table names in the database
		/// </summary>
		/// <param name="conString">database connection string</param>
		/// <returns>array of table names</returns>
		private static string[] Tables(string conString)
		{
			ArrayList al = new ArrayList();
			// The query has no ORDER BY, so tables come back in whatever order the server returns
			// them; Write and TableForPK both visit them in that order.
			string sSQL = "SELECT sysobjects.name AS TableName FROM sysobjects WHERE (sysobjects.xtype = 'U') AND (sysobjects.name <> N'dtproperties')";

			SqlConnection con = new SqlConnection( conString );
			SqlCommand cmd = new SqlCommand( sSQL, con ); 

			try
			{
				con.Open();
				
				SqlDataReader oRdr = cmd.ExecuteReader();
				while( oRdr.Read() )
				{
					al.Add( oRdr["TableName"].ToString() );
				}
			}
			catch( Exception ex )
			{
				throw new ApplicationException( "Could not read table names from database.", ex );
			}
			finally
			{
				if( con != null && con.State == ConnectionState.Open )
				{
					con.Close();
				}
			}

			// The untyped ArrayList is copied into a typed string array.
			return (string[])al.ToArray( typeof( string ) );
		}

		/// <summary>
		/// Performs work to create the database objects
		/// </summary>
		private void Write()
		{
			// Relies on btnMake_Click having already added the trailing backslashes, since every
			// output path below is built by string concatenation.
			DirectoryInfo di = new DirectoryInfo(txtTemplatePath.Text);
			
			if ( !di.Exists )
			{
				throw new ApplicationException("Template folder does not exist.");
			}

			// Only top-level files are read, and every file is treated as a template whatever its
			// extension.
			FileInfo[] Files = di.GetFiles();

			ClassBuilder ob = new ClassBuilder();
			ob.DALNamespace = txtDALNamespace.Text;
			ob.BLLNamespace = txtBLLNamespace.Text;
			ob.UINamespace = txtUINamespace.Text;

			// When the box is unchecked, ConnectionString is not assigned on the builder.
			if ( chkConStr.Checked )
			{	
				ob.ConnectionString = txtConString.Text;
			}

			ob.IgnoredFields = txtPrefixToIgnore.Text;
			ob.FKDetection = txtKeys.Text;

			// Table names are read once and reused for every template.
			string[] tables = Tables(txtConString.Text.Trim() );

			//Loop through each template
			for( int tt = 0; tt < Files.Length; tt++ )
			{

				string fileName = Files[tt].Name;
				string fileFullName = Files[tt].FullName;
				// The builder is stateful: each template is loaded first, then SetTable, then
				// Write. Write therefore uses the template and table set most recently.
				ob.SetClassTemplate( fileFullName );

				string path = "";

				//process the template differently based on the type of template
				//If this is a boilerplate page (They're generated once for the whole solution.)
				if( fileName.StartsWith("BLLS") || fileName.StartsWith("DALS")|| fileName.StartsWith("UIS") )
				{
					// The name without its extension stands in as the table name, e.g.
					// "BLLSHelper.cs" gives "BLLSHelper". The table-name list is passed as the
					// columns, with zero-filled type and width arrays.
					string sFileType = fileName.Replace(Files[tt].Extension,"");

					//passing in all table information
					ob.SetTable( sFileType, tables, new int[tables.Length],new int[tables.Length] ); 
					
					// The prefix is cut from the name: 4 characters for BLLS or DALS, 3 for UIS.
					// For example, "DALSBase.cs" is written as the DAL folder + "Base.cs".
					if ( fileName.StartsWith("BLL") )
					{
						path = txtBLLDirectory.Text;
						path += fileName.Remove(0,4);
					}
					else if ( fileName.StartsWith("UI") )
					{
						path = txtUIDirectory.Text;
						path += fileName.Remove(0,3);
					}
					else 
					{
						path = txtDALDirectory.Text;
						path += fileName.Remove(0,4);
					}
					ob.Write( path );
				}
				// if this isn't a boilerplate template, it must be a table template
				else
				{
					//Get all table information and store in local variables
					for( int t = 0; t < tables.Length; t++ )
					{		
						// Columns are queried again for every template and table pair, so there
						// are templates × tables metadata queries.
						DataTable td = TableInformation(txtConString.Text.Trim(), tables[t] );

						int iColumnCount = td.Rows.Count;
				
						string[] sColumns = new String[iColumnCount];
						int[] iDataTypes = new int[iColumnCount];
						int[] iColumnWidths = new int[iColumnCount];

						for( int i = 0; i < iColumnCount; i++ )
						{
							DataRow dr = td.Rows[i];
							sColumns[i] = dr["ColumnName"].ToString();
							// Type codes and widths are kept as the raw integers from syscolumns.
							iDataTypes[i] = Convert.ToInt32( dr["DataType"] );
							iColumnWidths[i] = Convert.ToInt32( dr["Length"] );
						}
						ob.SetTable( tables[t], sColumns, iDataTypes, iColumnWidths  );

						// This is a table template - but not a class template
						//these templates will be produced for every table in the DB.  
										
						if(fileName.StartsWith("BLLT") || fileName.StartsWith("DALT") || fileName.StartsWith("UIT"))
						{
							if ( fileName.StartsWith("BLL") )
							{
								path = txtBLLDirectory.Text;
								path += fileName.Remove(0,4);
							}
							else if ( fileName.StartsWith("UI") )
							{
								path = txtUIDirectory.Text;
								path += fileName.Remove(0,3);
							}
							else
							{
								path = txtDALDirectory.Text;
								path += fileName.Remove(0,4);
							}
							path = path.Replace("[NAME]",tables[t]);
							ob.Write( path );
						}

						// Handle actual class templates
						// Every class file gets it's own file.
						if( fileName.StartsWith("BLLClassTemplate") )
						{
							path = txtBLLDirectory.Text;
							path = path + tables[t] + Files[tt].Extension;
							ob.Write( path );
						}
						else if( fileName.StartsWith("DALClassTemplate") )
						{
							path = txtDALDirectory.Text;
							path = path + tables[t] + "DB" + Files[tt].Extension;
							ob.Write( path );
						}
						else if( fileName.StartsWith("UIClassTemplate") )
						{
							path = txtUIDirectory.Text;
							path = path + "frm" + tables[t] + Files[tt].Extension;
							ob.Write( path );
						}
						

					} //end table loop 
				}
			}	//end template loop
		}

		#endregion
	}
}
