/*
 * Splits an amount given in KlEinheiten into three numbers: whole groups of EinhProGeb by Inhalt
 * by FaktorEinheiten units, then whole Inhalt by FaktorEinheiten units of what is left, then the
 * remainder divided by FaktorOffene.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace MobileInventurSymbol
{
	class clsHelper
	{
		public clsHelper()
		{
		}

		public static double[] KlEinhUmrechnenInGebEinhOffene(double KlEinheiten, double Inhalt, int EinhProGeb, int FaktorEinheiten, int FaktorOffene)
		{
			double[] rValue = new double[3];

			double dGebEinheiten = 0;
			double dInhEinheiten = 0;

			if (EinhProGeb > 0) 
			{
				// For example, 253 with Inhalt 10, EinhProGeb 6 and both factors 1 gives {4, 1,
				// 3}. When EinhProGeb is 0 or less, element 0 stays 0 and everything goes into the
				// two later parts.
				rValue[0] = Math.Floor(KlEinheiten / FaktorEinheiten / Inhalt / EinhProGeb);
				dGebEinheiten = Math.Round(rValue[0] * EinhProGeb * Inhalt * FaktorEinheiten, 0);
			}
			rValue[1] = Math.Floor((KlEinheiten - dGebEinheiten) / FaktorEinheiten / Inhalt);
			dInhEinheiten = Math.Round(rValue[1] * Inhalt * FaktorEinheiten, 0);
			rValue[2] = Math.Round((KlEinheiten - dGebEinheiten - dInhEinheiten) / FaktorOffene, 3);

			return rValue;
		}
	}
}
