/*
 * A modal dialog that lets the user pick one name from a list of database names. The caller sets
 * DatabaseNames and, optionally, SelectedIndex before showing it. On load the list is filled and
 * the given index is preselected. OK is enabled only while a row is selected. After the dialog
 * closes, the caller reads SelectedIndex, which OK overwrites and Cancel leaves as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace CmnDatabaseExt {
  public class SelectExistingDatabaseForm : Form {

    public String[] DatabaseNames {get;set;}
    /// <summary>
    /// Starts at -1, meaning no row is selected. When the form loads it must be -1 or a valid index
    /// into DatabaseNames, because it is assigned straight to the list box.
    /// </summary>
    public int SelectedIndex {get;set;}

    public SelectExistingDatabaseForm() {
      InitializeComponent();
      SelectedIndex = -1;
    }

    #region UI Logic

    /// <summary>
    /// Keeps OK disabled while nothing is selected, so OK can never return -1.
    /// </summary>
    void UpdateUI() {
      OK_Button.Enabled = Database_ListBox.SelectedIndex >= 0;
    }

    #endregion

    #region High-Level Events

    private void SelectExistingDatabaseForm_Load(object sender, EventArgs e) {
      Database_ListBox.Items.AddRange(DatabaseNames);
      // Setting this raises SelectedIndexChanged, which also calls UpdateUI.
      Database_ListBox.SelectedIndex = SelectedIndex;
      UpdateUI();
    }

    private void Database_ListBox_SelectedIndexChanged(object sender, EventArgs e) {
      UpdateUI();
    }

    private void OK_Button_Click(object sender, EventArgs e) {
      // Copies the choice back only on OK, so a cancelled dialog leaves the caller's index
      // untouched.
      SelectedIndex = Database_ListBox.SelectedIndex;
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void Cancel_Button_Click(object sender, EventArgs e) {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }

    #endregion

    #region Windows Form Designer generated code
    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.Database_ListBox = new System.Windows.Forms.ListBox();
      this.OK_Button = new System.Windows.Forms.Button();
      this.Cancel_Button = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // Database_ListBox
      // 
      this.Database_ListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.Database_ListBox.FormattingEnabled = true;
      this.Database_ListBox.ItemHeight = 16;
      this.Database_ListBox.Location = new System.Drawing.Point(12, 12);
      this.Database_ListBox.Name = "Database_ListBox";
      this.Database_ListBox.Size = new System.Drawing.Size(451, 292);
      this.Database_ListBox.TabIndex = 0;
      this.Database_ListBox.SelectedIndexChanged += new System.EventHandler(this.Database_ListBox_SelectedIndexChanged);
      // 
      // OK_Button
      // 
      this.OK_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.OK_Button.Location = new System.Drawing.Point(388, 321);
      this.OK_Button.Name = "OK_Button";
      this.OK_Button.Size = new System.Drawing.Size(75, 28);
      this.OK_Button.TabIndex = 1;
      this.OK_Button.Text = "OK";
      this.OK_Button.UseVisualStyleBackColor = true;
      this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
      // 
      // Cancel_Button
      // 
      this.Cancel_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel_Button.Location = new System.Drawing.Point(296, 321);
      this.Cancel_Button.Name = "Cancel_Button";
      this.Cancel_Button.Size = new System.Drawing.Size(75, 28);
      this.Cancel_Button.TabIndex = 1;
      this.Cancel_Button.Text = "Cancel";
      this.Cancel_Button.UseVisualStyleBackColor = true;
      this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
      // 
      // SelectExistingDatabaseForm
      // 
      this.AcceptButton = this.OK_Button;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel_Button;
      this.ClientSize = new System.Drawing.Size(475, 363);
      this.Controls.Add(this.Cancel_Button);
      this.Controls.Add(this.OK_Button);
      this.Controls.Add(this.Database_ListBox);
      this.Name = "SelectExistingDatabaseForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Database";
      this.Load += new System.EventHandler(this.SelectExistingDatabaseForm_Load);
      this.ResumeLayout(false);

    }

    #endregion

    #region Controls

    private ListBox Database_ListBox;
    private Button OK_Button;
    private Button Cancel_Button;

    #endregion

  }

}
