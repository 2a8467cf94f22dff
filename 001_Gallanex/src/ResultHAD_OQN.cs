/*
 * Holds eight string values as a plain data object. It shares SignatureSTA, TestQual,
 * NumSequenceNormalise and NumSousSequenceNormalise with ResultHAD_DGF. In place of that class's
 * two sejour numbers, it carries four of its own: NumEntree, NumFacture, NumSequentielEntree and
 * NumSequentielFacture. Each property just returns or stores its private field, so values are
 * neither checked nor converted, and each starts as null.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultHAD_OQN
	{
		private string _signatureSTA;

		private string _testQual;

		/// <summary>
		/// This field and the three after it have no counterpart in ResultHAD_DGF.
		/// </summary>
		private string _numEntree;

		private string _numFacture;

		private string _numSequentielEntree;

		private string _numSequentielFacture;

		private string _numSequenceNormalise;

		private string _numSousSequenceNormalise;

		public string SignatureSTA
		{
			// NoInlining keeps the JIT from inlining this accessor; each of the sixteen accessors
			// in this class has the same attribute.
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

		public string NumEntree
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numEntree;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numEntree = value;
			}
		}

		public string NumFacture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numFacture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numFacture = value;
			}
		}

		public string NumSequentielEntree
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSequentielEntree;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSequentielEntree = value;
			}
		}

		public string NumSequentielFacture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numSequentielFacture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numSequentielFacture = value;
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
