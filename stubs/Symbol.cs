// Stand-in for the handheld's scanner SDK (Symbol, Symbol.Barcode, Symbol.Exceptions), a device:
// each line on the program's standard input is one pull of the trigger with that label.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Symbol
{
	public enum Results { SUCCESS = 0 }
}

namespace Symbol.Exceptions
{
	public class OperationFailureException : Exception { public int Result = 0; }
	public class InvalidRequestException : Exception { }
	public class InvalidIndexerException : Exception { }
}

namespace Symbol.Barcode
{
	public enum Results { SUCCESS = 0 }
	public enum ReaderDataTypes { Text }
	public enum ReaderDataLengths { MaximumLabel }

	public class ReaderData : IDisposable
	{
		public Results Result;
		public string Text;

		public ReaderData(ReaderDataTypes type, ReaderDataLengths length) { }

		public void Dispose() { }
	}

	public class ReaderActions
	{
		private Reader _Reader;

		internal ReaderActions(Reader reader) { _Reader = reader; }

		public void Enable() { }

		public void Read(ReaderData data) { _Reader.Read(data); }

		public void Disable() { _Reader.Disable(); }
	}

	public class Reader : IDisposable
	{
		// One background thread reads standard input for all readers; it takes a line only while
		// a read is outstanding and completes that read on the thread that made its reader.
		private static readonly object _Lock = new object();
		private static Thread _Thread;
		private static Reader _Waiting;

		private Control _Owner = new Control();
		private ReaderData _Pending, _Done;
		public readonly ReaderActions Actions;
		public event EventHandler ReadNotify;

		public Reader()
		{
			_Owner.CreateControl();
			Actions = new ReaderActions(this);
		}

		internal void Read(ReaderData data)
		{
			lock (_Lock)
			{
				_Pending = data;
				_Waiting = this;
				if (_Thread == null)
				{
					_Thread = new Thread(ReadLines);
					_Thread.IsBackground = true;
					_Thread.Start();
				}
				Monitor.PulseAll(_Lock);
			}
		}

		internal void Disable()
		{
			lock (_Lock) if (_Waiting == this) _Waiting = null;
		}

		private static void ReadLines()
		{
			while (true)
			{
				lock (_Lock) while (_Waiting == null) Monitor.Wait(_Lock);
				string sLabel = Console.In.ReadLine();
				lock (_Lock)
				{
					if (sLabel == null)
					{
						_Thread = null;
						return;
					}
					while (_Waiting == null) Monitor.Wait(_Lock);
					Reader reader = _Waiting;
					_Waiting = null;
					reader._Owner.BeginInvoke(new MethodInvoker(delegate { reader.Complete(sLabel); }));
				}
			}
		}

		private void Complete(string sLabel)
		{
			_Pending.Text = sLabel;
			_Pending.Result = Results.SUCCESS;
			_Done = _Pending;
			// As on the device, an error in the handler reaches the message loop (BeginInvoke alone
			// would keep it).
			try { if (ReadNotify != null) ReadNotify(this, EventArgs.Empty); }
			catch (Exception ex) { Application.OnThreadException(ex); }
		}

		public ReaderData GetNextReaderData()
		{
			ReaderData data = _Done;
			_Done = null;
			return data;
		}

		public void Dispose()
		{
			Disable();
			_Owner.Dispose();
		}
	}
}
