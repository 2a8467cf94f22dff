using System;
using System.Dynamic;

namespace Gallanex
{
    /// <summary>
    /// Classe pour connaître les infos qui concernent la connexion
    /// </summary>
    public class ConnexionInfos
    {
        #region Attributs privés
        /// <summary>
        /// Environnement de Mise à jour Produit
        /// </summary>
        private static TypeEnv TypePmsi;

        /// <summary>
        /// Url de connexion à l'api
        /// </summary>
        private static string UrlApi;

        /// <summary>
        /// Login / pwd encodés
        /// </summary>
        private static string encodeLoginPwd;
        #endregion

        #region Attributs publics
        /// <summary>
        /// Url du profil à contacter pour récupérer la liste des profils de l'utilisateur
        /// </summary>
        public static string UrlProfil = "https://valid-api.example/profil-api/v2/agent/profils";

        /// <summary>
        /// Profil sélectionné
        /// </summary>
        private static Profil selectedProfil;

        /// <summary>
        /// On enregistre le type de déconnexion
        /// Si elle est de type AUTO, on fait la vérification des update en démarrant
        /// Si elle est de type MANUELLE, on fait la vérification des update à la deconnexion
        /// </summary>
        private static TypeDeconnexion typeDeconnexion = TypeDeconnexion.NONE;
        #endregion

        #region Propriétés publiques
        /// <summary>
        /// Propriété qui permet de le récupérer en static
        /// </summary>
        public static TypeEnv EnvPmsi
        {
            get
            {
                return TypePmsi;
            }

            set
            {
                TypePmsi = value;
                
                if (TypePmsi == TypeEnv.DEVEL)
                    Url = EnvironnementUrl.DEVEL;
                else if (TypePmsi == TypeEnv.VALID)
                    Url = EnvironnementUrl.VALID;
                else
                    Url = EnvironnementUrl.PRODUCTION;
            }
        }

        /// <summary>
        /// Propriété qui permet de récupérer ou de set l'url API
        /// </summary>
        public static string Url
        {
            get
            {
                return UrlApi;
            }

            set
            {
                UrlApi = value;
            }
        }

        /// <summary>
        /// Propriété qui permet de récupérer ou de set l'encodage des login / pwd
        /// </summary>
        public static string EncodeLoginPwd
        {
            get
            {
                return encodeLoginPwd;
            }

            set
            {
                encodeLoginPwd = value;
            }
        }

        /// <summary>
        /// Profil sélectionné
        /// </summary>
        public static Profil SelectedProfil
        {
            get
            {
                return selectedProfil;
            }

            set
            {
                selectedProfil = value;
            }
        }

        /// <summary>
        /// Type de déconnexion
        /// </summary>
        public static TypeDeconnexion TypeDeconnexion
        {
            get
            {
                return typeDeconnexion;
            }

            set
            {
                typeDeconnexion = value;
            }
        }
        #endregion

    }
}
