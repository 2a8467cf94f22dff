/*
 * Drives CtrlFinessSrv from the command line: its constructor reads the file named first, then one
 * column search and two existence checks run against the loaded rows, and each result is printed.
 * The column and champ arguments go through Enum.Parse, which is case-sensitive, so a name that is
 * not a member throws.
 */
using System;
using Quatevia.ControlFiness;

// Loads a referential file, searches one column and asks ExistFiness / ExistFinessAnnee.
// Usage: ControlFiness.exe <file> <column> <value> <finessPmsi> <noFinessEta> <champ> <annee>
class Program
{
    static int Main(string[] args)
    {
        // All seven arguments must be present before anything is loaded; with fewer, the usage is
        // printed and the exit code is 1. Extra arguments are ignored.
        if (args.Length < 7)
        {
            Console.WriteLine("usage: ControlFiness.exe <file> <column> <value> <finessPmsi> <noFinessEta> <champ> <annee>");
            return 1;
        }
        var srv = new CtrlFinessSrv(args[0]);
        Console.WriteLine($"{srv.LstFinessReferentiel.Count} rows loaded");
        var column = (NomColonne)Enum.Parse(typeof(NomColonne), args[1]);
        var rows = srv.RechListFinessParCol(column, args[2]);
        Console.WriteLine($"{column} = {args[2]}: {rows.Count} row(s)");
        foreach (var r in rows)
            Console.WriteLine($"  {r.Finesspmsi} {r.NoFinessJur} {r.NoFinessEta} '{r.RaiSocEt}' MCO={r.McoActivity} ACE={r.McoAce} SMUR={r.Mco_Smur} URG={r.McoUrgency} SSR={r.RehabilitationCare} HAD={r.HadCare} PSY={r.PsychiatryCare} {r.IdRes} {r.Niveau} {r.Annee} '{r.TypeEtab}'");
        var champ = (Champ)Enum.Parse(typeof(Champ), args[5]);
        Console.WriteLine($"ExistFiness({args[3]}, {args[4]}, {champ}) = {srv.ExistFiness(args[3], args[4], champ)}");
        Console.WriteLine($"ExistFinessAnnee({args[3]}, {args[4]}, {champ}, {args[6]}) = {srv.ExistFinessAnnee(args[3], args[4], champ, args[6])}");
        return 0;
    }
}
