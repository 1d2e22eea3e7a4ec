/*
 * Starts the application with formMaster as its main form on a multithreaded-apartment thread.
 */
using System;
using System.Windows.Forms;

namespace MobileInventurSymbol
{
	internal static class Program
	{
		/// <summary>
		/// Main Program
		/// </summary> 
		[MTAThread]
		static void Main()
		{
			System.Windows.Forms.Application.Run(new formMaster());
		}
	}
}
