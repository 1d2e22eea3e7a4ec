/*
 * A selection dialog for the history view: the user picks a warehouse from formMaster's list,
 * either all articles or one ArtikelNr/EAN, single or compressed entries, and a sort order. OK
 * resolves the entered number to an ArtikelNr through formMaster's shared command and opens
 * formHistory modally with these choices. While the form is open, a Symbol barcode reader runs a
 * chain of asynchronous reads and writes each scan into the input box. The reader is started in
 * Load and released in Closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Text.RegularExpressions;
using Symbol.Barcode;

namespace MobileInventurSymbol
{
	public class formHistorySelect: System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.ComboBox comboBoxLager;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbAlleArtikel;
		private System.Windows.Forms.RadioButton rbArtNrEAN;
		private System.Windows.Forms.TextBox tbEingabe;
		private System.Windows.Forms.RadioButton rbSortLagerArtikel;
		private System.Windows.Forms.RadioButton rbSortArtikelLager;
		private System.Windows.Forms.RadioButton rbKompEinzeln;
		private System.Windows.Forms.RadioButton rbKompArtLager;
		private System.Windows.Forms.Panel panelSort;
		private System.Windows.Forms.Panel panelKomp;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.RadioButton rbSortChron;
		private System.Windows.Forms.Button btnInfo;

		/// <summary>
		/// Borrowed from formMaster in Load and reused for every query here; this form never
		/// disposes it.
		/// </summary>
		private System.Data.SqlServerCe.SqlCeCommand			cmd;
		private String									sSQL;
		private SqlCeDataReader							_dr;
		/// <summary>
		/// Created in InitScanReader and disposed and set to null in TermReader, so the null checks
		/// mark whether scanning is active.
		/// </summary>
		private Symbol.Barcode.Reader					_Reader = null;
		private ReaderData								_ReaderData = null;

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

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.comboBoxLager = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.rbAlleArtikel = new System.Windows.Forms.RadioButton();
			this.rbArtNrEAN = new System.Windows.Forms.RadioButton();
			this.tbEingabe = new System.Windows.Forms.TextBox();
			this.rbSortLagerArtikel = new System.Windows.Forms.RadioButton();
			this.rbSortArtikelLager = new System.Windows.Forms.RadioButton();
			this.rbKompEinzeln = new System.Windows.Forms.RadioButton();
			this.rbKompArtLager = new System.Windows.Forms.RadioButton();
			this.panelSort = new System.Windows.Forms.Panel();
			this.rbSortChron = new System.Windows.Forms.RadioButton();
			this.panelKomp = new System.Windows.Forms.Panel();
			this.btnInfo = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnClear = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.panelSort.SuspendLayout();
			this.panelKomp.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxLager
			// 
			this.comboBoxLager.Location = new System.Drawing.Point(47, 3);
			this.comboBoxLager.Name = "comboBoxLager";
			this.comboBoxLager.Size = new System.Drawing.Size(190, 22);
			this.comboBoxLager.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(3, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 20);
			this.label1.Text = "Lager:";
			// 
			// rbAlleArtikel
			// 
			this.rbAlleArtikel.Checked = true;
			this.rbAlleArtikel.Location = new System.Drawing.Point(3, 6);
			this.rbAlleArtikel.Name = "rbAlleArtikel";
			this.rbAlleArtikel.Size = new System.Drawing.Size(100, 20);
			this.rbAlleArtikel.TabIndex = 0;
			this.rbAlleArtikel.Text = "Alle Artikel";
			// 
			// rbArtNrEAN
			// 
			this.rbArtNrEAN.Location = new System.Drawing.Point(3, 28);
			this.rbArtNrEAN.Name = "rbArtNrEAN";
			this.rbArtNrEAN.Size = new System.Drawing.Size(105, 20);
			this.rbArtNrEAN.TabIndex = 1;
			this.rbArtNrEAN.TabStop = false;
			this.rbArtNrEAN.Text = "ArtikelNr/EAN:";
			this.rbArtNrEAN.CheckedChanged += new System.EventHandler(this.rbArtNrEAN_CheckedChanged);
			// 
			// tbEingabe
			// 
			this.tbEingabe.Enabled = false;
			this.tbEingabe.Location = new System.Drawing.Point(114, 28);
			this.tbEingabe.MaxLength = 5;
			this.tbEingabe.Name = "tbEingabe";
			this.tbEingabe.Size = new System.Drawing.Size(117, 21);
			this.tbEingabe.TabIndex = 2;
			this.tbEingabe.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbEingabe_KeyPress);
			// 
			// rbSortLagerArtikel
			// 
			this.rbSortLagerArtikel.Location = new System.Drawing.Point(3, 25);
			this.rbSortLagerArtikel.Name = "rbSortLagerArtikel";
			this.rbSortLagerArtikel.Size = new System.Drawing.Size(213, 20);
			this.rbSortLagerArtikel.TabIndex = 1;
			this.rbSortLagerArtikel.TabStop = false;
			this.rbSortLagerArtikel.Text = "Sortierung nach Lager, ArtikelNr";
			// 
			// rbSortArtikelLager
			// 
			this.rbSortArtikelLager.Location = new System.Drawing.Point(3, 44);
			this.rbSortArtikelLager.Name = "rbSortArtikelLager";
			this.rbSortArtikelLager.Size = new System.Drawing.Size(213, 20);
			this.rbSortArtikelLager.TabIndex = 2;
			this.rbSortArtikelLager.TabStop = false;
			this.rbSortArtikelLager.Text = "Sortierung nach ArtikelNr, Lager";
			// 
			// rbKompEinzeln
			// 
			this.rbKompEinzeln.Checked = true;
			this.rbKompEinzeln.Location = new System.Drawing.Point(3, 6);
			this.rbKompEinzeln.Name = "rbKompEinzeln";
			this.rbKompEinzeln.Size = new System.Drawing.Size(134, 20);
			this.rbKompEinzeln.TabIndex = 0;
			this.rbKompEinzeln.Text = "Einzelne Eingaben";
			this.rbKompEinzeln.CheckedChanged += new System.EventHandler(this.rbKompEinzeln_CheckedChanged);
			// 
			// rbKompArtLager
			// 
			this.rbKompArtLager.Location = new System.Drawing.Point(3, 25);
			this.rbKompArtLager.Name = "rbKompArtLager";
			this.rbKompArtLager.Size = new System.Drawing.Size(224, 20);
			this.rbKompArtLager.TabIndex = 1;
			this.rbKompArtLager.Text = "Komprimiert pro Artikel und Lager";
			// 
			// panelSort
			// 
			this.panelSort.Controls.Add(this.rbSortChron);
			this.panelSort.Controls.Add(this.rbSortLagerArtikel);
			this.panelSort.Controls.Add(this.rbSortArtikelLager);
			this.panelSort.Location = new System.Drawing.Point(3, 151);
			this.panelSort.Name = "panelSort";
			this.panelSort.Size = new System.Drawing.Size(234, 68);
			// 
			// rbSortChron
			// 
			this.rbSortChron.Checked = true;
			this.rbSortChron.Location = new System.Drawing.Point(3, 6);
			this.rbSortChron.Name = "rbSortChron";
			this.rbSortChron.Size = new System.Drawing.Size(213, 20);
			this.rbSortChron.TabIndex = 0;
			this.rbSortChron.TabStop = false;
			this.rbSortChron.Text = "Sortierung chronologisch";
			// 
			// panelKomp
			// 
			this.panelKomp.Controls.Add(this.btnInfo);
			this.panelKomp.Controls.Add(this.rbKompEinzeln);
			this.panelKomp.Controls.Add(this.rbKompArtLager);
			this.panelKomp.Location = new System.Drawing.Point(3, 91);
			this.panelKomp.Name = "panelKomp";
			this.panelKomp.Size = new System.Drawing.Size(234, 54);
			// 
			// btnInfo
			// 
			this.btnInfo.Location = new System.Drawing.Point(209, 4);
			this.btnInfo.Name = "btnInfo";
			this.btnInfo.Size = new System.Drawing.Size(22, 22);
			this.btnInfo.TabIndex = 4;
			this.btnInfo.Text = "i";
			this.btnInfo.Click += new System.EventHandler(this.btnInfo_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnClear);
			this.panel1.Controls.Add(this.tbEingabe);
			this.panel1.Controls.Add(this.rbArtNrEAN);
			this.panel1.Controls.Add(this.rbAlleArtikel);
			this.panel1.Location = new System.Drawing.Point(3, 31);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(234, 54);
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(209, 4);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(22, 22);
			this.btnClear.TabIndex = 3;
			this.btnClear.Text = "C";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.btnOK.Location = new System.Drawing.Point(3, 225);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(234, 40);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// formHistorySelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panelKomp);
			this.Controls.Add(this.panelSort);
			this.Controls.Add(this.comboBoxLager);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "formHistorySelect";
			this.Text = "History anzeigen Auswahl";
			this.Load += new System.EventHandler(this.formHistorySelect_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.formHistorySelect_Closing);
			this.panelSort.ResumeLayout(false);
			this.panelKomp.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components = null;

		public formHistorySelect()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void formHistorySelect_Load(object sender, System.EventArgs e)
		{
			cmd = formMaster.cmd;

			rbAlleArtikel.Checked = true;

			// Index 0 is the "Alle Lager" entry, so master item i lands at index i+1, and
			// btnOK_Click treats index 0 as no warehouse filter.
			comboBoxLager.Items.Insert(0, "Alle Lager");
			for (int i=0; i < formMaster.comboBoxLager.Items.Count; i++) {
				comboBoxLager.Items.Add(formMaster.comboBoxLager.Items[i]);
			}
			comboBoxLager.SelectedIndex = 0;

			InitScanReader();

		}

		#region ScannerFunctions
		private void InitScanReader()
		{
			_Reader = new Symbol.Barcode.Reader();
			_Reader.Actions.Enable();
			// Set the notification event handler once; every read completes through it.
			_Reader.ReadNotify += new EventHandler(MyReader_ReadNotify);
			_ReaderData = new ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
			if (_Reader != null)
			{
				StartRead();
			}
		}

		/// <summary>
		/// Queues one asynchronous read whose result arrives in MyReader_ReadNotify; that handler
		/// calls back here after each successful scan, which keeps the reads chained.
		/// </summary>
		private void StartRead()
		{
			if ((_Reader != null) && (_ReaderData != null))
			{
				// Submit a read.  The read will complete when the trigger is pulled,
				// or the timeout is reached.
				try
				{
					// Submit the asynchronous read...
					_Reader.Actions.Read(_ReaderData);
				}
				catch (Symbol.Exceptions.OperationFailureException ex)
				{
					System.Windows.Forms.MessageBox.Show("StartRead\nOperation Failure\n" + ex.Message + "\nResult = " + (Symbol.Results)ex.Result);
					// This one result code closes the form, and closing runs TermReader through
					// formHistorySelect_Closing.
					if (ex.Result == -1610612701)
					{
						System.Windows.Forms.MessageBox.Show("The application will now exit.");
						Close();
					}

				}
				catch (Symbol.Exceptions.InvalidRequestException ex)
				{
					System.Windows.Forms.MessageBox.Show("StartRead\nInvalid Request\n" + ex.Message);
				}
				catch (Symbol.Exceptions.InvalidIndexerException ex)
				{
					System.Windows.Forms.MessageBox.Show("StartRead\nInvalid Indexer\n" + ex.Message);
				}
			}
		}

		private void MyReader_ReadNotify(Object sender, EventArgs e)
		{
			_ReaderData = _Reader.GetNextReaderData();
			if (_ReaderData.Result == Results.SUCCESS)
			{
				// A scan outside ArtikelNr/EAN mode is discarded, but the next read is still
				// queued.
				if (rbArtNrEAN.Checked) {
					tbEingabe.Text = _ReaderData.Text;
					tbEingabe.Focus();
				}
				StartRead();
			}
			else
			{
				// No new read is queued after a failure, so scanning stops while this form stays
				// open.
				string strMessage = "Read Failed\n" + "Result = " + _ReaderData.Result.ToString();
				System.Windows.Forms.MessageBox.Show(strMessage, "ReadNotify");
			}
		}
		#endregion //ScannerFunctions

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			tbEingabe.Text = String.Empty;
			if (rbArtNrEAN.Checked) tbEingabe.Focus();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string sLagerNr = String.Empty;
			long lArtikelNr = 0;
			// The first two characters of the selected item's text are used as LagerNr; an item
			// shorter than two characters would throw here.
			if (comboBoxLager.SelectedIndex > 0) sLagerNr = comboBoxLager.SelectedItem.ToString().Substring(0, 2);
			if (rbArtNrEAN.Checked)
			{
				try 
				{
					// Empty input and any value that parses to zero, such as "000", are rejected;
					// text that fails to parse shows the exception message and stops.
					if (tbEingabe.Text == String.Empty || double.Parse(tbEingabe.Text) == 0) 
					{
						MessageBox.Show("Bitte ArtikelNr oder EAN Code angeben!");
						tbEingabe.Focus();
						tbEingabe.SelectAll();
						return;
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
					return;
				}
				string sEAN = tbEingabe.Text.Replace("'", "''");
				// Up to five characters are compared as a number against ArtikelNr, with the text
				// inserted unquoted; the KeyPress filter allows only digits. MaxLength limits
				// typing to five characters, but a scan sets Text directly, so longer codes come
				// from the scanner and are matched against all five EAN columns.
				if (tbEingabe.Text.Length <= 5)
					sSQL = "SELECT ArtikelNr FROM Artikel WHERE ArtikelNr = " + tbEingabe.Text;
				else
					sSQL = @"SELECT ArtikelNr FROM Artikel WHERE (EAN_1 = '" + sEAN  + 
						"' OR EAN_2 = '" + sEAN + 
						"' OR EAN_3 = '" + sEAN + 
						"' OR EAN_4 = '" + sEAN + 
						"' OR EAN_5 = '" + sEAN + 
						@"')";
				// Appended after the closing parenthesis, so the warehouse condition applies to
				// every EAN alternative as well as to the ArtikelNr comparison.
				if (sLagerNr != String.Empty) sSQL += " AND LagerNr = '" + sLagerNr.Replace("'", "''") + "'";
				try 
				{
					cmd.CommandText = sSQL;
					_dr = cmd.ExecuteReader();
					// No row shows a message and keeps the form open; else the article number found is
					// passed on, also for an EAN.
					if (_dr.Read() == false) 
					{
						if (sLagerNr == String.Empty) MessageBox.Show("Artikel nicht vorhanden!"); 
						else MessageBox.Show("Artikel in Lager " + sLagerNr + " nicht vorhanden!");
						_dr.Close();
						return;
					}
					// Only the first matching row is used, even when several articles share the
					// code.
					lArtikelNr = Convert.ToInt64(_dr[0]);
					_dr.Close();
				}
				catch (SqlCeException se) 
				{
					MessageBox.Show(se.Message);
					return;
				}
				catch (Exception ex) 
				{
					MessageBox.Show(ex.Message);
					return;
				}
			}
			// The codes passed on are iKomp 1 for single entries and 2 for compressed. For iSort,
			// 1 means chronological, 2 means Lager then ArtikelNr, and 3 means ArtikelNr then
			// Lager. With no filter, sLagerNr stays empty and lArtikelNr stays 0.
			int iKomp = 1;
			if (rbKompArtLager.Checked) iKomp = 2;
			int iSort = 1;
			if (rbSortLagerArtikel.Checked) iSort = 2;
			if (rbSortArtikelLager.Checked) iSort = 3;

			formHistory frm = new formHistory(sLagerNr, lArtikelNr, iKomp, iSort); 
			frm.ShowDialog();
		}

		private void tbEingabe_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Lets only digit characters and backspace (code 8) through; every other key is marked
			// handled and dropped.
			if (Regex.IsMatch(e.KeyChar.ToString(),@"^[0-9]") == false)
				if (e.KeyChar != 8) e.Handled = true;
		}

		/// <summary>
		/// Clearing the box when the mode is left keeps an old number from being used later.
		/// </summary>
		private void rbArtNrEAN_CheckedChanged(object sender, System.EventArgs e)
		{
			if (((RadioButton)sender).Checked) 
			{
				tbEingabe.Enabled = true;
				tbEingabe.Focus();
			}
			else 
			{
				tbEingabe.Text = String.Empty;
				tbEingabe.Enabled = false;
			}
		}

		/// <summary>
		/// Chronological order is offered only for single entries. On a switch to compressed, a
		/// chronological choice is moved to Lager/ArtikelNr, so an enabled sort option stays
		/// selected.
		/// </summary>
		private void rbKompEinzeln_CheckedChanged(object sender, System.EventArgs e)
		{
			if (((RadioButton)sender).Checked) 
			{
				rbSortChron.Enabled = true;
			}
			else 
			{
				if (rbSortChron.Checked) rbSortLagerArtikel.Checked = true;
				rbSortChron.Enabled = false;
			}
		}

		/// <summary>
		/// Releases the scanner so that its pending read ends with the form.
		/// </summary>
		private void formHistorySelect_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TermReader();
		}

		#region ScannerFunctions
		/// <summary>
		/// Destroys used SDK resources.
		/// </summary>
		private void TermReader()
		{
			// Disables the reader before disposing it, so asynchronous reads end first. Errors are
			// only shown, and both fields are set to null anyway, so a second call does nothing.
			if (_Reader != null)
			{
				try
				{
					//End all asynchronous activity.
					_Reader.Actions.Disable();
					//Destroy object before exiting.
					_Reader.Dispose();
				}
				catch (Symbol.Exceptions.OperationFailureException ex)
				{
					System.Windows.Forms.MessageBox.Show("TermReader\nOperation Failure\n" + ex.Message + "\nResult = " + (Symbol.Results)ex.Result);
				}
				catch (Symbol.Exceptions.InvalidRequestException ex)
				{
					System.Windows.Forms.MessageBox.Show("TermReader\nInvalid Request\n" + ex.Message);
				}
				catch (Symbol.Exceptions.InvalidIndexerException ex)
				{
					System.Windows.Forms.MessageBox.Show("TermReader\nInvalid Indexer\n" + ex.Message);
				}
			}
			_Reader = null;
			if (_ReaderData != null)
			{
				try
				{
					_ReaderData.Dispose();
				}
				catch (Symbol.Exceptions.OperationFailureException ex)
				{
					System.Windows.Forms.MessageBox.Show("TermReader\nOperation Failure\n" + ex.Message + "\nResult = " + (Symbol.Results)ex.Result);
				}
				catch (Symbol.Exceptions.InvalidRequestException ex)
				{
					System.Windows.Forms.MessageBox.Show("TermReader\nInvalid Request\n" + ex.Message);
				}
				catch (Symbol.Exceptions.InvalidIndexerException ex)
				{
					System.Windows.Forms.MessageBox.Show("TermReader\nInvalid Indexer\n" + ex.Message);
				}
			}
			_ReaderData = null;
		}
		#endregion //ScannerFunctions

		/// <summary>
		/// Explains the difference between the two modes in panelKomp.
		/// </summary>
		private void btnInfo_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Einzelne Eingaben: Korrektur und Löschen möglich" + 
				"\n\nKomprimiert pro Artikel und Lager: Nur Löschen möglich", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		}
	}
}
