/*
 * Holds four string values as a plain data object. Each property just returns or stores its
 * private field, so values are kept exactly as given and start as null.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultSSR
	{
		private string _signatureSTA;

		private string _testQual;

		private string _numAdmin;

		/// <summary>
		/// Stored as text, so no numeric range or format is enforced on it here.
		/// </summary>
		private string _numSemaine;

		public string SignatureSTA
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _signatureSTA;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_signatureSTA = value;
			}
		}

		public string TestQual
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _testQual;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_testQual = value;
			}
		}

		public string NumAdmin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numAdmin;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numAdmin = value;
			}
		}

		public string NumSemaine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSemaine;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSemaine = value;
			}
		}
	}
}
