/*
 * Holds every SQL statement that the SERVICE classes run against the local establishment database,
 * grouped by table and by activity field (MCO, HAD DGF, HAD OQN, SSR, PSY). Each CREATION_
 * constant builds a table and its index in one two-statement string, and the INSERTION_ constants
 * fill TRA, STA, HPP and VALO one row at a time. The RESULT statements then join VALO to STA to
 * TRA by signature and sequence keys, and the UPDATE statements patch in administrative numbers
 * from HPP. The fields reuse the table names TRA, STA, HPP and RESULT with different columns, so
 * only one field's schema can exist in a given database at a time. The PSY R3A and PSY RPSA tables
 * carry their own names, so they can sit beside it.
 */
namespace Gallanex.SERVICE
{
    /// <summary>
    /// Classe des requêtes
    /// </summary>
    public class Requetes
    {
        /// <summary>
        /// These table names are passed to VerificationTableExist, which receives only a name. A
        /// TRA table created for another field therefore passes the check even though its columns
        /// differ.
        /// </summary>
        public const string TABLE_TRA = "TRA";
        /// <summary>
        /// This separate name keeps the PSY R3A transfer rows apart from the PSY TRA rows, so both
        /// can be loaded into the same database.
        /// </summary>
        public const string TABLE_TRA_R3A = "TRA_R3A";

        /// <summary>
        /// MCO transfer table linking an RSA index number to its RSS number and its administrative
        /// stay number. NumIndexRSA is the join key used by INSERT_TABLE_RESULT_MCO, which is why
        /// the index is on it.
        /// </summary>
        public const string CREATION_TABLE_TRA_MCO =
            "CREATE TABLE TRA (NumIndexRSA varchar(10), NumRSS varchar(20),NumAdminSejour varchar(20) );" +
            " CREATE INDEX IDX_TRA_NUM_INDEXRSA on TRA (NumIndexRSA);";
        /// <summary>
        /// The index on TRA is not unique, so OR REPLACE has no constraint to conflict with. A
        /// repeated NumIndexRSA adds a second row rather than replacing the first, and the same
        /// holds for every OR REPLACE insert in this class.
        /// </summary>
        public const string INSERTION_TRA_MCO = "INSERT or replace  INTO TRA (NumIndexRSA, NumRSS, NumAdminSejour) " +
              "values (@NumIndexRSA,@NumRSS, @NumAdminSejour)";

        /// <summary>
        /// HAD DGF transfer table. INSERT_TABLE_RESULT_HAD_DGF matches three of its key columns
        /// against STA, all except NumSejourHAD. NumSejourHAD is later the lookup key into HPP.
        /// </summary>
        public const string CREATION_TABLE_TRA_HAD_DGF =
            "CREATE TABLE TRA (NumSejourHAD varchar(5), NumSequentielSejour varchar(4),NumSequenceNormalise varchar(4), NumSousSequenceNormalise varchar(33) );" +
            " CREATE INDEX IDX_TRA_NUM_SEQ on TRA (NumSejourHAD, NumSequentielSejour, NumSequenceNormalise, NumSousSequenceNormalise);";
        /// <summary>
        /// The four values are bound by name, so each @ placeholder must keep the spelling shown
        /// here.
        /// </summary>
        public const string INSERTION_TRA_HAD_DGF = "INSERT or replace  INTO TRA " +
            "(NumSejourHAD, NumSequentielSejour, NumSequenceNormalise, NumSousSequenceNormalise) " +
            "values (@NumSejourHAD,@NumSequentielSejour, @NumSequenceNormalise, @NumSousSequenceNormalise)";

        /// <summary>
        /// HAD OQN transfer table. The result join matches the two sequential numbers plus the
        /// sequence and sub-sequence; NumEntree and NumFacture are only carried through into
        /// RESULT.
        /// </summary>
        public const string CREATION_TABLE_TRA_HAD_OQN =
            "CREATE TABLE TRA (NumEntree varchar(9), NumFacture varchar(9),NumSequentielEntree varchar(5), NumSequentielFacture varchar(5), NumSequenceNormalise varchar(4), NumSousSequenceNormalise varchar(4)); " +
            "CREATE INDEX IDX_TRA_NUM_SEQ on TRA (NumEntree, NumFacture, NumSequentielEntree, NumSequentielFacture, NumSequenceNormalise, NumSousSequenceNormalise);";
        /// <summary>
        /// Six named parameters, one per column, in the same order as the CREATE statement above.
        /// </summary>
        public const string INSERTION_TRA_HAD_OQN = "INSERT or replace  INTO TRA " +
            "(NumEntree, NumFacture, NumSequentielEntree, NumSequentielFacture, NumSequenceNormalise, NumSousSequenceNormalise) " +
            "values (@NumEntree, @NumFacture, @NumSequentielEntree, @NumSequentielFacture, @NumSequenceNormalise, @NumSousSequenceNormalise)";


