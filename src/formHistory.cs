/*
 * Shows the Inventur rows chosen by the constructor's store, article, mode and sort values, and
 * queries them through the command formMaster opened. Each row's quantity and its article's
 * conversion fields go through clsHelper into the pack, unit and open columns. The correction and
 * delete buttons hand a statement to Ausfuehren, which binds the selected row's ID, store and
 * article number and then rebuilds the list.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace MobileInventurSymbol
{
	/// <summary>
	/// Lists the counted entries chosen in formHistorySelect, single or compressed per article and
	/// store, with each quantity as packs, units and open remainder. Single entries can be
	/// corrected and deleted, compressed ones only deleted.
	/// </summary>
	public class formHistory: System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbKlEinheiten;
		private System.Windows.Forms.Button btnKorrektur;
		private System.Windows.Forms.Button btnLoeschen;

		/// <summary>
		/// Borrowed from formMaster.cmd in Load, so every query shares that one connection and
		/// replaces the command's text and parameters.
		/// </summary>
		private System.Data.SqlServerCe.SqlCeCommand			cmd;
		private String									sSQL;
		private SqlCeDataReader							_dr;
		private string									sLagerNr;
		private long									lArtikelNr;
		/// <summary>
		/// 1 lists single entries, while 2 sums them per store and article.
		/// </summary>
		private int										iKomp;
		/// <summary>
		/// 1 sorts by date then ID, 2 by store then article, 3 by article then store; any other
		/// value leaves the order unset.
		/// </summary>
		private int										iSort;

		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.tbKlEinheiten = new System.Windows.Forms.TextBox();
			this.btnKorrektur = new System.Windows.Forms.Button();
			this.btnLoeschen = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.Add("Lager", 42, HorizontalAlignment.Left);
			this.listView1.Columns.Add("ArtNr", 42, HorizontalAlignment.Right);
			this.listView1.Columns.Add("Bezeichnung", 86, HorizontalAlignment.Left);
			this.listView1.Columns.Add("Geb", 34, HorizontalAlignment.Right);
			this.listView1.Columns.Add("Einh", 34, HorizontalAlignment.Right);
			this.listView1.Columns.Add("Offen", 40, HorizontalAlignment.Right);
			this.listView1.Columns.Add("Datum", 90, HorizontalAlignment.Left);
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(3, 3);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(234, 200);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(3, 211);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(54, 20);
			this.label1.Text = "Menge:";
			// 
			// tbKlEinheiten
			// 
			this.tbKlEinheiten.Location = new System.Drawing.Point(57, 209);
			this.tbKlEinheiten.Name = "tbKlEinheiten";
			this.tbKlEinheiten.Size = new System.Drawing.Size(44, 21);
			this.tbKlEinheiten.TabIndex = 1;
			// 
			// btnKorrektur
			// 
			this.btnKorrektur.Location = new System.Drawing.Point(104, 208);
			this.btnKorrektur.Name = "btnKorrektur";
			this.btnKorrektur.Size = new System.Drawing.Size(66, 24);
			this.btnKorrektur.TabIndex = 2;
			this.btnKorrektur.Text = "Korrektur";
			this.btnKorrektur.Click += new System.EventHandler(this.btnKorrektur_Click);
			// 
			// btnLoeschen
			// 
			this.btnLoeschen.Location = new System.Drawing.Point(173, 208);
			this.btnLoeschen.Name = "btnLoeschen";
			this.btnLoeschen.Size = new System.Drawing.Size(64, 24);
			this.btnLoeschen.TabIndex = 3;
			this.btnLoeschen.Text = "Löschen";
			this.btnLoeschen.Click += new System.EventHandler(this.btnLoeschen_Click);
			// 
			// formHistory
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.btnLoeschen);
			this.Controls.Add(this.btnKorrektur);
			this.Controls.Add(this.tbKlEinheiten);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listView1);
			this.MinimizeBox = false;
			this.Name = "formHistory";
			this.Text = "History";
			this.Load += new System.EventHandler(this.formHistory_Load);
			this.ResumeLayout(false);
		}

		public formHistory(string sLagerNr, long lArtikelNr, int iKomp, int iSort)
		{
			InitializeComponent();
			this.sLagerNr = sLagerNr;
			this.lArtikelNr = lArtikelNr;
			this.iKomp = iKomp;
			this.iSort = iSort;
			// Compressed rows can only be deleted.
			tbKlEinheiten.Enabled = btnKorrektur.Enabled = (iKomp == 1);
		}

		private void formHistory_Load(object sender, System.EventArgs e)
		{
			cmd = formMaster.cmd;
			LoadList();
		}

		private void LoadList()
		{
			// Both selects keep the quantity and the four conversion fields at columns 3 to 7, so
			// the loop reads them alike; only the single form adds Datum (8) and ID (9).
			if (iKomp == 1)
				sSQL = "SELECT i.LagerNr, i.ArtikelNr, a.Bezeichnung, i.KlEinheiten, a.Inhalt, a.EinhProGeb, a.FaktorEinheiten, a.FaktorOffene, i.Datum, i.ID";
			else
				sSQL = "SELECT i.LagerNr, i.ArtikelNr, a.Bezeichnung, SUM(i.KlEinheiten), a.Inhalt, a.EinhProGeb, a.FaktorEinheiten, a.FaktorOffene";
			sSQL += " FROM Inventur i INNER JOIN Artikel a ON a.ArtikelNr = i.ArtikelNr AND a.LagerNr = i.LagerNr WHERE 1 = 1";
			// An empty store number lists all stores.
			if (sLagerNr != String.Empty) sSQL += " AND i.LagerNr = @LagerNr";
			// formHistorySelect passes the article number it found, also for an EAN.
			if (lArtikelNr > 0) sSQL += " AND i.ArtikelNr = @ArtikelNr";
			if (iKomp == 2) sSQL += " GROUP BY i.LagerNr, i.ArtikelNr, a.Bezeichnung, a.Inhalt, a.EinhProGeb, a.FaktorEinheiten, a.FaktorOffene";
			if (iSort == 1) sSQL += " ORDER BY i.Datum, i.ID";
			if (iSort == 2) sSQL += " ORDER BY i.LagerNr, i.ArtikelNr";
			if (iSort == 3) sSQL += " ORDER BY i.ArtikelNr, i.LagerNr";
			listView1.Items.Clear();
			try
			{
				cmd.CommandText = sSQL;
				cmd.Parameters.Clear();
				cmd.Parameters.AddWithValue("@LagerNr", sLagerNr);
				cmd.Parameters.AddWithValue("@ArtikelNr", lArtikelNr);
				_dr = cmd.ExecuteReader();
				while (_dr.Read())
				{
					// For example, 253 smallest units with Inhalt 10, EinhProGeb 6 and both
					// factors 1 give 4 packs, 1 unit and 3 open.
					double[] dMenge = clsHelper.KlEinhUmrechnenInGebEinhOffene(Convert.ToDouble(_dr[3]), Convert.ToDouble(_dr[4]),
						Convert.ToInt32(_dr[5]), Convert.ToInt32(_dr[6]), Convert.ToInt32(_dr[7]));
					ListViewItem item = new ListViewItem(new string[] { _dr[0].ToString(), _dr[1].ToString(), _dr[2].ToString(),
						dMenge[0].ToString(), dMenge[1].ToString(), dMenge[2].ToString(), (iKomp == 1) ? String.Format("{0:dd.MM.yy HH:mm}", _dr[8]) : "" });
					// Correction and single deletion match on this ID; compressed items keep a
					// null Tag.
					if (iKomp == 1) item.Tag = _dr[9];
					listView1.Items.Add(item);
				}
				_dr.Close();
			}
			catch (SqlCeException se)
			{
				MessageBox.Show(se.Message);
			}
		}

		private void btnKorrektur_Click(object sender, System.EventArgs e)
		{
			double dKlEinheiten;
			if (double.TryParse(tbKlEinheiten.Text, out dKlEinheiten) == false)
			{
				MessageBox.Show("Bitte Menge in Kleinsteinheiten angeben!");
				tbKlEinheiten.Focus();
				tbKlEinheiten.SelectAll();
				return;
			}
			Ausfuehren("UPDATE Inventur SET KlEinheiten = @KlEinheiten WHERE ID = @ID", dKlEinheiten);
		}

		private void btnLoeschen_Click(object sender, System.EventArgs e)
		{
			// Compressed rows stand for every entry of that article in that store.
			if (iKomp == 1) Ausfuehren("DELETE FROM Inventur WHERE ID = @ID", 0);
			else Ausfuehren("DELETE FROM Inventur WHERE LagerNr = @LagerNr AND ArtikelNr = @ArtikelNr", 0);
		}

		/// <summary>
		/// Runs sSQL for the selected row (its ID, store and article number) and reloads the list.
		/// </summary>
		private void Ausfuehren(string sSQL, double dKlEinheiten)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				MessageBox.Show("Bitte einen Eintrag auswählen!");
				return;
			}
			ListViewItem item = listView1.SelectedItems[0];
			try
			{
				cmd.CommandText = sSQL;
				cmd.Parameters.Clear();
				// All four parameters are bound whatever the statement uses; store and article
				// come from the text of the first two columns.
				cmd.Parameters.AddWithValue("@KlEinheiten", dKlEinheiten);
				cmd.Parameters.AddWithValue("@ID", item.Tag);
				cmd.Parameters.AddWithValue("@LagerNr", item.Text);
				cmd.Parameters.AddWithValue("@ArtikelNr", item.SubItems[1].Text);
				cmd.ExecuteNonQuery();
			}
			catch (SqlCeException se)
			{
				MessageBox.Show(se.Message);
			}
			// Reloads even after an error; the rebuilt items leave nothing selected.
			LoadList();
		}
	}
}
