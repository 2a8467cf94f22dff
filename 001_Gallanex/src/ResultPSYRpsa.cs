/*
 * Holds five string values as a plain data object and shares the SignatureSTA, TestQual,
 * NumAdminSejour and Ipp names with other result classes here. Each property only reads or writes
 * its private field. Nothing checks or converts the text, and every field starts as null.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultPSYRpsa
	{
		private string _signatureSTA;

		private string _testQual;

		private string _numSejour;

		private string _numAdminSejour;

		private string _ipp;

		public string SignatureSTA
		{
			// NoInlining stops the JIT from inlining the accessor; all ten accessors here carry
			// it.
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

		public string NumSejour
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSejour;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSejour = value;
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

		public string Ipp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ipp;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ipp = value;
			}
		}
	}
}
