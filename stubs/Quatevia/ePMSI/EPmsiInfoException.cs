// Stand-in for Quatevia.ePMSI.ePmsiInfo.EPmsiInfoException (the maker's e-PMSI client library is not
// available): the error of an archive search, with its code.
using System;

namespace Quatevia.ePMSI.ePmsiInfo
{
    public class EPmsiInfoException : Exception
    {
        public enum CodErreur { DossierSauvegardeInexistant, ArchiveIntrouvable, ArchiveInvalide, SignatureInvalide }

        public CodErreur CodeErreur { get; private set; }

        public EPmsiInfoException(CodErreur code, string message)
            : base(message)
        {
            CodeErreur = code;
        }
    }
}
