/*
 * Imports a delimited valuation file into the VALOHAD table, tagging every row with the finess
 * passed in, all inside one database transaction. The table is checked and created first. The
 * header line is skipped, and the open reader is then handed repeatedly to
 * InsertionParFichierParFormatParFiness, which consumes the data lines using a two-field format.
 * Any failure rolls back and is rethrown as a GallanexException, and the reader is always closed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Gallanex.COMMON;
using Gallanex.DOMAINE;
using Gallanex.IDOMAINE;
using Gallanex.Properties;

namespace Gallanex.SERVICE
{
    public class ValoSrvHAD
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enregistrer(string fileName, string finess)
        {
            StreamReader _myReader = null;
            string _sLigne = string.Empty;

            try
            {
                // A missing file is ignored silently, with no transaction started.
                if (File.Exists(fileName))
                {
                    // This runs before the transaction starts, so a table created here stays even
                    // if the import is rolled back.
                    VerifierTable();

                    Etat.BaseEtab.DemarrerTransaction();

                    // The file is read with the system's default ANSI code page, not UTF-8.
                    _myReader = new StreamReader(fileName, Encoding.Default);
                    // The first line is discarded as a header. A file with only a header inserts
                    // nothing and still commits.
                    _myReader.ReadLine();

                    // The insert method reads from the same reader, so the loop ends once that
                    // method has consumed the stream. The format is rebuilt on each pass.
                    while (!_myReader.EndOfStream)
                    {
                        Format fVAlo = new Format();
                        fVAlo.ChampFormat.Add(new ChampFormat("FINESS", 0, 33));
                        fVAlo.ChampFormat.Add(new ChampFormat("VALO", 2, 0));

                        if (!Etat.BaseEtab.InsertionParFichierParFormatParFiness("VALOHAD", finess, _myReader, fVAlo))
                            throw new Exception(string.Format(Resources.ERREUR_INSERTION_TABLE, "VALOHAD"));
                    }

                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception ex)
            {
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(ex,Resources.ERREUR_INSERTION_BASE);
            }
            finally
            {
                if (_myReader != null)
                    _myReader.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerifierTable()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist("VALOHAD"))
                    if (!Etat.BaseEtab.CreationNouvelleTable("VALOHAD"))
                        throw new Exception(string.Format(Resources.ERR_CREATION_TABLE, "VALOHAD"));
            }
            catch (Exception ex)
            {
                throw new GallanexException(ex, new StackFrame().GetMethod().Name);
            }
        }
    }
}