        /// <summary>
        /// SSR transfer table keyed by the pair (NumSeqRha, NumSeqRhs), which is the pair joined to
        /// STA. NumAdmin and NumSemaine are the payload copied into RESULT.
        /// </summary>
        public const string CREATION_TABLE_TRA_SSR =
           "CREATE TABLE TRA (NumSeqRha varchar(7), NumSeqRhs varchar(3),NumAdmin varchar(20), NumSemaine varchar(6) );" +
           " CREATE INDEX IDX_TRA_NUM_SEQ on TRA (NumSeqRha, NumSeqRhs);";
        /// <summary>
        /// One row per RHS, carrying the administrative number and the week number used later in
        /// SELECT_RESULT_SSR.
        /// </summary>
        public const string INSERTION_TRA_SSR = "INSERT or replace  INTO TRA (NumSeqRha, NumSeqRhs, NumAdmin, NumSemaine) " +
             "values (@NumSeqRha,@NumSeqRhs, @NumAdmin, @NumSemaine)";

        /// <summary>
        /// PSY RPSA transfer table. The index covers (NumSeq, NumSeqSequence), the pair joined to
        /// STA, while Ipp and NumSejour are copied into RESULT.
        /// </summary>
        public const string CREATION_TABLE_TRA_PSY =
           "CREATE TABLE TRA (Ipp varchar(20), NumSeq varchar(6), NumSeqSequence varchar(3), NumSejour varchar(20) );" +
           " CREATE INDEX IDX_TRA_NUM_SEQ on TRA (NumSeq, NumSeqSequence);";
        /// <summary>
        /// Four named parameters; NumSejour is the value that
        /// UPDATE_TABLE_RESULT_NUMADMINSEJOUR_PSY_RPSA later matches against HPP.
        /// </summary>
        public const string INSERTION_TRA_PSY = "INSERT or replace  INTO TRA (Ipp, NumSeq, NumSeqSequence, NumSejour) " +
             "values (@Ipp, @NumSeq, @NumSeqSequence, @NumSejour)";

        /// <summary>
        /// PSY R3A transfer table, keyed by NumOrdre alone. It also holds the act details (legal
        /// mode, date, nature, place) that RESULT_PSY_R3A copies unchanged.
        /// </summary>
        public const string CREATION_TABLE_TRA_PSY_R3A =
           "CREATE TABLE TRA_R3A (Ipp varchar(20), NumOrdre varchar(8), ModeLegalSoins varchar(1), DateActe varchar(8), NatureActe varchar(2), LieuActe varchar(3) );" +
           " CREATE INDEX IDX_TRA_R3A_NUM_SEQ on TRA_R3A (NumOrdre);";
        /// <summary>
        /// Six named parameters; DateActe is stored as text of width eight, not as a date type.
        /// </summary>
        public const string INSERTION_TRA_PSY_R3A = "INSERT or replace  INTO TRA_R3A (Ipp, NumOrdre, ModeLegalSoins, DateActe, NatureActe, LieuActe) " +
             "values (@Ipp, @NumOrdre, @ModeLegalSoins, @DateActe, @NatureActe, @LieuActe)";

        /// <summary>
        /// STA maps record keys to signatures; VALO rows are found through it.
        /// </summary>
        public const string TABLE_STA = "STA";
        /// <summary>
        /// STA_R3A is kept separate from STA, so the R3A signatures can coexist with the PSY RPSA
        /// ones.
        /// </summary>
        public const string TABLE_STA_R3A = "STA_R3A";

        /// <summary>
        /// MCO signature table mapping an RSA index to its signature. StaSrvMCO fills NumIndexRSA
        /// from ten characters of the first pipe field, which matches varchar(10).
        /// </summary>
        public const string CREATION_TABLE_STA_MCO =
            "CREATE TABLE STA (NumIndexRSA varchar(10), SignatureSTA varchar(33));" +
                                                        " CREATE INDEX IDX_STA_NUM_SEQ on STA (NumIndexRSA);";
        /// <summary>
        /// StaSrvMCO does not execute this template as written: it substitutes quoted literals for
        /// the placeholders and runs the resulting text.
        /// </summary>
        public const string INSERTION_STA_MCO = "INSERT OR REPLACE INTO STA (NumIndexRSA, SignatureSTA) " +
                                                  "values (@NumIndexRSA, @SignatureSTA)";

