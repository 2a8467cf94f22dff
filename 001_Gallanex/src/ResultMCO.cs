/*
 * Holds five string values as a plain data object. Each property only reads or writes its private
 * field, with no checks, so null, empty or any other text passes through unchanged, and fields
 * start as null.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultMCO
	{
		private string _signatureSTA;

		private string _testQual;

		private string _numIndexRSA;

		private string _numAdminSejour;

		private string _numRSS;

		public string SignatureSTA
		{
			// NoInlining stops the JIT from inlining the accessor; all ten accessors here carry
			// it, keeping each get and set a separate call.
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

		public string NumIndexRSA
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numIndexRSA;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numIndexRSA = value;
			}
		}

		public string NumAdminSejour
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numAdminSejour;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numAdminSejour = value;
			}
		}

		public string NumRSS
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numRSS;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numRSS = value;
			}
		}
	}
}
