using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Gallanex
{
    #region Classe
    /// <summary>
    /// Classe pour crypter ou décrypter avec Rijndael
    /// </summary>
    public sealed class Rijndael
    {
        #region Structure

        /// <summary>
        /// Structure de clés rijndael
        /// </summary>
        public sealed class Keys
        {
            #region Attributs privés ou protégés

            /// <summary>
            /// Un objet qui retourne les clés rijndael
            /// </summary>
            private RijndaelManaged rijndaelManaged;     
            #endregion

            /// <summary>
            /// Un objet qui retourne les clés rijndael
            /// </summary>
            internal RijndaelManaged GetRijndaelManaged
            {
                get
                {
                    return rijndaelManaged;
                }
            }

        #region Constructeurs

            /// <summary>
            /// Constructeur par défaut
            /// </summary>
            public Keys()
            {
                this.rijndaelManaged = new RijndaelManaged();
                this.rijndaelManaged.GenerateKey();
                this.rijndaelManaged.GenerateIV();
            }

            /// <summary>
            /// Constructeur à partir d'une clé
            /// </summary>
            /// <param name="key">La clé</param>
            public Keys(byte[] key)
            {
                this.rijndaelManaged = new RijndaelManaged();

                byte[] _Key = new byte[this.rijndaelManaged.Key.Length];
                for (int i = 0; i < this.rijndaelManaged.Key.Length; i++)
                {
                    _Key[i] = key[i];
                }
                this.rijndaelManaged.Key = _Key;

                _Key = new byte[this.rijndaelManaged.IV.Length];
                for (int i = 0; i < this.rijndaelManaged.IV.Length; i++)
                {
                    _Key[i] = key[i + this.rijndaelManaged.Key.Length];
                }
                this.rijndaelManaged.IV = _Key;
            }
        #endregion

            /// <summary>
            /// Taille de la structure
            /// </summary>
            public int Size
            {
                get
                {
                    return this.rijndaelManaged.Key.Length + this.rijndaelManaged.IV.Length;
                }
            }

        #region Méthodes publiques

            /// <summary>
            /// Une implicit conversion 
            /// </summary>
            /// <param name="key">La clé</param>
            /// <returns>La structure des clés</returns>
            public static implicit operator Keys(byte[] key)
            {
                return new Keys(key);
            }

            /// <summary>
            /// Une implicit conversion 
            /// </summary>
            /// <param name="key">La clé</param>
            /// <returns>La structure des clés</returns>
            public static implicit operator byte[](Keys key)
            {
                byte[] _Key = new byte[key.Size];
                key.rijndaelManaged.Key.CopyTo(_Key, 0);
                key.rijndaelManaged.IV.CopyTo(_Key, key.rijndaelManaged.Key.Length);
                return _Key;
            }
        #endregion
        }
        #endregion        

        #region Attributs privés ou protégés

        /// <summary>
        /// Un encodeur pour la chaîne à crypter ou à décrypter
        /// </summary>
        private UnicodeEncoding Encoder;

        /// <summary>
        /// Le jeu de clés
        /// </summary>
        private Keys keys;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public Rijndael()
        {
            this.Encoder  = new UnicodeEncoding();
            this.keys = new Keys();
        }

        /// <summary>
        /// Constructeur à partir d'une clé existante
        /// </summary>
        /// <param name="keys">Clé existante</param>
        public Rijndael(Keys keys)
        {
            this.Encoder = new UnicodeEncoding();
            this.keys = keys;
        }
        #endregion

        #region Propriétés publiques

        /// <summary>
        /// UsedKeys
        /// </summary>
        public Keys UsedKeys
        {
            get 
            {
                return this.keys;
            }

            set
            {
                this.keys = value;
            }
        }
        #endregion

        #region Méthodes publiques

        #region Solution originale
        /// <summary>
        /// Encode un tableau de byte
        /// </summary>
        /// <param name="data">Tableau à encoder</param>
        /// <returns>Tableau encodé</returns>
        public byte[] Encrypt(byte[] data)
        {
            using ICryptoTransform encryptor = this.keys.GetRijndaelManaged.CreateEncryptor(this.keys.GetRijndaelManaged.Key, this.keys.GetRijndaelManaged.IV);

            using System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();

            using CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            csEncrypt.Write(data, 0, data.Length);

            csEncrypt.FlushFinalBlock();

            return msEncrypt.ToArray();
        }

        /// <summary>
        /// Décode un tableau de byte
        /// </summary>
        /// <param name="data">Tableau à décoder</param>
        /// <returns>Tableau décodé</returns>
        public byte[] Decrypt(byte[] data)
        {
            using ICryptoTransform decryptor = this.keys.GetRijndaelManaged.CreateDecryptor(this.keys.GetRijndaelManaged.Key, this.keys.GetRijndaelManaged.IV);

            using CryptoStream csDecrypt = new CryptoStream(new System.IO.MemoryStream(data), decryptor, CryptoStreamMode.Read);

            byte[] decrypted = new byte[data.Length];

            // Read until the stream ends, then keep only the bytes read (the padding is not data).
            int read = 0, count;
            while ((count = csDecrypt.Read(decrypted, read, decrypted.Length - read)) > 0)
                read += count;
            Array.Resize(ref decrypted, read);

            return decrypted;
        }

        /// <summary>
        /// Décode une chaîne de caractère
        /// </summary>
        /// <param name="data">La chaine de caractères</param>
        /// <returns>La chaîne décodée</returns>
        public string Decrypt(string data)
        {
            string[] Codes = data.Split('\\');
            if (Codes.Length != 0)
            {
                byte[] _Data = new byte[Codes.Length];
                for (int i = 0; i < Codes.Length; i++)
                {
                    if (!byte.TryParse(Codes[i], out _Data[i]))
                    {
                        throw new Exception(this.GetType().Name + " : DecodageImpossible");
                    }
                }
                return Encoder.GetString(this.Decrypt(_Data));
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Encode une chaîne de caractère
        /// </summary>
        /// <param name="data">La chaine de caractères</param>
        /// <returns>La chaîne encodée</returns>
        public string Encrypt(string data)
        {
            byte[] _Data = this.Encrypt(Encoder.GetBytes(data));
            StringBuilder Result = new StringBuilder();
            for (int i = 0; i < _Data.Length; i++)
            {
                if (Result.Length > 0)
                {
                    Result.Append("\\");
                }
                Result.Append(_Data[i].ToString());
            }
            return Result.ToString();
        }
        #endregion                
        #endregion        
    }
    #endregion
}