        /// <summary>
        /// HAD DGF signature table. Its three sequence columns are paired in the result join with
        /// TRA's NumSequentielSejour, NumSequenceNormalise and NumSousSequenceNormalise. The names
        /// differ between the two tables, so that pairing exists only in the join.
        /// </summary>
        public const string CREATION_TABLE_STA_HAD_DGF =
          "CREATE TABLE STA (NumSequentielSejourHAD varchar(5), NumSequenceSejour varchar(4), NumSousSequence varchar(4), SignatureSTA varchar(33) );" +
          " CREATE INDEX IDX_STA_NUM_SEQ on STA (NumSequentielSejourHAD, NumSequenceSejour, NumSousSequence);";
        /// <summary>
        /// Four named parameters: three sequence values and the signature.
        /// </summary>
        public const string INSERTION_STA_HAD_DGF = "INSERT OR REPLACE INTO STA (NumSequentielSejourHAD, NumSequenceSejour, NumSousSequence, SignatureSTA) " +
          "values (@NumSequentielSejourHAD, @NumSequenceSejour, @NumSousSequence, @SignatureSTA)";

        /// <summary>
        /// HAD OQN signature table. Its four key columns are paired with TRA's NumSequentielEntree,
        /// NumSequentielFacture, NumSequenceNormalise and NumSousSequenceNormalise in
        /// INSERT_TABLE_RESULT_HAD_OQN.
        /// </summary>
        public const string CREATION_TABLE_STA_HAD_OQN =
          "CREATE TABLE STA (NumSequentielEntree varchar(5), NumSequentielFacture varchar(5), NumSequence varchar(4), NumSousSequence varchar(4), SignatureSTA varchar(33) );" +
          " CREATE INDEX IDX_STA_NUM_SEQ on STA (NumSequentielEntree , NumSequentielFacture , NumSequence , NumSousSequence );";
        /// <summary>
        /// Five named parameters, in the same order as the columns.
        /// </summary>
        public const string INSERTION_STA_HAD_OQN = "INSERT OR REPLACE INTO STA (NumSequentielEntree , NumSequentielFacture , NumSequence , NumSousSequence , SignatureSTA ) " +
          "values (@NumSequentielEntree, @NumSequentielFacture, @NumSequence, @NumSousSequence, @SignatureSTA)";


        /// <summary>
        /// SSR signature table. The signature column is SignatureRHS with width 20, against 33 for
        /// MCO and HAD.
        /// </summary>
        public const string CREATION_TABLE_STA_SSR =
          "CREATE TABLE STA (NumSeqRha varchar(7), NumSeqRhs varchar(3),SignatureRHS varchar(20));" +
          " CREATE INDEX IDX_STA_NUM_SEQ on STA (NumSeqRha, NumSeqRhs);";
        /// <summary>
        /// Three named parameters: the RHA/RHS pair and its signature.
        /// </summary>
        public const string INSERTION_STA_SSR = "INSERT OR REPLACE INTO STA (NumSeqRha,NumSeqRhs,SignatureRHS) " +
                                                  "values (@NumSeqRha,@NumSeqRhs,@SignatureRHS)";

        /// <summary>
        /// PSY RPSA signature table. SignatureRPS is joined to VALORPSA.SignatureRHS in
        /// INSERT_TABLE_RESULT_PSY_RPSA.
        /// </summary>
        public const string CREATION_TABLE_STA_PSY =
         "CREATE TABLE STA (NumSeq varchar(6), NumSeqSequence varchar(3),SignatureRPS varchar(20));" +
         " CREATE INDEX IDX_STA_NUM_SEQ on STA (NumSeq, NumSeqSequence);";
        public const string INSERTION_STA_PSY = "INSERT OR REPLACE INTO STA (NumSeq, NumSeqSequence, SignatureRPS) " +
                                                 "values (@NumSeqSejour, @NumSeqSequence, @SignatureRPS)";

        /// <summary>
        /// R3A signature table keyed by NumOrdre; the index also includes the signature column.
        /// </summary>
        public const string CREATION_TABLE_STA_PSY_R3A =
         "CREATE TABLE STA_R3A (NumOrdre varchar(8), SignatureR3A varchar(20));" +
         " CREATE INDEX IDX_STA_R3A_NUM_SEQ on STA_R3A (NumOrdre, SignatureR3A);";
        /// <summary>
        /// Two named parameters: the order number and its signature.
        /// </summary>
        public const string INSERTION_STA_PSY_R3A = "INSERT OR REPLACE INTO STA_R3A (NumOrdre, SignatureR3A) " +
                                                 "values (@NumOrdre, @SignatureR3A)";

