/*
 * Runs SQL text against a single SQLite connection: table checks and DDL, plain statements, scalar
 * and row selections, and bulk inserts from lists or from text files read line by line. Most
 * statement methods follow the same path. VerificationBaseOuverte checks the connection,
 * GenerationCommandeBase puts a new command in the shared _cmd field, and DonnerParameterSQLite
 * adds the parameters. The statement then runs and _cmd is disposed in finally. A static
 * transaction is shared by every instance: DemarrerTransaction sets it, and ValiderTransaction or
 * AnnulerTransaction clears it. While it is set, commands come from its connection, and the file
 * and list inserts join it instead of opening their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

using Gallanex.COMMON;
using Gallanex.IDOMAINE;

using Newtonsoft.Json;
using Gallanex.BLL;

namespace Gallanex.DAL
{
    /// <summary>
    /// Keeps a connection, a command and a reader per instance. The constructor opens the
    /// connection, and only FermetureBase, SuppressionBase and AnnulerTransaction close it again.
    /// </summary>
    public class GestionBase
    {
        #region PUBLIC

        /// <summary>
        /// Opened by the constructor through OuvertureBase. It stays null or closed if opening
        /// failed, and VerificationBaseOuverte then turns that state into an exception on the next
        /// statement.
        /// </summary>
        public SQLiteConnection _connexion;
        /// <summary>
        /// Each statement method assigns a new command here and disposes it in its finally block,
        /// so parameters never carry over from one call to the next. A reference kept after a call
        /// points to a disposed command.
        /// </summary>
        public SQLiteCommand _cmd;
        /// <summary>
        /// Only Selection assigns this reader. FermetureBase, ExecuterRequeteScalar and
        /// SelectionScalar close it if it is still set.
        /// </summary>
        public SQLiteDataReader _datareader;

        #endregion PUBLIC

        #region PRIVATE

        /// <summary>
        /// Static, so it is shared by all GestionBase instances in the process. While it is set,
        /// GenerationCommandeBase takes commands from its connection and the insert methods join it
        /// instead of starting their own.
        /// </summary>
        static private SQLiteTransaction transaction;

        #endregion PRIVATE

        #region CONSTRUCTEUR

        /// <summary>
        /// NoInlining keeps each method as its own stack frame, so the names taken from new
        /// StackFrame().GetMethod() in error reports are the method's own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GestionBase(FileInfo fichierBase)
        {
            // Asks the AccessGallanex cache to CHECK the DATABASE entry before the connection is
            // opened.
            AccessGallanex.GestionCache(OperationCache.CHECK, CacheKey.DATABASE, out Dictionary<CacheKey, object> dictDataCache);
            if (_connexion == null)
            {
                // _connexion is still null on a new instance, so the connection is opened here. A
                // failure does not escape the constructor; see OuvertureBase.
                OuvertureBase();
            }
        }

        #endregion CONSTRUCTEUR

        #region METHODES

        #region PUBLIC

        #region ENTREE/SORTIE-BASE

        /// <summary>
        /// Ouvre la connexion sur la base
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OuvertureBase()
        {
            try
            {
                if (_connexion == null)
                {
                    // The connection string comes from the AccessGallanex constants. The
                    // connection object is created once and reused on later calls.
                    _connexion = new SQLiteConnection(AccessGallanex.GetSelfConst(AccessGallanex.FilterConst.ConnextionString));
                    if (_connexion == null)
                    {
                        throw new Exception(SqlConst.ERR_CNX_BASE);
                    }
                }
                // Reopens a connection that exists but is Closed, for example after FermetureBase.
                // Any other state is left as it is.
                if (_connexion.State == ConnectionState.Closed)
                {
                    _connexion.Open();
                }
            }
            catch (Exception e)
            {
                // The GallanexException is built from the method name followed by the connection
                // string but is not thrown. Callers therefore see no exception, and _connexion may
                // remain null or closed.
                new GallanexException(e, new StackFrame().GetMethod().Name + AccessGallanex.GetSelfConst(AccessGallanex.FilterConst.ConnextionString));
            }
        }

        /// <summary>
        /// Vérifie si la base est ouverte
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerificationBaseOuverte()
        {
            // Precondition for every statement method except Selection. A missing or closed
            // connection raises a plain Exception carrying SqlConst.ERR_CNX_BASE, and no reopen is
            // attempted.
            if (_connexion == null)
            {
                throw new Exception(SqlConst.ERR_CNX_BASE);
            }
            // Only the Closed state is rejected here; a Broken connection passes this check.
            if (_connexion.State == ConnectionState.Closed)
            {
                throw new Exception(SqlConst.ERR_CNX_BASE);
            }
        }

        /// <summary>
        /// Génère la commande de la base
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerationCommandeBase()
        {
            // While the shared transaction is active, the command is created on that transaction's
            // connection. Because the field is static, that connection may belong to another
            // GestionBase instance. Otherwise this instance's own connection is used.
            if (transaction != null && transaction.Connection != null)
            {
                _cmd = transaction.Connection.CreateCommand();
            } else
            {
                _cmd = _connexion.CreateCommand();
            }
        }
        /// <summary>
        /// Démarre une transaction
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DemarrerTransaction()
        {
            try
            {
                // Opening first lets a transaction follow FermetureBase or AnnulerTransaction,
                // both of which close the connection.
                if (_connexion.State != ConnectionState.Open)
                {
                    _connexion.Open();
                }
                // Uses ReadCommitted isolation. The result overwrites the static field, so a
                // transaction started earlier and not yet ended loses its only reference here.
                transaction = _connexion.BeginTransaction(IsolationLevel.ReadCommitted);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Valide une transaction
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValiderTransaction()
        {
            try
            {
                // Requires a prior DemarrerTransaction. With no transaction the field is null,
                // this line raises NullReferenceException, and the exception is rethrown.
                transaction.Commit();
                // Clearing the field sends GenerationCommandeBase back to this instance's
                // connection and lets the insert methods start local transactions again.
                transaction = null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Annule une transaction
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AnnulerTransaction()
        {
            try
            {
                // With no active transaction, both guarded steps are skipped and the field is
                // simply cleared.
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                if (transaction != null && transaction.Connection != null)
                {
                    // Unlike ValiderTransaction, this also closes the connection if the
                    // transaction still reports one. Later statements then fail in
                    // VerificationBaseOuverte until DemarrerTransaction reopens it.
                    transaction.Connection.Close();
                }
                transaction = null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// ferme la connexion avec la base
        /// 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FermetureBase()
        {
            try
            {
                // Releases the reader, then the command, then the connection. The static
                // transaction is not touched.
                if (_datareader != null)
                {
                    _datareader.Close();
                }
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
                if (_connexion != null)
                {
                    _connexion.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are recorded through a GallanexException that is not thrown, so closing
                // never fails for the caller.
                new GallanexException(e, new StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Ferme la connexion à la base pour permettre son nettoyage si la base se corrompt
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SuppressionBase()
        {
            // Only closes the connection. Returns true when that succeeds or when there was no
            // connection, and false when Close throws.
            try
            {
                if (_connexion != null)
                {
                    _connexion.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                new GallanexException(e, new StackFrame().GetMethod().Name);
                return false;
            }
        }


        /// <summary>
        /// Vérifie si la table existe
        /// </summary>
        /// <param name="NomTable">nom de la table</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerificationTableExist(string NomTable)
        {
            // The lookup is case-insensitive because both the stored name and the argument are
            // upper-cased. For example, passing "Clients" matches a table created as clients.
            bool RetourBool = false;
            try
            {
                VerificationBaseOuverte();
                GenerationCommandeBase();
                // The command from GenerationCommandeBase is discarded and a new one is made on
                // this instance's connection. This lookup therefore never runs on the shared
                // transaction's connection.
                _cmd.Dispose();
                _cmd = _connexion.CreateCommand();
                _cmd.CommandText = "SELECT name FROM sqlite_master WHERE UPPER(type)='TABLE' AND UPPER(name)=@NomTable";
                // The table name is bound as a parameter rather than spliced into the SQL text. A
                // null NomTable throws here and ends up as false.
                _cmd.Parameters.AddWithValue("@NomTable", NomTable.ToUpper());
                // ExecuteScalar yields null when sqlite_master has no matching row, which gives
                // false; any returned name gives true.
                if (_cmd.ExecuteScalar() == null)
                {
                    RetourBool = false;
                }
                else
                {
                    RetourBool = true;
                }
            }
            catch (Exception ex)
            {
                // Any error, including a closed connection, is recorded without throwing and
                // reported as false. A false result therefore does not tell a missing table from a
                // failed check.
                new GallanexException(ex, _cmd?.CommandText);
                RetourBool = false;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return RetourBool;
        }

        #endregion ENTREE/SORTIE-BASE

        #region VERIFICATIONS

        /// <summary>
        /// Vérifie si la base existe
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerificationBaseExist()
        {
            bool RetourBool = false;
            try
            {
                // Only tests that a connection object was created. It does not check that the
                // connection is open or that a database file exists.
                if (this._connexion != null)
                {
                    RetourBool = true;
                }
            }
            catch (Exception e)
            {
                new GallanexException(e, new StackFrame().GetMethod().Name);
                throw e;
            }
            return RetourBool;
        }

        #endregion VERIFICATIONS

        #region ACTIONS-BASE/REQUETES

        /// <summary>
        /// Crée une nouvelle table dans la base
        /// </summary>
        /// <param name="requeteCreation">la requete sous forme de chaine de caractéres</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreationNouvelleTable(string requeteCreation)
        {
            bool RetourBool = false;
            try
            {
                // The SQL text runs as given, with no parameters. On failure the exception is
                // recorded with the statement text and rethrown, so the method either returns true
                // or throws.
                VerificationBaseOuverte();
                GenerationCommandeBase();
                _cmd.CommandText = requeteCreation;
                _cmd.ExecuteNonQuery();
                RetourBool = true;
            }
            catch (Exception e)
            {
                new GallanexException(e, requeteCreation);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return RetourBool;
        }

        /// <summary>
        /// Supprime une table de la base
        /// </summary>
        /// <param name="Requete">Requete de suppression de la table</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DropTable(string Requete)
        {
            bool RetourBool = false;
            try
            {
                // Follows the same path as CreationNouvelleTable: the statement runs unchanged,
                // and false is never returned because failures are rethrown.
                VerificationBaseOuverte();
                GenerationCommandeBase();
                _cmd.CommandText = Requete;
                _cmd.ExecuteNonQuery();
                RetourBool = true;
            }
            catch (Exception e)
            {
                new GallanexException(e, Requete);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return RetourBool;
        }

        /// <summary>
        /// Truncate une table
        /// </summary>
        /// <param name="Requete">requete d'exécution</param>
        /// <returns>Booléen : Vrai si toute c'est bien passé</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TruncateTable(string Requete)
        {
            bool bRetour = false;
            try
            {
                // SQLite has no TRUNCATE command, so the caller's text runs unchanged and must be
                // a statement SQLite accepts, such as a DELETE.
                VerificationBaseOuverte();
                GenerationCommandeBase();
                _cmd.CommandText = Requete;
                _cmd.ExecuteNonQuery();
                bRetour = true;
            }
            catch (Exception e)
            {
                new GallanexException(e, Requete);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return bRetour;
        }

        /// <summary>
        /// Permet de Nettoyer la base de donnée lors de la première utilisation du module
        /// </summary>
        /// <returns>True si l'opération réussit</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NettoyerBase()
        {
            bool requeteOk = false;
            try
            {
                // Both statements go through ExecuterRequete as a single command text. SQLite
                // refuses VACUUM inside an open transaction, so this call cannot succeed between
                // DemarrerTransaction and ValiderTransaction.
                requeteOk = ExecuterRequete("VACUUM; ANALYZE");
            }
            catch (Exception e)
            {
                new GallanexException(e, new StackFrame().GetMethod().Name);
                throw e;
            }
            return requeteOk;
        }

        /// <summary>
        /// execute une requete sur une base
        /// </summary>
        /// <param name="requete">L'SQLLite </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExecuterRequete(string requete)
        {
            // Passing null skips parameter binding in the two-argument overload.
            return ExecuterRequete(requete, null);
        }

        /// <summary>
        /// execute une requete sur une base
        /// </summary>
        /// <param name="requete">L'SQLLite </param>
        /// <param name="format">Format de requête</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExecuterRequete(string requete, IFormatFichier format)
        {
            bool requeteOk = false;
            try
            {
                VerificationBaseOuverte();
                GenerationCommandeBase();
                // format is optional here. When it is given, each field becomes a parameter named
                // "@" plus the field name, typed and converted by DonnerParameterSQLite, so the
                // SQL must use matching names.
                if (format != null)
                {
                    for (int i = 0; i < format.ChampsFormat.Count; i++)
                    {
                        _cmd.Parameters.Add(DonnerParameterSQLite(format.ChampsFormat[i]));
                    }
                }
                _cmd.CommandText = requete;
                _cmd.ExecuteNonQuery();
                requeteOk = true;
            }
            catch (Exception e)
            {
                new GallanexException(e, requete);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return requeteOk;
        }

        /// <summary>
        /// Execute une requete scalaire
        /// </summary>
        /// <param name="requete"></param>
        /// <returns>Requete scalaire</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ExecuterRequeteScalar(string requete)
        {
            object valeurScalaire = null;
            try
            {
                // Runs the same steps as SelectionScalar without parameters: the first column of
                // the first row is returned, or null when there are no rows.
                VerificationBaseOuverte();
                GenerationCommandeBase();
                _cmd.CommandText = requete;
                valeurScalaire = _cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                new GallanexException(e, requete);
                throw e;
            }
            finally
            {
                if (_datareader != null)
                {
                    _datareader.Close();
                }
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return valeurScalaire;
        }

        /// <summary>
        /// Effectue une insertion dans une table
        /// </summary>
        /// <param name="requete">requete d'exécution</param>
        /// <returns>Booléen : Vrai si toute c'est bien passé</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Insertion(string requete)
        {
            // A new FormatFichier is passed instead of null because the two-argument overload
            // reads format.ChampsFormat without a null check.
            return Insertion(requete, new FormatFichier());
        }

        /// <summary>
        /// Effectue une insertion dans une table
        /// </summary>
        /// <param name="requete">requete d'exécution</param>
        /// <param name="format">Format du fichier à insérer</param>
        /// <returns>Booléen : Vrai si toute c'est bien passé</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Insertion(string requete, IFormatFichier format)
        {
            bool requeteOk = false;
            try
            {
                VerificationBaseOuverte();
                GenerationCommandeBase();
                // Unlike in ExecuterRequete, format is required here: a null format throws at this
                // loop and the exception is rethrown.
                for (int i = 0; i < format.ChampsFormat.Count; i++)
                {
                    _cmd.Parameters.Add(DonnerParameterSQLite(format.ChampsFormat[i]));
                }
                _cmd.CommandText = requete;
                // Only -1 counts as a failure. A statement that affects zero rows still returns
                // true.
                if (_cmd.ExecuteNonQuery() == -1)
                {
                    throw new Exception(string.Format(SqlConst.ERR_INSERTION_TABLE, _cmd.CommandText + _cmd.Parameters));
                }
                requeteOk = true;
            }
            catch (Exception e)
            {
                new GallanexException(e, requete);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }

            return requeteOk;
        }

        /// <summary>
        /// Effectue une insertion d'un fichier dans une table par rapport à un format
        /// </summary>
        /// <param name="Requete">requete d'exécution</param>
        /// <param name="reader">Fichier à traiter</param>
        /// <param name="format">Format du fichier à insérer</param>
        /// <returns>Booléen : Vrai si toute c'est bien passé</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertionParFichierParFormat(string Requete, StreamReader reader, IFormat format)
        {
            bool requeteOk = false;
            bool OperationTransactionLocale = false;
            try
            {
                // Joins the shared transaction when one is active; otherwise it starts its own and
                // records that in OperationTransactionLocale. Only a transaction started here is
                // committed, rolled back and disposed by this method.
                if (transaction == null)
                {
                    transaction = _connexion.BeginTransaction();
                    OperationTransactionLocale = true;
                }
                VerificationBaseOuverte();
                // GenerationCommandeBase now sees the transaction and creates the command on its
                // connection.
                GenerationCommandeBase();
                _cmd.CommandText = Requete;
                string ligne = "";
                // The parameters are declared once from the format and the command is prepared;
                // after that only their values change per line. Values are assigned by index, so
                // the parameter at position i always corresponds to format.ChampFormat[i].
                _cmd.Parameters.Clear();
                for (int i = 0; i < format.ChampFormat.Count; i++)
                {
                    _cmd.Parameters.Add(DonnerParameterSQLite(format.ChampFormat[i]));
                }
                _cmd.Prepare();
                // Reading stops at end of stream or at the first empty or whitespace-only line, so
                // lines after a blank one are not inserted.
                ligne = reader.ReadLine();
                while (!string.IsNullOrWhiteSpace(ligne))
                {
                    for (int i = 0; i < format.ChampFormat.Count; i++)
                    {
                        // _GenererValeurParFormat cuts each field from the line, stores the text
                        // in the field's Valeur and returns the converted value.
                        _cmd.Parameters[i].Value = _GenererValeurParFormat(format.ChampFormat[i], ligne);
                    }
                    // Here zero affected rows is a failure. The exception rolls back a local
                    // transaction and is rethrown, so with a local transaction either every line
                    // up to the stop point is inserted or none is.
                    if (_cmd.ExecuteNonQuery() == 0)
                    {
                        throw new Exception(string.Format(SqlConst.ERR_INSERTION_TABLE, _cmd.CommandText + _cmd.Parameters));
                    }
                    ligne = reader.ReadLine();
                }
                // A joined transaction is left open for the caller to end through
                // ValiderTransaction or AnnulerTransaction.
                if (OperationTransactionLocale)
                {
                    transaction.Commit();
                }
                requeteOk = true;
            }
            catch (Exception e)
            {
                if (OperationTransactionLocale)
                {
                    // Only a locally started transaction is rolled back; a joined one is left for
                    // the caller to end.
                    transaction.Rollback();
                }
                new GallanexException(e, Requete);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
                if (OperationTransactionLocale)
                {
                    // Disposed only when it was opened here, and the field cleared so that later
                    // calls do not run on a disposed transaction.
                    transaction.Dispose();
                    transaction = null;
                }
            }
            return requeteOk;
        }

        /// <summary>
        /// Effectue une insertion d'un fichier dans une table par rapport à un format
        /// Insere en fonction de la finess
        /// </summary>
        /// <param name="Requete">requete d'exécution</param>
        /// <param name="finess">finess</param>
        /// <param name="reader">Fichier à traiter</param>
        /// <param name="format">Format du fichier à insérer</param>
        /// <returns>Booléen : Vrai si toute c'est bien passé</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertionParFichierParFormatParFiness(string Requete, string finess, StreamReader reader, IFormat format)
        {
            bool requeteOk = false;
            bool OperationTransactionLocale = false;
            try
            {
                if (transaction == null)
                {
                    // Transaction handling and parameter setup are the same as in
                    // InsertionParFichierParFormat.
                    transaction = _connexion.BeginTransaction();
                    OperationTransactionLocale = true;
                }
                VerificationBaseOuverte();
                GenerationCommandeBase();
                _cmd.CommandText = Requete;
                string ligne = "";
                _cmd.Parameters.Clear();
                for (int i = 0; i < format.ChampFormat.Count; i++)
                {
                    _cmd.Parameters.Add(DonnerParameterSQLite(format.ChampFormat[i]));
                }
                _cmd.Prepare();
                ligne = reader.ReadLine();
                while (!string.IsNullOrWhiteSpace(ligne))
                {
                    // Lines are split on semicolons, and only lines whose second column equals
                    // finess exactly are inserted. With finess "123", the line "A;123;X" is
                    // inserted and "A;1234;X" is skipped. A non-blank line with no semicolon has
                    // no second column, throws IndexOutOfRangeException and ends the whole import.
                    if (finess == ligne.Split(';')[1])
                    {
                        for (int i = 0; i < format.ChampFormat.Count; i++)
                        {
                            _cmd.Parameters[i].Value = _GenererValeurParFormat(format.ChampFormat[i], ligne);
                        }
                        // Skipped lines never reach this check, so a file with no matching line
                        // still returns true.
                        if (_cmd.ExecuteNonQuery() == 0)
                        {
                            throw new Exception(string.Format(SqlConst.ERR_INSERTION_TABLE, _cmd.CommandText + _cmd.Parameters));
                        }
                    }
                    ligne = reader.ReadLine();
                }
                if (OperationTransactionLocale)
                {
                    transaction.Commit();
                }
                requeteOk = true;
            }
            catch (Exception e)
            {
                if (OperationTransactionLocale)
                {
                    transaction.Rollback();
                }
                new GallanexException(e, Requete);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
                if (OperationTransactionLocale)
                {
                    transaction.Dispose();
                    transaction = null;
                }
            }
            return requeteOk;
        }

        /// <summary>
        /// Effectue une insertion dans une table
        /// </summary>
        /// <param name="Requete">Requete d'exécution</param>
        /// <param name="lstformat">Liste des formats à insérer</param>
        /// <returns>Booléen : Vrai si toute c'est bien passé</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Insertion(string Requete, List<FormatFichier> lstformat)
        {
            bool requeteOk = false;
            bool OperationTransactionLocale = false;
            try
            {
                // An empty list returns true without touching the database or the transaction.
                if (lstformat.Count != 0)
                {
                    if (transaction == null)
                    {
                        transaction = _connexion.BeginTransaction();
                        OperationTransactionLocale = true;
                    }
                    VerificationBaseOuverte();
                    GenerationCommandeBase();
                    // Parameter names and DbTypes come only from the first element. A later
                    // element with fewer fields leaves the previous element's values in the
                    // remaining parameters, and one with more fields throws when indexing
                    // Parameters.
                    for (int i = 0; i < lstformat[0].ChampsFormat.Count; i++)
                    {
                        _cmd.Parameters.Add(DonnerParameterSQLite(lstformat[0].ChampsFormat[i]));
                    }
                    _cmd.CommandText = Requete;
                    foreach (IFormatFichier format in lstformat)
                    {
                        for (int i = 0; i < format.ChampsFormat.Count; i++)
                        {
                            // Every value, including those of the first element, is assigned
                            // straight from Valeur. This replaces the converted value set when the
                            // parameter was created, so only the DbType chosen from the first
                            // element remains.
                            _cmd.Parameters[i].Value = format.ChampsFormat[i].Valeur;
                        }
                        // As in the single-row Insertion, only -1 is treated as a failure.
                        if (_cmd.ExecuteNonQuery() == -1)
                        {
                            throw new Exception(string.Format(SqlConst.ERR_INSERTION_TABLE, _cmd.CommandText + _cmd.Parameters));
                        }
                    }
                    if (OperationTransactionLocale)
                    {
                        transaction.Commit();
                    }
                }
                requeteOk = true;
            }
            catch (Exception e)
            {
                if (OperationTransactionLocale)
                {
                    transaction.Rollback();
                }
                // Unlike the other methods, this records the method name rather than the SQL text.
                new GallanexException(e, new StackFrame().GetMethod().Name);
                throw e;
            }
            finally
            {
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
                if (OperationTransactionLocale)
                {
                    transaction.Dispose();
                    transaction = null;
                }
            }
            return requeteOk;
        }

        /// <summary>
        /// Effectue une sélection dans une table
        /// </summary>
        /// <param name="requete">requete d'exécution</param>
        /// <returns>Liste de listes des valeurs de chaque ligne</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<object>> Selection(string requete)
        {
            return Selection(requete, null);
        }

        /// <summary>
        /// Effectue une sélection dans une table
        /// </summary>
        /// <param name="requete">requete d'exécution</param>
        /// /// <param name="format">Format de la requête</param>
        /// <returns>Liste de listes des valeurs de chaque ligne</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<object>> Selection(string requete, IFormatFichier format)
        {
            List<List<object>> results = new List<List<object>>();
            try
            {
                // The connection is neither checked nor taken from the shared transaction; the
                // command is created directly on this instance's connection. A null connection
                // therefore throws NullReferenceException, which is rethrown.
                _cmd = _connexion.CreateCommand();
                if (format != null)
                {
                    for (int i = 0; i < format.ChampsFormat.Count; i++)
                    {
                        _cmd.Parameters.Add(DonnerParameterSQLite(format.ChampsFormat[i]));
                    }
                }
                _cmd.CommandText = requete;
                // The reader is kept in _datareader and closed in finally, so every row is copied
                // into the result before the method returns.
                _datareader = _cmd.ExecuteReader();
                if (_datareader == null)
                {
                    throw new Exception(string.Format(SqlConst.ERR_SELECTION_TABLE, requete));
                }
                _cmd.Prepare();
                // Each row becomes a list of its column values in column order, and SQL NULL comes
                // back as DBNull.Value. For example, two rows of three columns give two lists of
                // three objects, and no rows give an empty list.
                while (_datareader.Read())
                {
                    List<object> ligne = new List<object>();
                    for (int i = 0; i < _datareader.FieldCount; i++)
                    {
                        ligne.Add(_datareader.GetValue(i));
                    }
                    results.Add(ligne);
                }
            }
            catch (Exception e)
            {
                new GallanexException(e, requete);
                throw e;
            }
            finally
            {
                if (_datareader != null)
                {
                    _datareader.Close();
                }
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return results;
        }

        /// <summary>
        /// Effectue une sélection dans une table
        /// </summary>
        /// <param name="requete">requete d'exécution</param>
        /// <returns>Object Scalaire</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SelectionScalar(string requete)
        {
            return SelectionScalar(requete, null);
        }

        /// <summary>
        /// Effectue une sélection dans une table
        /// </summary>
        /// <param name="requete">requete d'exécution</param>
        /// <param name="format">Format de la requête</param>
        /// <returns>Object Scalaire</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SelectionScalar(string requete, IFormatFichier format)
        {
            object results = null;
            try
            {
                VerificationBaseOuverte();
                GenerationCommandeBase();
                if (format != null)
                {
                    for (int i = 0; i < format.ChampsFormat.Count; i++)
                    {
                        _cmd.Parameters.Add(DonnerParameterSQLite(format.ChampsFormat[i]));
                    }
                }
                _cmd.CommandText = requete;
                // ExecuteScalar returns the first column of the first row, or null when the query
                // returns no rows.
                results = _cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                new GallanexException(e, requete);
                throw e;
            }
            finally
            {
                // This method never assigns _datareader; it closes whatever reader Selection last
                // left in the field.
                if (_datareader != null)
                {
                    _datareader.Close();
                }
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
            }
            return results;
        }

        /// <summary>
        /// Effectue un comptage dans une table
        /// </summary>
        /// <param name="Requete">requete d'exécution</param>
        /// <returns>Entier compté</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SelectionCount(string Requete)
        {
            // A new FormatFichier is passed so the overload gets a non-null format, although
            // SelectionScalar also accepts null.
            return SelectionCount(Requete, new FormatFichier());
        }

        /// <summary>
        /// Effectue un comptage dans une table
        /// </summary>
        /// <param name="Requete">requete d'exécution</param>
        /// <param name="format">Format de la requête</param>
        /// <returns>Entier compté</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SelectionCount(string Requete, IFormatFichier format)
        {
            // Convert.ToInt32 maps a null result from an empty query to 0 and narrows SQLite's
            // 64-bit integers, for example 42L to 42. A DBNull result throws InvalidCastException,
            // and a value beyond the Int32 range throws OverflowException.
            return Convert.ToInt32(SelectionScalar(Requete, format));
        }

        #endregion ACTIONS-BASE/REQUETES

        #endregion PUBLIC

        #region PRIVATE

        /// <summary>
        /// Génére un paramètre SQLite
        /// </summary>
        /// <param name="f">Format du champ</param>
        /// <param name="ligne">Chaine du champ</param>
        /// <returns>Le paramètre</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SQLiteParameter _GenererUneParameter(IChampFormat f, string ligne)
        {
            // A positive Longueur means fixed width: Position is the zero-based start and Longueur
            // the width. With Position 3 and Longueur 4 on "ABCDEFGHIJ", the end 3 + 4 = 7 fits
            // within 10 and the value is "DEFG"; a 6-character line would throw.
            if (f.Longueur > 0)
            {
                if (f.Position + f.Longueur <= ligne.Length)
                {
                    f.Valeur = ligne.Substring(f.Position, f.Longueur);
                }
                else
                {
                    // The message holds the whole line and the end offset Position + Longueur that
                    // ran past the end of the line.
                    throw new GallanexException(SqlConst.INFO_CHAINE_ARG
                        + ligne + SqlConst.ERR_LONGUEUR_CHAINE
                        + (f.Position + f.Longueur).ToString()
                        + SqlConst.ERR_PARAM_EXT_FIN_LIGNE
                        , new StackFrame().GetMethod().Name);
                }
            }
            else
            {
                //si la longueur est <= à zéro 
                //on regarde dans le fichier uniquement la colonne qui correspond à la position
                f.Valeur = ligne.Split(';')[f.Position];
            }
            // The extracted text is stored in f.Valeur, which changes the field itself, and is
            // then turned into a typed parameter. In column mode, a Position past the last column
            // throws IndexOutOfRangeException.
            return DonnerParameterSQLite(f);
        }

        /// <summary>
        /// Génére une valeur en fonction d'un format
        /// </summary>
        /// <param name="f">Format du champ</param>
        /// <param name="ligne">Chaine du champ</param>
        /// <returns>La valeur</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object _GenererValeurParFormat(IChampFormat f, string ligne)
        {
            object pSource = null;
            try
            {
                // Applies the same cutting rules as _GenererUneParameter but returns only the
                // converted value, so the file inserts can reuse their prepared parameters from
                // line to line.
                if (f.Longueur > 0)
                {
                    if (f.Position + f.Longueur <= ligne.Length)
                    {
                        f.Valeur = ligne.Substring(f.Position, f.Longueur);
                    }
                    else
                    {
                        // Unlike in _GenererUneParameter, this message does not include the end
                        // offset.
                        throw new GallanexException(SqlConst.INFO_CHAINE_ARG
                            + ligne
                            + SqlConst.ERR_PARAM_EXT_FIN_LIGNE, new StackFrame().GetMethod().Name);
                    }
                }
                else
                {
                    //si la longueur est <= à zéro 
                    //on regarde dans le fichier uniquement la colonne qui correspond à la position
                    string[] lignedecoupee = ligne.Split(';');
                    // A negative Position skips the assignment, so Valeur keeps what it already
                    // held: its initial value, or the value set while reading the previous line.
                    if (f.Position >= 0)
                    {
                        // Short rows do not throw. With Position 4 on "a;b;c", Split gives 3
                        // columns and Valeur becomes the empty string. Conversion then gives
                        // DBNull for DateTime, Int32 and Decimal fields, while a Boolean field
                        // throws FormatException from bool.Parse.
                        if (lignedecoupee.Length > f.Position)
                        {
                            f.Valeur = lignedecoupee[f.Position];
                        }
                        else
                        {
                            f.Valeur = "";
                        }
                    }
                }
                // The text just stored in f.Valeur is converted according to the field's DbType,
                // and the resulting object becomes this line's parameter value.
                pSource = DonnerObjetEnFonctionDuType(f);
            }
            catch (Exception e)
            {
                throw e;
            }
            return pSource;
        }

        /// <summary>
        /// Generer une parameter provenant de format de fichier
        /// </summary>
        /// <param name="fichier">Format SQLite</param>
        /// <returns>Parametre d'un connecteur</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SQLiteParameter DonnerParameterSQLite(IChampFormat fichier)
        {
            // The parameter name is "@" followed by the field name, so a field named Code binds to
            // @Code in the SQL.
            SQLiteParameter p = new SQLiteParameter();
            try
            {
                p.DbType = fichier.TypeDonnees;
                p.ParameterName = "@" + fichier.Nom;
                // A null Valeur becomes DBNull whatever the DbType.
                if (fichier.Valeur == null)
                    p.Value = DBNull.Value;
                else if (fichier.TypeDonnees == DbType.DateTime)
                {
                    // An empty date string is stored as NULL instead of failing to parse.
                    if (fichier.Valeur.ToString() == string.Empty)
                        p.Value = DBNull.Value;
                    else
                    {
                        try
                        {
                            // DateTime.Parse follows the current culture's date format.
                            p.Value = DateTime.Parse(fichier.Valeur.ToString());
                        }
                        catch (FormatException)
                        {
                            try
                            {
                                // Fallback for eight-character text: it is split 2/2/4 and joined
                                // with slashes before parsing again. For example, "12345678"
                                // becomes "12/34/5678", fails again and yields DBNull. Text
                                // shorter than eight characters throws ArgumentOutOfRangeException
                                // from Substring, which is not caught here and is rethrown.
                                p.Value = DateTime.Parse(fichier.Valeur.ToString().Substring(0, 2) + "/" + fichier.Valeur.ToString().Substring(2, 2) + "/" + fichier.Valeur.ToString().Substring(4, 4));
                            }
                            catch (FormatException)
                            {
                                p.Value = DBNull.Value;
                            }
                        }
                    }
                }
                else if (fichier.TypeDonnees == DbType.Int32)
                {
                    try
                    {
                        // Non-numeric text gives DBNull. A number outside the Int32 range throws
                        // OverflowException, which the FormatException handler does not catch, so
                        // it is rethrown.
                        p.Value = int.Parse(fichier.Valeur.ToString());
                    }
                    catch (FormatException)
                    {
                        p.Value = DBNull.Value;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Int64)
                {
                    try
                    {
                        // The same rule holds for 64-bit values: only FormatException maps to
                        // DBNull.
                        p.Value = long.Parse(fichier.Valeur.ToString());
                    }
                    catch (FormatException)
                    {
                        p.Value = DBNull.Value;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Decimal)
                {
                    try
                    {
                        // Convert.ToDecimal uses the current culture's decimal separator, so "1,5"
                        // and "1.5" may parse differently or fall back to DBNull.
                        p.Value = Convert.ToDecimal(fichier.Valeur.ToString());
                    }
                    catch (FormatException)
                    {
                        p.Value = DBNull.Value;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Boolean)
                {
                    // bool.Parse accepts only "True" or "False", in any letter case and with
                    // surrounding whitespace. Any other text, including an empty string, throws
                    // FormatException, which is not caught here. The result is stored as 1 or 0.
                    if (bool.Parse(fichier.Valeur.ToString()))
                    {
                        p.Value = 1;
                    } else
                    {
                        p.Value = 0;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Binary)
                {
                    // Binary values are passed through unchanged, without going through ToString.
                    p.Value = fichier.Valeur;
                }
                else
                    p.Value = fichier.Valeur.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            return p;
        }

        /// <summary>
        /// Donne un object en fonction de son type
        /// </summary>
        /// <param name="fichier">Format SQLite</param>
        /// <returns>Object généré</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object DonnerObjetEnFonctionDuType(IChampFormat fichier)
        {
            // Mirrors DonnerParameterSQLite but returns the bare value, for assignment to a
            // parameter that already exists. It has no Int64 branch, so Int64 fields fall through
            // to the string case.
            object p = null;
            try
            {
                if (fichier.Valeur == null)
                {
                    p = DBNull.Value;
                }
                else if (fichier.TypeDonnees == DbType.DateTime)
                {
                    if (fichier.Valeur.ToString() == string.Empty)
                    {
                        p = DBNull.Value;
                    }
                    else
                    {
                        try
                        {
                            p = DateTime.Parse(fichier.Valeur.ToString());
                        }
                        catch (FormatException)
                        {
                            try
                            {
                                // Uses the same 2/2/4 slash fallback as DonnerParameterSQLite.
                                p = DateTime.Parse(fichier.Valeur.ToString().Substring(0, 2) + "/" + fichier.Valeur.ToString().Substring(2, 2) + "/" + fichier.Valeur.ToString().Substring(4, 4));
                            }
                            catch (FormatException)
                            {
                                p = DBNull.Value;
                            }
                        }
                    }
                }
                else if (fichier.TypeDonnees == DbType.Int32)
                {
                    try
                    {
                        // As in DonnerParameterSQLite, only FormatException maps to DBNull; an
                        // overflow is rethrown.
                        p = int.Parse(fichier.Valeur.ToString());
                    }
                    catch (FormatException)
                    {
                        p = DBNull.Value;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Decimal)
                {
                    try
                    {
                        p = Convert.ToDecimal(fichier.Valeur.ToString());
                    }
                    catch (FormatException)
                    {
                        p = DBNull.Value;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Boolean)
                {
                    if (bool.Parse(fichier.Valeur.ToString()))
                    {
                        p = 1;
                    }
                    else
                    {
                        p = 0;
                    }
                }
                else if (fichier.TypeDonnees == DbType.Binary)
                {
                    // Valeur must already be a byte array, or this cast throws
                    // InvalidCastException.
                    p = (byte[])fichier.Valeur;
                }
                else
                {
                    // Every other DbType, Int64 included, is passed on as the value's string text.
                    p = fichier.Valeur.ToString();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return p;
        }

        #endregion PRIVATE

        #endregion METHODES
    }
}
