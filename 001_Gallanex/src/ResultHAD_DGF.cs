/*
 * Holds six string values as a plain data object. Each private field is read and written only
 * through its matching public property, with no checks, conversion or shared state. Every field
 * starts as null until a caller sets it, and the object does nothing else with the values.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultHAD_DGF
	{
		private string _signatureSTA;

		private string _testQual;

		private string _numSejourHAD;

		private string _numSequentielSejour;

		private string _numSequenceNormalise;

		private string _numSousSequenceNormalise;

		public string SignatureSTA
		{
			// NoInlining keeps the JIT from inlining the accessor, so each get and set stays a
			// real method call; the same attribute is on all twelve accessors.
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

		public string NumSejourHAD
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSejourHAD;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSejourHAD = value;
			}
		}

		public string NumSequentielSejour
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSequentielSejour;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSequentielSejour = value;
			}
		}

		public string NumSequenceNormalise
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSequenceNormalise;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSequenceNormalise = value;
			}
		}

		public string NumSousSequenceNormalise
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSousSequenceNormalise;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSousSequenceNormalise = value;
			}
		}
	}
}