        /// <summary>
        /// HPP links a stay or RSS number to an administrative number. The UPDATE statements below
        /// read it through correlated subqueries.
        /// </summary>
        public const string TABLE_HPP = "HPP";

        /// <summary>
        /// MCO mapping from RSS number to administrative stay number. The index on NumRSS serves
        /// the lookup in UPDATE_TABLE_RESULT_MCO_NUMADMIN.
        /// </summary>
        public const string CREATION_TABLE_HPP_MCO =
            "CREATE TABLE HPP (NumRSS varchar(20), NumAdminSejour varchar(9));" +
                                                        " CREATE INDEX IDX_HPP_NUM_ADMIN on HPP (NumRSS);";
        public const string INSERTION_HPP_MCO = "INSERT or replace  INTO HPP (NumRSS,NumAdminSejour) " +
                                                    "values (@NumRSS,@NumAdminSejour)";
        /// <summary>
        /// Deletes the HPP rows whose NumRSS equals the duplicated value returned by the grouped
        /// subquery. Every copy is removed, not all but one, so the later update finds no row for
        /// that RSS and writes NULL.
        /// </summary>
        public const string DELETE_HPP_NUMRSS_MCO = "DELETE FROM HPP WHERE NumRSS = (SELECT NumRSS FROM HPP group by NumRSS  having count(*) >1)";
        /// <summary>
        /// The same removal keyed on the administrative number, so a number shared by two RSS loses
        /// all its rows.
        /// </summary>
        public const string DELETE_HPP_NUMADMINSEJOUR_MCO = "DELETE FROM HPP WHERE NumAdminSejour = (SELECT NumAdminSejour FROM HPP group by NumAdminSejour  having count(*) >1)";

        /// <summary>
        /// HAD DGF mapping. UPDATE_TABLE_RESULT_HAD_DGF looks up NumSejourHAD in this table.
        /// </summary>
        public const string CREATION_TABLE_HPP_HAD_DGF =
            "CREATE TABLE HPP (NumSejourHAD varchar(20), NumAdminSejour varchar(20));" +
                                                     " CREATE INDEX IDX_HPP_NUM_ADMIN on HPP (NumAdminSejour);";
        public const string INSERTION_HPP_HAD_DGF = "INSERT or replace  INTO HPP (NumSejourHAD, NumAdminSejour) " +
                                                 "values (@NumSejourHAD, @NumAdminSejour)";
        /// <summary>
        /// Removes every row of a NumSejourHAD value returned as duplicated by the grouped
        /// subquery.
        /// </summary>
        public const string DELETE_HPP_NUMSEJOURHAD_HAD_DGF = "DELETE FROM HPP WHERE NumSejourHAD = (SELECT NumSejourHAD FROM HPP group by NumSejourHAD having count(*) >1)";
        /// <summary>
        /// Removes every row of an administrative number returned as duplicated by the grouped
        /// subquery.
        /// </summary>
        public const string DELETE_HPP_NUMADMINSEJOUR_HAD_DGF = "DELETE FROM HPP WHERE NumAdminSejour = (SELECT NumAdminSejour FROM HPP group by NumAdminSejour having count(*) >1)";


        /// <summary>
        /// SSR mapping. NumSejour is compared with RESULT.NumSejour, which INSERT_TABLE_RESULT_SSR
        /// fills from STA.NumSeqRha.
        /// </summary>
        public const string CREATION_TABLE_HPP_SSR =
            "CREATE TABLE HPP (NumSejour varchar(7), NumAdmin varchar(20));" +
                                                    " CREATE INDEX IDX_HPP_NUM_ADMIN on HPP (NumAdmin);";

        /// <summary>
        /// Two named parameters: the stay number and the administrative number.
        /// </summary>
        public const string INSERTION_HPP_SSR = "INSERT or replace  INTO HPP (NumSejour,NumAdmin) " +
                                                 "values (@NumSejour,@NumAdmin)";
        /// <summary>
        /// Removes all rows of an administrative number returned as duplicated by the subquery.
        /// </summary>
        public const string DELETE_HPP_NUMADMIN_SSR = "DELETE FROM HPP WHERE NumAdmin = (SELECT NumAdmin FROM HPP group by NumAdmin  having count(*) >1)";
        /// <summary>
        /// Removes all rows of a stay number returned as duplicated by the subquery.
        /// </summary>
        public const string DELETE_HPP_NUMSEJOUR_SSR = "DELETE FROM HPP WHERE NumSejour = (SELECT NumSejour FROM HPP group by NumSejour  having count(*) >1)";

