// Stand-in for Quatevia.ePMSI.ePmsiInfo.Archive (the maker's e-PMSI client library is not available).
// SearchBackUpFile looks in DossierSauvegarde for the archive of a FINESS, year and period: a file named
// "<finess>.<annee>.<periode>.*" with one of the filtered extensions, whose SHA-256 (lower-case hex) is
// the signature e-PMSI gives for the validated archive. It returns that file's path.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Quatevia.ePMSI.ePmsiInfo
{
    public class Archive
    {
        public string[] ExtensionsFiltrees { get; set; } = new string[0];
        public string DossierSauvegarde { get; set; }
        public string RepertoireTmp { get; set; }

        public string SearchBackUpFile(string finess, string annee, string periode, string signatureArchive)
        {
            if (string.IsNullOrEmpty(DossierSauvegarde) || !Directory.Exists(DossierSauvegarde))
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.DossierSauvegardeInexistant, "Dossier de sauvegarde inexistant : " + DossierSauvegarde);
            string[] candidates = Directory.GetFiles(DossierSauvegarde, finess + "." + annee + "." + periode + ".*")
                .Where(f => ExtensionsFiltrees.Contains(Path.GetExtension(f).TrimStart('.').ToUpperInvariant()))
                .ToArray();
            if (candidates.Length == 0)
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.ArchiveIntrouvable, "Archive introuvable");
            string found = candidates.FirstOrDefault(f => string.Equals(Signature(f), signatureArchive, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                throw new EPmsiInfoException(EPmsiInfoException.CodErreur.SignatureInvalide, "Signature de l'archive invalide");
            return found;
        }

        private static string Signature(string file)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(file))
                return string.Concat(sha.ComputeHash(stream).Select(b => b.ToString("x2")));
        }
    }
}
