/*
 * Checks that CtrlFinessSrv reads a referential file of semicolon-separated lines in its 11, 14
 * and 15-column layouts, and how it searches and filters the loaded rows. Each test writes its
 * lines with Referential into an AES-encrypted temporary file and builds the service from that
 * path. Load errors surface as an Exception whose message names a key. The three sample lines
 * share identifiers, so the pair and column lookups can tell the rows apart.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Quatevia.ControlFiness;
using Xunit;

public class CtrlFinessSrvTests
{
    const string L11 = "310000011;310000001;310000029;CLINIQUE;1;1;0;0;R01;1;2018";
    const string L14 = "310000011;310000001;310000037;SITE B;1;1;1;0;1;0;R01;1;2021;PRIVE";
    const string L15 = "690000012;690000002;690000020;CH;1;1;1;1;0;1;1;R02;2;2023;PUBLIC";

    // Writes the lines encrypted as the RijndaelSimple stand-in reads them:
    // Base64(IV || AES-256-CBC), key = SHA-256 of the key string.
    static string Referential(params string[] lines)
    {
        using (var aes = Aes.Create())
        using (var sha = SHA256.Create())
        {
            // The key is the 32-byte SHA-256 hash of the key string, which makes it an AES-256
            // key.
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("CLE_DECHIFFREMENT_REFERENTIEL"));
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(string.Join("\r\n", lines));
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            string path = Path.GetTempFileName();
            // The IV is written ahead of the ciphertext so the reader can split it off before
            // decrypting.
            File.WriteAllText(path, Convert.ToBase64String(aes.IV.Concat(cipher).ToArray()));
            return path;
        }
    }

    static CtrlFinessSrv Load(params string[] lines) => new CtrlFinessSrv(Referential(lines));

    /// <summary>
    /// Returns only the message, which the tests compare in full.
    /// </summary>
    static string LoadError(params string[] lines) => Assert.Throws<Exception>(() => Load(lines)).Message;

    [Fact]
    public void Load_reads_every_layout_into_its_fields()
    {
        var rows = Load(L11, L14, L15).LstFinessReferentiel;

        Assert.Equal(3, rows.Count);
        // In the 11-column line, column 4 maps to McoActivity, 5 to RehabilitationCare, 6 to
        // HadCare and 7 to PsychiatryCare, followed by IdRes, Niveau and Annee; McoAce, Mco_Smur
        // and McoUrgency are filled with "0".
        Assert.Equal(new[] { "1", "0", "0", "0", "1", "0", "0", "R01", "1", "2018" },
            new[] { rows[0].McoActivity, rows[0].McoAce, rows[0].Mco_Smur, rows[0].McoUrgency, rows[0].RehabilitationCare, rows[0].HadCare, rows[0].PsychiatryCare, rows[0].IdRes, rows[0].Niveau, rows[0].Annee });
        // The 11-column layout has no type column, so TypeEtab stays null.
        Assert.Null(rows[0].TypeEtab);
        // The 14-column line adds McoAce and Mco_Smur in columns 5 and 6 and TypeEtab last, but
        // has no urgency column (filled with "0"), so columns 7 to 9 are rehabilitation, home care
        // and psychiatry.
        Assert.Equal(new[] { "1", "1", "1", "0", "0", "1", "0", "R01", "1", "2021", "PRIVE" },
            new[] { rows[1].McoActivity, rows[1].McoAce, rows[1].Mco_Smur, rows[1].McoUrgency, rows[1].RehabilitationCare, rows[1].HadCare, rows[1].PsychiatryCare, rows[1].IdRes, rows[1].Niveau, rows[1].Annee, rows[1].TypeEtab });
        // The 15-column line holds every flag in columns 4 to 10, with McoUrgency in column 7.
        Assert.Equal(new[] { "1", "1", "1", "1", "0", "1", "1", "R02", "2", "2023", "PUBLIC" },
            new[] { rows[2].McoActivity, rows[2].McoAce, rows[2].Mco_Smur, rows[2].McoUrgency, rows[2].RehabilitationCare, rows[2].HadCare, rows[2].PsychiatryCare, rows[2].IdRes, rows[2].Niveau, rows[2].Annee, rows[2].TypeEtab });
    }

    [Fact]
    public void Search_by_column_returns_the_exact_matches_and_an_empty_list_for_none()
    {
        var srv = Load(L11, L14, L15);

        // Two rows share 310000001 in that column, and both come back in file order.
        Assert.Equal(new[] { "310000029", "310000037" }, srv.RechListFinessParCol(NomColonne.noFinessJur, "310000001").Select(r => r.NoFinessEta));
        // Only the 15-column row has urgency set; the other two hold "0".
        Assert.Equal("690000020", srv.RechListFinessParCol(NomColonne.Emergency, "1").Single().NoFinessEta);
        // The value is matched exactly as given, so a leading space finds nothing.
        Assert.Empty(srv.RechListFinessParCol(NomColonne.annee, " 2023"));
        // An unknown column gives null rather than an empty list.
        Assert.Null(srv.RechListFinessParCol((NomColonne)99, "1"));
    }

    [Fact]
    public void ExistFiness_needs_the_pair_and_the_active_flag_of_the_field()
    {
        var srv = Load(L11, L14, L15);

        // The first two arguments must sit in the same row, and the field then picks which flag of
        // that row must be "1".
        Assert.True(srv.ExistFiness("310000011", "310000029", Champ.Rehabilitation));
        Assert.False(srv.ExistFiness("310000011", "310000029", Champ.HomeCare));
        // the 11-column layout has no ACE flag: filled with "0", it never matches
        Assert.False(srv.ExistFiness("310000011", "310000029", Champ.AcuteAce));
        Assert.True(srv.ExistFiness("310000011", "310000037", Champ.AcuteAce));
        // 690000020 exists, but under another first identifier, so the pair fails.
        Assert.False(srv.ExistFiness("310000011", "690000020", Champ.Acute));
        Assert.True(srv.ExistFiness("690000012", "690000020", Champ.Emergency));
    }

    [Fact]
    public void ExistFinessAnnee_also_needs_the_year()
    {
        var srv = Load(L11, L14, L15);

        Assert.True(srv.ExistFinessAnnee("690000012", "690000020", Champ.Psychiatry, "2023"));
        // The right pair and flag with another year fails.
        Assert.False(srv.ExistFinessAnnee("690000012", "690000020", Champ.Psychiatry, "2022"));
        // Rehabilitation is "0" in that row, so the right year is not enough.
        Assert.False(srv.ExistFinessAnnee("690000012", "690000020", Champ.Rehabilitation, "2023"));
    }

    [Fact]
    public void Ssr_comparer_keys_on_identifiers_ssr_and_year_only()
    {
        // Arguments follow the 11-column order: three identifiers, name, MCO, SSR, HAD,
        // psychiatry, IdRes, Niveau and year.
        var a = new CtrlFiness("1", "2", "3", "X", "1", "1", "0", "0", "R", "1", "2020");
        var otherMco = new CtrlFiness("1", "2", "3", "X", "0", "1", "1", "1", "S", "2", "2020");
        var otherSsr = new CtrlFiness("1", "2", "3", "X", "1", "0", "0", "0", "R", "1", "2020");
        var cmp = new CtrlFinessComparerSSR();

        // otherMco differs in MCO, HAD, psychiatry, IdRes and Niveau yet counts as equal and has
        // the same hash.
        Assert.True(cmp.Equals(a, otherMco));
        Assert.Equal(cmp.GetHashCode(a), cmp.GetHashCode(otherMco));
        Assert.False(cmp.Equals(a, otherSsr));
        Assert.False(cmp.Equals(a, null));
        // a and otherMco collapse into one entry, leaving two distinct ones.
        Assert.Equal(2, new[] { a, otherMco, otherSsr }.Distinct(cmp).Count());
    }

    [Theory]
    [InlineData(L11, 0, "MSG_FIN_PMSI_VIDE")]
    [InlineData(L11, 5, "MSG_SSR_VIDE")]
    [InlineData(L11, 9, "MSG_NIVEAU_VIDE")]
    [InlineData(L14, 5, "MSG_MCO_ACE_VIDE")]
    [InlineData(L14, 6, "MSG_SMUR_VIDE")]
    [InlineData(L14, 12, "MSG_ANNEE_VIDE")]
    [InlineData(L15, 10, "MSG_PSY_VIDE")]
    [InlineData(L15, 11, "MSG_ID_RES_VIDE")]
    public void Each_layout_rejects_an_empty_required_column(string line, int column, string key)
    {
        // The blanked line is loaded after a valid L11 line, so the error comes from the second
        // line.
        var cols = line.Split(';');
        cols[column] = "";

        // The message is the fixed prefix, then the key, then a newline.
        Assert.Equal("Erreur dans le chargement du référentiel des finess : " + key + "\n", LoadError(L11, string.Join(";", cols)));
    }

    [Fact]
    public void Optional_columns_may_be_empty()
    {
        // The name column is empty on every line; the 11-column line also has an empty year, and
        // the longer lines an empty type.
        var rows = Load(
            "1;2;3;;1;1;0;0;R;1;",
            "1;2;3;;1;1;1;0;1;0;R;1;2021;",
            "1;2;3;;1;1;1;1;0;1;1;R;2;2023;").LstFinessReferentiel;

        // An empty type reads back as "" in the longer layouts but stays null in the 11-column
        // one.
        Assert.Equal(new[] { null, "", "" }, rows.Select(r => r.TypeEtab));
    }

    [Fact]
    public void Urgency_is_required_in_the_15_column_layout_from_2023_only()
    {
        // Urgency (column 7) is blank in both lines, and only the 2023 line is refused.
        Assert.Equal("2022", Load("1;2;3;;1;1;1;;0;1;1;R;2;2022;").LstFinessReferentiel.Single().Annee);
        Assert.Contains("MSG_URG_VIDE", LoadError("1;2;3;;1;1;1;;0;1;1;R;2;2023;"));
    }

    [Fact]
    public void Quotes_and_tabs_are_stripped_from_every_column()
    {
        // Quotes surround the first column and the name, a tab sits inside the name and another
        // before the year.
        var row = Load("\"310000011\";310000001;310000029;\"CLINIQUE\tDU LAC\";1;1;0;0;R01;1;\t2018").LstFinessReferentiel.Single();

        Assert.Equal("310000011", row.Finesspmsi);
        // The tab is removed, not replaced, so the two words join.
        Assert.Equal("CLINIQUEDU LAC", row.RaiSocEt);
        Assert.Equal("2018", row.Annee);
    }

    [Fact]
    public void A_line_without_delimiter_or_with_a_column_count_of_no_layout_stops_the_load()
    {
        // A line with no semicolon and a 12-column line both give the generic !!! key.
        Assert.Equal("Erreur dans le chargement du référentiel des finess : !!!\n", LoadError(L11, "310000011"));
        Assert.Equal("Erreur dans le chargement du référentiel des finess : !!!\n", LoadError(L11, L11 + ";X"));
    }
}
