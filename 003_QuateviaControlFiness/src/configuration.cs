/*
 * Declares Champ, seven categories numbered 0 to 6, and NomColonne, fifteen columns numbered 0 to
 * 14.
 */
using System.Runtime.CompilerServices;
namespace Quatevia.ControlFiness
{
	public enum Champ
	{
		Acute = 0,
		Rehabilitation = 1,
		HomeCare = 2,
		Psychiatry = 3,
		AcuteAce = 4,
		mco_smur = 5,
		Emergency = 6,
	}
	public enum NomColonne
	{
		finessPmsi = 0,
		noFinessJur = 1,
		noFinessEta = 2,
		CorporateName = 3,
		/// <summary>
		/// Each value here is the same-named Champ value plus four, e.g. Psychiatry 3 becomes 7.
		/// </summary>
		Acute = 4,
		Rehabilitation = 5,
		HomeCare = 6,
		Psychiatry = 7,
		AcuteAce = 8,
		mco_smur = 9,
		Emergency = 10,
		idRes = 11,
		niveau = 12,
		annee = 13,
		type_etab = 14,
	}
}