        /// <summary>
        /// PSY mapping. NumSejour is compared with the TRA NumSejour that was copied into RESULT,
        /// and NumAdmin supplies RESULT.NumAdminSejour.
        /// </summary>
        public const string CREATION_TABLE_HPP_PSY =
            "CREATE TABLE HPP (NumSejour varchar(20), NumAdmin varchar(9));" +
                                                    " CREATE INDEX IDX_HPP_NUM_ADMIN on HPP (NumAdmin);";
        public const string INSERTION_HPP_PSY = "INSERT or replace  INTO HPP (NumSejour, NumAdmin) " +
                                                 "values (@NumSejour,@NumAdmin)";
        /// <summary>
        /// Removes all rows of an administrative number returned as duplicated by the subquery.
        /// </summary>
        public const string DELETE_HPP_NUMADMIN_PSY = "DELETE FROM HPP WHERE NumAdmin = (SELECT NumAdmin FROM HPP group by NumAdmin  having count(*) >1)";
        /// <summary>
        /// Removes all rows of a stay number returned as duplicated by the subquery.
        /// </summary>
        public const string DELETE_HPP_NUMSEJOUR_PSY = "DELETE FROM HPP WHERE NumSejour = (SELECT NumSejour FROM HPP group by NumSejour  having count(*) >1)";

        /// <summary>
        /// VALO holds the quality-test outcome for each signature. Because the result joins start
        /// from it, only signatures with a VALO row ever reach RESULT.
        /// </summary>
        public const string TABLE_VALO = "VALO";

        /// <summary>
        /// MCO validation table; TestQual is up to 100 characters of test outcome.
        /// </summary>
        public const string CREATION_TABLE_VALO_MCO =
            "CREATE TABLE VALO (SignatureSTA varchar(33), TestQual varchar(100));" +
                                                    " CREATE INDEX IDX_VALO_SIGN on VALO(SignatureSTA); ";
        public const string INSERTION_VALO_MCO = "INSERT OR REPLACE INTO VALO (SignatureSTA, TestQual) " +
                                                        "values (@SignatureSTA, @TestQual)";
        /// <summary>
        /// Empties VALO but keeps its structure, so the next load starts from no rows.
        /// </summary>
        public const string VIDAGE_TABLE_VALO_MCO = "DELETE FROM VALO";

        /// <summary>
        /// This one VALO schema serves both the HAD DGF and HAD OQN result joins.
        /// </summary>
        public const string CREATION_TABLE_VALO_HAD =
            "CREATE TABLE VALO (SignatureSTA varchar(33), TestQual varchar(100));" +
                                                    " CREATE INDEX IDX_VALO_SIGN on VALO(SignatureSTA); ";
        public const string INSERTION_VALO_HAD = "INSERT OR REPLACE INTO VALO (SignatureSTA, TestQual) " +
                                                        "values (@SignatureSTA, @TestQual)";

        /// <summary>
        /// SSR validation is keyed by SignatureRHS and joined to STA.SignatureRHS.
        /// </summary>
        public const string CREATION_TABLE_VALO_SSR =
            "CREATE TABLE VALO (SignatureRHS varchar(20), TestQual varchar(100));" +
                                                   " CREATE INDEX IDX_VALO_SIGN on VALO(SignatureRHS); ";
        public const string INSERTION_VALO_SSR = "INSERT OR REPLACE INTO VALO (SignatureRHS, TestQual) " +
                                                       "values (@SignatureRHS, @TestQual)";

        /// <summary>
        /// The distinct names VALORPSA and VALOR3A let both PSY result sets be validated in one
        /// database. Their key column is still named SignatureRHS.
        /// </summary>
        public const string TABLE_VALO_PSY_RPSA = "VALORPSA";

        public const string CREATION_TABLE_VALO_PSY_RPSA =
            "CREATE TABLE VALORPSA (SignatureRHS varchar(20), TestQual varchar(100));" +
                                                   " CREATE INDEX IDX_VALO_SIGN on VALORPSA(SignatureRHS); ";
        /// <summary>
        /// Two named parameters: the signature and its test outcome.
        /// </summary>
        public const string INSERTION_VALO__PSY_RPSA = "INSERT OR REPLACE INTO VALORPSA (SignatureRHS, TestQual) " +
                                                       "values (@SignatureRHS, @TestQual)";

        public const string TABLE_VALO_PSY_R3A = "VALOR3A";

