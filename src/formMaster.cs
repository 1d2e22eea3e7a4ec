/*
 * Opens Inventur.sdf from the program's folder on load, keeps that connection open for the whole
 * run and fills the store box from table Lager. formHistory reuses its static command, and its
 * menu opens formHistorySelect as a modal dialog; closing the form closes the connection.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace MobileInventurSymbol
{
	/// <summary>
	/// Main form: opens the database and shows the stores; its menu opens the history selection.
	/// </summary>
	public class formMaster: System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemHistory;
		private System.Windows.Forms.Label label1;
		public static System.Windows.Forms.ComboBox comboBoxLager;

		/// <summary>
		/// Null until the database opens; after that it is shared by every form that borrows it.
		/// </summary>
		public static System.Data.SqlServerCe.SqlCeCommand	cmd;
		private SqlCeConnection								_conn;
		private SqlCeDataReader								_dr;

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemHistory = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			formMaster.comboBoxLager = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemHistory);
			// 
			// menuItemHistory
			// 
			this.menuItemHistory.Text = "History";
			this.menuItemHistory.Click += new System.EventHandler(this.menuItemHistory_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(3, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 20);
			this.label1.Text = "Lager:";
			// 
			// comboBoxLager
			// 
			formMaster.comboBoxLager.Location = new System.Drawing.Point(47, 3);
			formMaster.comboBoxLager.Name = "comboBoxLager";
			formMaster.comboBoxLager.Size = new System.Drawing.Size(190, 22);
			formMaster.comboBoxLager.TabIndex = 0;
			// 
			// formMaster
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(formMaster.comboBoxLager);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "formMaster";
			this.Text = "Mobile Inventur";
			this.Load += new System.EventHandler(this.formMaster_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.formMaster_Closing);
			this.ResumeLayout(false);
		}

		public formMaster()
		{
			InitializeComponent();
		}

		private void formMaster_Load(object sender, System.EventArgs e)
		{
			// Inventur.sdf lies beside the program (CodeBase: its own folder, even when shadow-copied).
			string sPfad = Path.GetDirectoryName(new Uri(typeof(formMaster).Assembly.CodeBase).LocalPath);
			try
			{
				_conn = new SqlCeConnection("Data Source=" + Path.Combine(sPfad, "Inventur.sdf"));
				_conn.Open();
				cmd = _conn.CreateCommand();
				cmd.CommandText = "SELECT LagerNr, Bezeichnung FROM Lager ORDER BY LagerNr";
				_dr = cmd.ExecuteReader();
				while (_dr.Read()) comboBoxLager.Items.Add(_dr[0] + " " + _dr[1]);
				_dr.Close();
				// An empty Lager table leaves nothing selected.
				if (comboBoxLager.Items.Count > 0) comboBoxLager.SelectedIndex = 0;
			}
			catch (SqlCeException se)
			{
				MessageBox.Show(se.Message);
			}
		}

		private void menuItemHistory_Click(object sender, System.EventArgs e)
		{
			formHistorySelect frm = new formHistorySelect();
			frm.ShowDialog();
		}

		private void formMaster_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_conn != null) _conn.Close();
		}
	}
}
