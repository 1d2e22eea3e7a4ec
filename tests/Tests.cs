/*
 * Runs the real program against a freshly built database in each test and drives it as a user
 * would. Steps are posted one per timer tick to the topmost form, private controls are reached by
 * reflection, and scanner labels are fed through standard input. Checks read the list rows as
 * space-joined text, so expected strings give store, article, name, packs, units, open and, for
 * single rows, the date.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using MobileInventurSymbol;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time because each replaces Console.In, recreates the same database file and
/// runs the application's message loop.
/// </summary>
public class Tests
{
	// The trigger: each label added is one line on standard input.
	class Scans : TextReader
	{
		public BlockingCollection<string> Labels = new BlockingCollection<string>();
		/// <summary>
		/// Blocks until a label is added; once adding is complete and the queue is empty it returns
		/// null, which ends the scanner stub's reading thread.
		/// </summary>
		public override string ReadLine() { string sLabel; Labels.TryTake(out sLabel, -1); return sLabel; }
	}

	Scans scans = new Scans();

	// Makes a new database from the script, starts the program through Program.Main and runs the
	// steps one a timer tick on its UI thread; then closes the topmost window a tick until none is left.
	// A failed step or an error left to the message loop fails the test.
	void Start(params Action[] steps)
	{
		// Uses the same path formula as formMaster_Load, so the program opens the file built here.
		string sDatei = Path.Combine(Path.GetDirectoryName(new Uri(typeof(formMaster).Assembly.CodeBase).LocalPath), "Inventur.sdf");
		File.Delete(sDatei);
		SqlCeConnection conn = new SqlCeConnection("Data Source=" + sDatei);
		conn.Open();
		SqlCeCommand cmd = conn.CreateCommand();
		// Inventur.sql beside the database is run as one script.
		cmd.CommandText = File.ReadAllText(Path.ChangeExtension(sDatei, "sql"));
		cmd.ExecuteNonQuery();
		conn.Close();
		Console.SetIn(scans);
		Exception error = null;
		int i = 0;
		// A Windows Forms timer created on this thread, so its ticks run inside the message loop
		// that Main starts here.
		Timer timer = new Timer();
		timer.Interval = 200;
		timer.Tick += delegate
		{
			// Ticks before Main shows its first form do nothing.
			if (Application.OpenForms.Count == 0) return;
			Form top = Top();
			// Once the steps are used up, each tick closes the topmost form until Application.Run
			// returns.
			Action step = (i < steps.Length) ? steps[i++] : top.Close;
			// BeginInvoke runs the step after the tick returns, so a step that opens a modal
			// dialog blocks in that dialog's loop while ticks go on; a failure keeps the first
			// error and skips the remaining steps.
			top.BeginInvoke((MethodInvoker)delegate { try { step(); } catch (Exception ex) { error = error ?? ex; i = steps.Length; } });
		};
		System.Threading.ThreadExceptionEventHandler onError = (sender, e) => error = error ?? e.Exception;
		Application.ThreadException += onError;
		timer.Start();
		// Program.Main is non-public and static; Invoke returns only when the application has
		// exited.
		typeof(formMaster).Assembly.GetType("MobileInventurSymbol.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		timer.Dispose();
		Application.ThreadException -= onError;
		scans.Labels.CompleteAdding();
		// Rethrown on the test thread so xUnit reports the failure.
		if (error != null) throw error;
	}

	static Form Top() { return Application.OpenForms[Application.OpenForms.Count - 1]; }

	/// <summary>
	/// Reads a private instance field by name from whichever form is topmost at that moment.
	/// </summary>
	static T Get<T>(string sName) { return (T)Top().GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Top()); }

	static void OpenHistory() { Get<MenuItem>("menuItemHistory").PerformClick(); }

	// Sets formHistorySelect as a user would and presses OK; sEingabe null means "Alle Artikel".
	static void Select(int iLager, string sEingabe, string sKomp, string sSort)
	{
		// Index 0 of the selection form's box is "Alle Lager", so 1 picks store 01 and 2 picks
		// store 02.
		Get<ComboBox>("comboBoxLager").SelectedIndex = iLager;
		if (sEingabe != null)
		{
			Get<RadioButton>("rbArtNrEAN").Checked = true;
			Get<TextBox>("tbEingabe").Text = sEingabe;
		}
		Get<RadioButton>(sKomp).Checked = true;
		Get<RadioButton>(sSort).Checked = true;
		Get<Button>("btnOK").PerformClick();
	}

	static string[] Rows()
	{
		// TrimEnd drops the space left by the empty date column of compressed rows.
		return Get<ListView>("listView1").Items.Cast<ListViewItem>()
			.Select(item => String.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)).TrimEnd()).ToArray();
	}

	// Reads and closes the open MessageBox.
	static string Message()
	{
		Form box = Top();
		// The message box is itself a form here; its text is read from its private field
		// msgbox_text.
		string sText = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		box.Close();
		return sText;
	}

	static void Click(string sButton) { Get<Button>(sButton).PerformClick(); }

	[Fact]
	public void StartShowsStoresAndHistoryOffersThem()
	{
		Start(
			() => Assert.Equal(new object[] { "01 Zentrallager", "02 Filiale" }, formMaster.comboBoxLager.Items.Cast<object>()),
			OpenHistory,
			() => Assert.Equal(new object[] { "Alle Lager", "01 Zentrallager", "02 Filiale" }, Get<ComboBox>("comboBoxLager").Items.Cast<object>()));
	}

	[Fact]
	public void ArticleNumberListsItsSingleEntriesChronologically()
	{
		Start(OpenHistory,
			() => Select(0, "1001", "rbKompEinzeln", "rbSortChron"),
			() => Assert.Equal(new[] {
				"01 1001 Mineralwasser 6x1l 4 1 3 01.12.26 08:15",
				"02 1001 Mineralwasser 6x1l 1 0 0 01.12.26 09:30",
				"01 1001 Mineralwasser 6x1l 0 1 7 02.12.26 11:45" }, Rows()));
	}

	[Fact]
	public void EanInAStoreListsThatArticle()
	{
		Start(OpenHistory,
			() => Select(1, "4000000000031", "rbKompEinzeln", "rbSortChron"),
			() => { Assert.Equal(new[] { "01 1002 Kaffee 500g 1 0 250 02.12.26 10:00" }, Rows()); Top().Close(); },
			// Leading zeros stay part of the EAN.
			() => Select(0, "0012345678905", "rbKompEinzeln", "rbSortChron"),
			() => Assert.Equal(new[] { "01 1002 Kaffee 500g 1 0 250 02.12.26 10:00" }, Rows()));
	}

	[Fact]
	public void CompressedSumsPerArticleAndStoreSortedByArticle()
	{
		Start(OpenHistory,
			() => Select(0, null, "rbKompArtLager", "rbSortArtikelLager"),
			() => Assert.Equal(new[] {
				"01 1001 Mineralwasser 6x1l 4 3 0",
				"02 1001 Mineralwasser 6x1l 1 0 0",
				"01 1002 Kaffee 500g 1 0 250",
				"02 2001 Apfelsaft 12x0,7l 1 1 0" }, Rows()));
	}

	[Fact]
	public void MissingOrUnknownArticleShowsMessageAndOpensNothing()
	{
		Start(OpenHistory,
			() => Select(0, "", "rbKompEinzeln", "rbSortChron"),
			() => Assert.Equal("Bitte ArtikelNr oder EAN Code angeben!", Message()),
			() => Select(0, "9999", "rbKompEinzeln", "rbSortChron"),
			() => Assert.Equal("Artikel nicht vorhanden!", Message()),
			() => Select(1, "2001", "rbKompEinzeln", "rbSortChron"),
			() => Assert.Equal("Artikel in Lager 01 nicht vorhanden!", Message()),
			() => Assert.IsType<formHistorySelect>(Top()));
	}

	[Fact]
	public void HelperSplitsIntoPacksUnitsAndOpen()
	{
		Assert.Equal(new double[] { 4, 1, 3 }, clsHelper.KlEinhUmrechnenInGebEinhOffene(253, 10, 6, 1, 1));
		Assert.Equal(new double[] { 0, 25, 3 }, clsHelper.KlEinhUmrechnenInGebEinhOffene(253, 10, 0, 1, 1));
	}

	[Fact]
	public void CorrectionChangesTheSelectedEntry()
	{
		Start(OpenHistory,
			() => Select(1, "1001", "rbKompEinzeln", "rbSortChron"),
			() =>
			{
				// In store 01, article 1001, the first chronological entry is set to 100 smallest
				// units.
				Get<ListView>("listView1").Items[0].Selected = true;
				Get<TextBox>("tbKlEinheiten").Text = "100";
				Click("btnKorrektur");
				Assert.Equal(new[] { "01 1001 Mineralwasser 6x1l 1 4 0 01.12.26 08:15", "01 1001 Mineralwasser 6x1l 0 1 7 02.12.26 11:45" }, Rows());
			});
	}

	[Fact]
	public void DeletionRemovesTheEntryOrAllOfTheArticleInTheStore()
	{
		Start(OpenHistory,
			() => Select(1, null, "rbKompEinzeln", "rbSortChron"),
			() =>
			{
				Get<ListView>("listView1").Items[0].Selected = true;
				Click("btnLoeschen");
				Assert.Equal(new[] { "01 1002 Kaffee 500g 1 0 250 02.12.26 10:00", "01 1001 Mineralwasser 6x1l 0 1 7 02.12.26 11:45" }, Rows());
			});
		// A second Start rebuilds the database, so the first deletion is undone.
		Start(OpenHistory,
			() => Select(0, null, "rbKompArtLager", "rbSortLagerArtikel"),
			() =>
			{
				Assert.False(Get<Button>("btnKorrektur").Enabled);
				Get<ListView>("listView1").Items[0].Selected = true;
				// Ordered by store then article, the first compressed row is article 1001 in store
				// 01, and deleting it removes all of its entries.
				Click("btnLoeschen");
				Assert.Equal(new[] { "01 1002 Kaffee 500g 1 0 250", "02 1001 Mineralwasser 6x1l 1 0 0", "02 2001 Apfelsaft 12x0,7l 1 1 0" }, Rows());
			});
	}

	[Fact]
	public void CorrectionWithoutRowOrNumberChangesNothing()
	{
		Start(OpenHistory,
			() => Select(2, null, "rbKompEinzeln", "rbSortChron"),
			() => Click("btnKorrektur"),
			() => Assert.Equal("Bitte Menge in Kleinsteinheiten angeben!", Message()),
			() => { Get<TextBox>("tbKlEinheiten").Text = "5"; Click("btnLoeschen"); },
			() => Assert.Equal("Bitte einen Eintrag auswählen!", Message()),
			() => { Get<ListView>("listView1").Items[0].Selected = true; Get<TextBox>("tbKlEinheiten").Text = "viel"; Click("btnKorrektur"); },
			() => Assert.Equal("Bitte Menge in Kleinsteinheiten angeben!", Message()),
			() => Assert.Equal(new[] { "02 1001 Mineralwasser 6x1l 1 0 0 01.12.26 09:30", "02 2001 Apfelsaft 12x0,7l 1 1 0 03.12.26 14:20" }, Rows()));
	}

	[Fact]
	public void TwoScansInARowFillTheArticleField()
	{
		Start(OpenHistory,
			() => { Get<RadioButton>("rbArtNrEAN").Checked = true; scans.Labels.Add("1002"); },
			() => { Assert.Equal("1002", Get<TextBox>("tbEingabe").Text); scans.Labels.Add("4000000000017"); },
			() => { Assert.Equal("4000000000017", Get<TextBox>("tbEingabe").Text); Click("btnOK"); },
			() => Assert.Equal(3, Rows().Length));
	}

	[Fact]
	public void ScanWithAllArticlesIsDroppedAndTheNextOneStillRead()
	{
		Start(OpenHistory,
			() => scans.Labels.Add("1002"),
			() => { Assert.Equal("", Get<TextBox>("tbEingabe").Text); Get<RadioButton>("rbArtNrEAN").Checked = true; scans.Labels.Add("2001"); },
			() => Assert.Equal("2001", Get<TextBox>("tbEingabe").Text));
	}
}