        /// <summary>
        /// R3A validation; SignatureRHS here is joined to STA_R3A.SignatureR3A.
        /// </summary>
        public const string CREATION_TABLE_VALO_PSY_R3A =
            "CREATE TABLE VALOR3A (SignatureRHS varchar(20), TestQual varchar(100));" +
                                                   " CREATE INDEX IDX_VALO_R3A_SIGN on VALOR3A(SignatureRHS); ";
        /// <summary>
        /// Two named parameters: the signature and its test outcome.
        /// </summary>
        public const string INSERTION_VALO__PSY_R3A = "INSERT OR REPLACE INTO VALOR3A (SignatureRHS, TestQual) " +
                                                       "values (@SignatureRHS, @TestQual)";

        /// <summary>
        /// Both names follow the rule above: the RESULT name is shared by all fields, while R3A has
        /// its own table.
        /// </summary>
        public const string TABLE_RESULT = "RESULT";
        public const string TABLE_RESULT_PSY_R3A = "RESULT_PSY_R3A";

        ///////////////////////
        // MCO
        ///////////////////////
        public const string VIDAGE_TABLE_RESULT_MCO = "DELETE FROM RESULT";

        /// <summary>
        /// MCO result table. It has one row per matching VALO, STA and TRA combination, indexed on
        /// the administrative stay number.
        /// </summary>
        public const string CREATION_TABLE_RESULT_MCO =
            "CREATE TABLE RESULT (SignatureSTA varchar(33), TestQual varchar(100), NumIndexRSA varchar(10), NumRSS varchar(20), NumAdminSejour varchar(20));" +
                                                       "CREATE INDEX IDX_RESULT on RESULT(NumAdminSejour); ";

        /// <summary>
        /// Inner join: a VALO row appears only if its signature exists in STA and that STA index
        /// exists in TRA. Example: signature S has one VALO row and two STA rows (indexes
        /// 0000000001 and 0000000002), and TRA has one row for each index; this gives two RESULT
        /// rows with the same TestQual. NumAdminSejour comes from TRA.
        /// </summary>
        public const string INSERT_TABLE_RESULT_MCO = " INSERT OR REPLACE INTO RESULT (SignatureSTA, TestQual," +
            " NumIndexRSA, NumRSS, NumAdminSejour)" +
            " select v.SignatureSTA, v.TestQual, t.NumIndexRSA, t.NumRSS, t.NumAdminSejour " +
            "FROM VALO v, STA s, TRA t " +
            "WHERE v.SignatureSTA = s.SignatureSTA " +
            "AND s.NumIndexRSA = t.NumIndexRSA";
        /// <summary>
        /// Overwrites NumAdminSejour on every RESULT row with the HPP value for that row's NumRSS.
        /// If HPP has no row for the NumRSS, the subquery yields NULL and the TRA value is
        /// replaced. HPP must therefore be loaded first.
        /// </summary>
        public const string UPDATE_TABLE_RESULT_MCO_NUMADMIN =
            "update RESULT set " +
            " NumAdminSejour= (select NumAdminSejour from HPP where NumRSS = RESULT.NumRSS)";

        /// <summary>
        /// The column order here is the positional order that TransformationEnListObjetMCO reads,
        /// from 0 (signature) to 4 (administrative number).
        /// </summary>
        public const string SELECT_RESULT_MCO = "SELECT SignatureSTA, TestQual, NumIndexRSA, NumRSS, NumAdminSejour " +
            "FROM RESULT";

        ///////////////////////
        // HAD DGF
        ///////////////////////
        public const string CREATION_TABLE_RESULT_HAD_DGF =
            "CREATE TABLE RESULT (SignatureSTA varchar(33), TestQual varchar(100), NumSejourHAD varchar(5), NumSequentielSejour varchar(4), NumSequenceNormalise varchar(4), NumSousSequenceNormalise varchar(33), NumAdminSejour varchar(20));" +
            "CREATE INDEX IDX_RESULT on RESULT(NumSejourHAD, NumSequentielSejour, NumSequenceNormalise, NumSousSequenceNormalise); ";
        /// <summary>
        /// Matches STA to TRA on the three sequence columns and leaves NumAdminSejour NULL;
        /// UPDATE_TABLE_RESULT_HAD_DGF fills it afterwards.
        /// </summary>
        public const string INSERT_TABLE_RESULT_HAD_DGF = " INSERT OR REPLACE INTO RESULT " +
            "(SignatureSTA, TestQual, NumSejourHAD, NumSequentielSejour, NumSequenceNormalise, NumSousSequenceNormalise) " +
            "select  v.SignatureSTA, v.TestQual, t.NumSejourHAD, t.NumSequentielSejour, t.NumSequenceNormalise, t.NumSousSequenceNormalise " +
            "FROM VALO v, STA s, TRA t " +
            "WHERE v.SignatureSTA = s.SignatureSTA " +
            "AND s.NumSequentielSejourHAD = t.NumSequentielSejour " +
            "AND s.NumSequenceSejour = t.NumSequenceNormalise " +
            "AND s.NumSousSequence = t.NumSousSequenceNormalise";
        /// <summary>
        /// Sets NumAdminSejour from HPP by NumSejourHAD; rows without a match in HPP get NULL.
        /// </summary>
        public const string UPDATE_TABLE_RESULT_HAD_DGF =
            "update RESULT set " +
            " NumAdminSejour= (select NumAdminSejour from HPP where NumSejourHAD = RESULT.NumSejourHAD)";

