/*
 * Holds seven string values as a plain data object: the same six properties as ResultHAD_DGF plus
 * NumAdminSejour. Each property only returns or stores its private field. Nothing validates, trims
 * or converts the text, and any value, including null or an empty string, is kept as given.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultHAD_DGF_HPP
	{
		private string _signatureSTA;

		private string _testQual;

		private string _numSejourHAD;

		private string _numSequentielSejour;

		private string _numSequenceNormalise;

		private string _numSousSequenceNormalise;

		/// <summary>
		/// This is the only field the class has beyond the six it shares with ResultHAD_DGF, and it
		/// starts as null like the others.
		/// </summary>
		private string _numAdminSejour;

		public string SignatureSTA
		{
			// NoInlining stops the JIT from inlining this accessor; all fourteen get and set
			// accessors carry it.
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
	}
}
