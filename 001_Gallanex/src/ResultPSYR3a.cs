/*
 * Holds eight string values as a plain data object. Each property only returns or stores its
 * private field, and nothing validates or converts them. Every field is null until set and keeps
 * whatever text it is given.
 */
using System.Runtime.CompilerServices;

namespace Gallanex
{
	public class ResultPSYR3a
	{
		private string _signatureSTA;

		private string _numOrdre;

		private string _testQual;

		private string _modeLegalSoins;

		/// <summary>
		/// Kept as a string rather than a DateTime, so no parsing happens here and any format, or
		/// no date at all, is accepted as given.
		/// </summary>
		private string _dateActe;

		private string _natureActe;

		private string _lieuActe;

		/// <summary>
		/// Ipp also appears on ResultPSYRpsa, with the same plain get and set.
		/// </summary>
		private string _ipp;

		public string SignatureSTA
		{
			// NoInlining keeps the JIT from inlining this accessor; every one of the sixteen
			// accessors in the class carries the attribute.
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

		public string NumOrdre
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _numOrdre;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_numOrdre = value;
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

		public string ModeLegalSoins
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _modeLegalSoins;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_modeLegalSoins = value;
			}
		}

		public string DateActe
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _dateActe;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_dateActe = value;
			}
		}

		public string NatureActe
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _natureActe;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_natureActe = value;
			}
		}

		public string LieuActe
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _lieuActe;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_lieuActe = value;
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