        /// <summary>
        /// Six columns, without the administrative number. Use this when the HPP update has not
        /// been run.
        /// </summary>
        public const string SELECT_RESULT_HAD_DGF = "SELECT SignatureSTA, TestQual, NumSejourHAD, NumSequentielSejour, NumSequenceNormalise, NumSousSequenceNormalise " +
            "FROM RESULT";

        /// <summary>
        /// The same six columns plus NumAdminSejour as the seventh.
        /// </summary>
        public const string SELECT_RESULT_HAD_DGF_HPP = "SELECT SignatureSTA, TestQual, NumSejourHAD, NumSequentielSejour, NumSequenceNormalise, NumSousSequenceNormalise, NumAdminSejour " +
            "FROM RESULT";

        ///////////////
        // HAD OQN
        //////////////
        public const string CREATION_TABLE_RESULT_HAD_OQN =
            "CREATE TABLE RESULT (SignatureSTA varchar(33), TestQual varchar(100), NumEntree varchar(9), NumFacture varchar(9), NumSequenceNormalise varchar(4), NumSousSequenceNormalise varchar(4));" +
            "CREATE INDEX IDX_RESULT on RESULT(NumEntree, NumFacture, NumSequenceNormalise,NumSousSequenceNormalise); ";
        /// <summary>
        /// Four-key join between STA and TRA. The HAD OQN result table has no administrative number
        /// column, so no update follows.
        /// </summary>
        public const string INSERT_TABLE_RESULT_HAD_OQN = " INSERT OR REPLACE INTO RESULT " +
            "(SignatureSTA, TestQual, NumEntree, NumFacture, NumSequenceNormalise, NumSousSequenceNormalise) " +
            "select  v.SignatureSTA, v.TestQual, t.NumEntree, t.NumFacture, t.NumSequenceNormalise, t.NumSousSequenceNormalise " +
            "FROM VALO v, STA s, TRA t " +
            "WHERE v.SignatureSTA = s.SignatureSTA " +
            "AND s.NumSequentielEntree = t.NumSequentielEntree " +
            "AND s.NumSequentielFacture = t.NumSequentielFacture " +
            "AND s.NumSequence = t.NumSequenceNormalise " +
            "AND s.NumSousSequence = t.NumSousSequenceNormalise";
        /// <summary>
        /// Six columns, in the order of the RESULT table.
        /// </summary>
        public const string SELECT_RESULT_HAD_OQN = "SELECT SignatureSTA, TestQual, NumEntree, NumFacture, NumSequenceNormalise, NumSousSequenceNormalise " +
            "FROM RESULT";

        ///////////////////////
        // SSR
        ///////////////////////
        public const string CREATION_TABLE_RESULT_SSR =
            "CREATE TABLE RESULT (SignatureSTA varchar(20), TestQual varchar(100), NumAdmin varchar(20), NumSemaine varchar(6), NumSejour varchar(20));" +
                                                       "CREATE INDEX IDX_RESULT on RESULT(NumAdmin); ";

        /// <summary>
        /// The RESULT column SignatureSTA receives the SSR SignatureRHS. NumSejour receives
        /// STA.NumSeqRha, which is the link used by the following update.
        /// </summary>
        public const string INSERT_TABLE_RESULT_SSR = " INSERT OR REPLACE INTO RESULT (SignatureSTA, TestQual, NumAdmin, NumSemaine, NumSejour)" +
            " select  v.SignatureRHS, v.TestQual, t.NumAdmin, t.NumSemaine, s.NumSeqRha" +
            " FROM VALO v, STA s, TRA t " +
            " WHERE v.SignatureRHS = s.SignatureRHS " +
            " AND s.NumSeqRha = t.NumSeqRha AND s.NumSeqRhs = t.NumSeqRhs";

