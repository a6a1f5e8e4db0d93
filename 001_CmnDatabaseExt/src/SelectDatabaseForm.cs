/*
 * A modal dialog that picks a database connection. The caller sets RecentConnections,
 * ConnectionString, AvailableServers and AllowCreate before showing it. The connection can be
 * typed, picked from the recent list, or browsed: Browse lists the databases of the chosen server
 * in a SelectExistingDatabaseForm. With AllowCreate, Create makes a blank database named by the
 * connection on its server. After OK the caller reads ConnectionString.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace CmnDatabaseExt {
  /// <summary>
  /// The dialog's public properties are its only link to the caller. The caller sets them before
  /// ShowDialog, the Load handler reads them, and ConnectionString is read back after OK.
  /// </summary>
  public class SelectDatabaseForm : Form {

    /// <summary>
    /// Load adds these to Connection_ComboBox in array order, and the selection handler indexes
    /// this same array by the combo's SelectedIndex. The array must therefore keep its order and
    /// length while the dialog is open.
    /// </summary>
    public SqlConnectionString[] RecentConnections {get;set;}
    public SqlConnectionString ConnectionString {get;set;}
    public String[] AvailableServers {get;set;}
    public bool AllowCreate {get;set;}

    public SelectDatabaseForm() {
      InitializeComponent();
    }

    #region UI Logic

    /// <summary>
    /// Typed text replaces the connection; text left as shown keeps the connection it shows.
    /// </summary>
    SqlConnectionString GetConnection() {
      // The text is compared with the current connection's ToString(). When they differ, the typed
      // string replaces the connection through its conversion to SqlConnectionString. When the
      // text is unchanged, the object from SetConnection or the caller is kept as it is.
      if (ConnectionString == null || Connection_ComboBox.Text != ConnectionString.ToString()) {
        ConnectionString = Connection_ComboBox.Text;
      }
      return ConnectionString;
    }

    void SetConnection(SqlConnectionString connectionString) {
      ConnectionString = connectionString;
      // ConnectionString is set before Text, so a later GetConnection finds the two matching and
      // keeps this object.
      Connection_ComboBox.Text = connectionString.ToString();
    }

    #endregion

    #region High-Level Events

    private void SelectDatabaseForm_Load(object sender, EventArgs e) {
      if (RecentConnections != null) {
        // AddRange takes Object[], hence the cast of each string.
        Connection_ComboBox.Items.AddRange(RecentConnections.Select(c => (Object)c.ToString()).ToArray());
      }
      if (ConnectionString != null) {
        Connection_ComboBox.Text = ConnectionString.ToString();
      }
      if (AvailableServers != null && AvailableServers.Length > 0) {
        Server_ComboBox.Items.AddRange(AvailableServers);
        // The first server is preselected, so Browse works without picking one.
        Server_ComboBox.Text = AvailableServers[0];
      }
      Create_Button.Visible = AllowCreate;
    }

    private void Connection_ComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      // SelectedIndex is -1 when nothing from the list is picked. Only a real pick replaces the
      // connection.
      if (Connection_ComboBox.SelectedIndex >= 0) {
        SetConnection(RecentConnections[Connection_ComboBox.SelectedIndex]);
      }
    }

    private void Browse_Button_Click(object sender, EventArgs e) {
      try {
        var server = Server_ComboBox.Text;
        String[] names;
        // The connection names only the server, with no catalog. It is disposed before the list
        // dialog opens.
        using (var proc = new SqlProcessor(new SqlConnectionString("data source=" + server), false)) {
          names = proc.GetDatabaseNames();
        }
        using (var dlg = new SelectExistingDatabaseForm()) {
          dlg.DatabaseNames = names;
          if (dlg.ShowDialog(this) == DialogResult.OK) {
            // For example, server "srv" and the pick "Sales" give "data source=srv;initial
            // catalog=Sales". SelectedIndex indexes the same array passed as DatabaseNames.
            SetConnection(new SqlConnectionString("data source=" + server + ";initial catalog=" + names[dlg.SelectedIndex]));
          }
        }
      } catch (Exception ex) {
        // Any failure, such as an unreachable server, is shown with the dialog's title, and the
        // dialog stays open.
        MessageBox.Show(this, ex.Message, Text);
      }
    }

    private void Create_Button_Click(object sender, EventArgs e) {
      try {
        // GetConnection first applies any typed text. The processor then connects to that
        // connection's server and creates the database the connection names.
        var connection = GetConnection();
        using (var proc = new SqlProcessor(new SqlConnectionString(connection.GetServerConnection()), false)) {
          proc.CreateBlankDatabase(connection.GetDatabaseName());
        }
      } catch (Exception ex) {
        MessageBox.Show(this, ex.Message, Text);
      }
    }

    private void OK_Button_Click(object sender, EventArgs e) {
      // Typed text that was never applied becomes ConnectionString here, before DialogResult
      // closes the modal dialog.
      GetConnection();
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void Cancel_Button_Click(object sender, EventArgs e) {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }

    #endregion

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.Connection_Label = new System.Windows.Forms.Label();
      this.Connection_ComboBox = new System.Windows.Forms.ComboBox();
      this.Server_Label = new System.Windows.Forms.Label();
      this.Server_ComboBox = new System.Windows.Forms.ComboBox();
      this.Browse_Button = new System.Windows.Forms.Button();
      this.Create_Button = new System.Windows.Forms.Button();
      this.OK_Button = new System.Windows.Forms.Button();
      this.Cancel_Button = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // Connection_Label
      // 
      this.Connection_Label.AutoSize = true;
      this.Connection_Label.Location = new System.Drawing.Point(12, 15);
      this.Connection_Label.Name = "Connection_Label";
      this.Connection_Label.Text = "Connection:";
      // 
      // Connection_ComboBox
      // 
      this.Connection_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.Connection_ComboBox.Location = new System.Drawing.Point(100, 12);
      this.Connection_ComboBox.Name = "Connection_ComboBox";
      this.Connection_ComboBox.Size = new System.Drawing.Size(363, 24);
      this.Connection_ComboBox.TabIndex = 0;
      this.Connection_ComboBox.SelectedIndexChanged += new System.EventHandler(this.Connection_ComboBox_SelectedIndexChanged);
      // 
      // Server_Label
      // 
      this.Server_Label.AutoSize = true;
      this.Server_Label.Location = new System.Drawing.Point(12, 51);
      this.Server_Label.Name = "Server_Label";
      this.Server_Label.Text = "Server:";
      // 
      // Server_ComboBox
      // 
      this.Server_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.Server_ComboBox.Location = new System.Drawing.Point(100, 48);
      this.Server_ComboBox.Name = "Server_ComboBox";
      this.Server_ComboBox.Size = new System.Drawing.Size(271, 24);
      this.Server_ComboBox.TabIndex = 1;
      // 
      // Browse_Button
      // 
      this.Browse_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.Browse_Button.Location = new System.Drawing.Point(388, 46);
      this.Browse_Button.Name = "Browse_Button";
      this.Browse_Button.Size = new System.Drawing.Size(75, 28);
      this.Browse_Button.TabIndex = 2;
      this.Browse_Button.Text = "Browse...";
      this.Browse_Button.UseVisualStyleBackColor = true;
      this.Browse_Button.Click += new System.EventHandler(this.Browse_Button_Click);
      // 
      // Create_Button
      // 
      this.Create_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.Create_Button.Location = new System.Drawing.Point(12, 91);
      this.Create_Button.Name = "Create_Button";
      this.Create_Button.Size = new System.Drawing.Size(75, 28);
      this.Create_Button.TabIndex = 3;
      this.Create_Button.Text = "Create";
      this.Create_Button.UseVisualStyleBackColor = true;
      this.Create_Button.Click += new System.EventHandler(this.Create_Button_Click);
      // 
      // OK_Button
      // 
      this.OK_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.OK_Button.Location = new System.Drawing.Point(388, 91);
      this.OK_Button.Name = "OK_Button";
      this.OK_Button.Size = new System.Drawing.Size(75, 28);
      this.OK_Button.TabIndex = 4;
      this.OK_Button.Text = "OK";
      this.OK_Button.UseVisualStyleBackColor = true;
      this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
      // 
      // Cancel_Button
      // 
      this.Cancel_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel_Button.Location = new System.Drawing.Point(296, 91);
      this.Cancel_Button.Name = "Cancel_Button";
      this.Cancel_Button.Size = new System.Drawing.Size(75, 28);
      this.Cancel_Button.TabIndex = 5;
      this.Cancel_Button.Text = "Cancel";
      this.Cancel_Button.UseVisualStyleBackColor = true;
      this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
      // 
      // SelectDatabaseForm
      // 
      this.AcceptButton = this.OK_Button;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel_Button;
      this.ClientSize = new System.Drawing.Size(475, 131);
      this.Controls.Add(this.Connection_Label);
      this.Controls.Add(this.Connection_ComboBox);
      this.Controls.Add(this.Server_Label);
      this.Controls.Add(this.Server_ComboBox);
      this.Controls.Add(this.Browse_Button);
      this.Controls.Add(this.Create_Button);
      this.Controls.Add(this.OK_Button);
      this.Controls.Add(this.Cancel_Button);
      this.Name = "SelectDatabaseForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Database";
      this.Load += new System.EventHandler(this.SelectDatabaseForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    #region Controls

    private Label Connection_Label;
    private ComboBox Connection_ComboBox;
    private Label Server_Label;
    private ComboBox Server_ComboBox;
    private Button Browse_Button;
    private Button Create_Button;
    private Button OK_Button;
    private Button Cancel_Button;

    #endregion

  }

}