        /// <summary>
        /// Replaces NumAdmin, first copied from TRA, with HPP.NumAdmin for the same NumSejour.
        /// Where HPP has no such row the result becomes NULL.
        /// </summary>
        public const string UPDATE_TABLE_RESULT_NUMADMIN =
            "update RESULT set " +
            " NumAdmin= (select NumAdmin from HPP where NumSejour = RESULT.NumSejour)";

        /// <summary>
        /// Returns four columns and omits NumSejour, so readers must expect four positions.
        /// </summary>
        public const string SELECT_RESULT_SSR = "SELECT SignatureSTA, TestQual, NumAdmin, NumSemaine " +
            "FROM RESULT";

        ///////////////////////
        // PSY RPSA
        ///////////////////////
        public const string CREATION_TABLE_RESULT_PSY_RPSA =
            "CREATE TABLE RESULT (SignatureSTA varchar(20), TestQual varchar(100), NumSejour varchar(20), NumAdminSejour varchar(20), Ipp varchar(20));" +
                                                       "CREATE INDEX IDX_RESULT on RESULT(NumSejour); ";

        /// <summary>
        /// Matches VALORPSA.SignatureRHS to STA.SignatureRPS and the (NumSeq, NumSeqSequence) pair
        /// to TRA. NumAdminSejour is left empty for the update below.
        /// </summary>
        public const string INSERT_TABLE_RESULT_PSY_RPSA = " INSERT OR REPLACE INTO RESULT (SignatureSTA, TestQual, NumSejour, Ipp)" +
            " select  v.SignatureRHS, v.TestQual, t.NumSejour, t.Ipp" +
            " FROM VALORPSA v, STA s, TRA t " +
            " WHERE v.SignatureRHS = s.SignatureRPS " +
            " AND s.NumSeq = t.NumSeq AND s.NumSeqSequence = t.NumSeqSequence";

        /// <summary>
        /// Fills NumAdminSejour from HPP.NumAdmin where HPP.NumSejour equals the stay number copied
        /// from TRA; rows with no HPP match get NULL.
        /// </summary>
        public const string UPDATE_TABLE_RESULT_NUMADMINSEJOUR_PSY_RPSA =
            "update RESULT set " +
            " NumAdminSejour= (select NumAdmin from HPP where NumSejour = RESULT.NumSejour)";

        /// <summary>
        /// Five columns, ending with the patient identifier Ipp.
        /// </summary>
        public const string SELECT_RESULT_PSY_RPSA = "SELECT SignatureSTA, TestQual, NumSejour, NumAdminSejour, Ipp " +
            "FROM RESULT";

        /// <summary>
        /// Column names are case-insensitive in SQL, so numOrdre here is the same name as NumOrdre
        /// in the statements that use it.
        /// </summary>
        public const string CREATION_TABLE_RESULT_PSY_R3A =
            "CREATE TABLE RESULT_PSY_R3A (SignatureSTA varchar(20), numOrdre varchar(8), TestQual varchar(100), ModeLegalSoins varchar(1), DateActe varchar(8), NatureActe varchar(2), LieuActe varchar(3), Ipp varchar(20));" +
                                                   "CREATE INDEX IDX_RESULT_PSY_R3A on RESULT_PSY_R3A(numOrdre); ";

        /// <summary>
        /// Joins on NumOrdre only. Each R3A act yields one row for each matching signature,
        /// carrying the act details from TRA_R3A.
        /// </summary>
        public const string INSERT_TABLE_RESULT_PSY_R3A = " INSERT OR REPLACE INTO RESULT_PSY_R3A (SignatureSTA, numOrdre, TestQual, ModeLegalSoins, DateActe, NatureActe, LieuActe, Ipp)" +
            " select  v.SignatureRHS, t.NumOrdre, v.TestQual, t.ModeLegalSoins, t.DateActe, t.NatureActe, t.LieuActe, t.Ipp" +
            " FROM VALOR3A v, STA_R3A s, TRA_R3A t " +
            " WHERE v.SignatureRHS = s.SignatureR3A " +
            " AND s.NumOrdre = t.NumOrdre";

        /// <summary>
        /// Eight columns, in the order of the RESULT_PSY_R3A table.
        /// </summary>
        public const string SELECT_RESULT_PSY_R3A = "SELECT SignatureSTA, numOrdre, TestQual, ModeLegalSoins, DateActe, NatureActe, LieuActe, Ipp " +
            "FROM RESULT_PSY_R3A";
    }
}
