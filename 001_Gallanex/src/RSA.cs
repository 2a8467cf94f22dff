using System;
using System.Linq;
using System.Text;

namespace Gallanex
{
    /// <summary>
    /// Classe d'encodage / décodage en RSA
    /// </summary>
    public sealed class RSA
    {
        #region Attributs privés ou protégés

        /// <summary>
        /// Un objet RSA Crypto
        /// </summary>
        private System.Security.Cryptography.RSACryptoServiceProvider RSACryptoServiceProvider;
        /// <summary>
        /// Un encodeur
        /// </summary>
        private UnicodeEncoding Encoder;

        private int encryptedBlockSize;

        private int decryptedBlockSize;

        #endregion
        #region Constructeurs        

        /// <summary>
        /// Appelle le RSA Init sans paramètres
        /// </summary>
        public RSA()
        {
            this.RSACryptoServiceProvider = new System.Security.Cryptography.RSACryptoServiceProvider();
            this.Encoder = new UnicodeEncoding();
            this.RSAInit();
        }

        /// <summary>
        /// Appelle le RSA Init avec le paramètre xmlPublicKey
        /// </summary>
        /// <param name="xmlPublicKey">Clé publique (en xml)</param>
        public RSA(string xmlPublicKey)
        {
            this.RSACryptoServiceProvider = new System.Security.Cryptography.RSACryptoServiceProvider();
            this.Encoder = new UnicodeEncoding();
            this.RSACryptoServiceProvider.FromXmlString(xmlPublicKey);
            this.RSAInit();
        }
        #endregion

        private void RSAInit()
        {
            this.encryptedBlockSize = this.RSACryptoServiceProvider.KeySize / 8;
            this.decryptedBlockSize = encryptedBlockSize - 11;
        }

        /// <summary>
        /// Récupère la clé publique sous forme de chaîne de caractère
        /// </summary>
        public string PublicKey
        {
            get
            {
                return this.RSACryptoServiceProvider.ToXmlString(false);
            }
        }

        #region Méthodes privées
        //Copie d'un tableau de byte d'un tableau dans un autre tableau de byte à des endroits bien précis
        //Tableau source "source", endroit source à partir duquel il faut copier les octets "sourceOffset", tableau de destination "destination", endroit où copier les données "destinationOffset" et longueur du tableau "longueur"
        /// <summary>
        /// Copie d'un tableau de byte d'un tableau dans un autre tableau de byte à des endroits bien précis
        /// </summary>
        /// <param name="source">Tableau source</param>
        /// <param name="sourceOffset">Endroit source à partir duquel il faut copier les octets</param>
        /// <param name="destination">Tableau de destination</param>
        /// <param name="destinationOffset">Endroit où copier les données</param>
        /// <param name="length">Longueur du tableau</param>
        public void CopyByteArray(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length)
        {
            if (sourceOffset + length > source.Length)
                length = source.Length - sourceOffset;

            if (destinationOffset + length > destination.Length)
                length = destination.Length - destinationOffset;

            for (int i=0; i<length; i++)
            {
                destination[destinationOffset] = source[sourceOffset];
                destinationOffset++;
                sourceOffset++;
            }
        }

        //Récupère un tableau de byte d'un tableau source avec une longueur à partir d'une position bien précise "offset" pour une longueur "length"
        /// <summary>
        /// Récupère un tableau de byte d'un tableau source avec une longueur à partir d'une position bien précise
        /// </summary>
        /// <param name="array">Tableau</param>
        /// <param name="offset">position bien précise</param>
        /// <param name="length">Longueur du tableau source</param>
        /// <returns></returns>
        public byte[] GetByteArrayRange(byte[] array, int offset, int length)
        {
            if (offset > array.Length)
                return new byte[0];

            if (offset + length > array.Length)
                length = array.Length - offset;

            byte[] buffer = new byte[length];
            CopyByteArray(array, offset, buffer, 0, length);
            return buffer;
        }
        #endregion

        #region Solution originale
        /// <summary>
        /// Encode un tableau de byte
        /// </summary>
        /// <param name="data">Tableau à encoder</param>
        /// <returns>Tableau encodé</returns>
        public byte[] Encrypt(byte[] data)
        {            
            if (data.Length == 0)
                return data;
            int encryptedBlockSize = this.RSACryptoServiceProvider.KeySize / 8;
            int decryptedBlockSize = encryptedBlockSize - 11;
            int numberOfEncryptedBlocks = data.Length / decryptedBlockSize;
            if (data.Length % decryptedBlockSize > 0)
                numberOfEncryptedBlocks++;

            byte[] encrytedData = new byte[encryptedBlockSize * numberOfEncryptedBlocks];

            for (int j=0; j<numberOfEncryptedBlocks; j++)
            {
                int offset = j * decryptedBlockSize;
                int end = offset + decryptedBlockSize - 1;
                byte[] encryptedBlock = this.RSACryptoServiceProvider.Encrypt(this.GetByteArrayRange(data, offset, end - offset + 1), false);
                this.CopyByteArray(encryptedBlock, 0, encrytedData, j * encryptedBlockSize, encryptedBlockSize);
            }
            return encrytedData;
        }

        public int Encrypt (byte[] src, int srcOffset, int srcLength, byte[] dst)
        {
            if (src.Length == 0 || srcLength == 0 || RSACryptoServiceProvider == null)
                return 0;
            int numberOfEncryptedBlocks = srcLength / decryptedBlockSize;
            if (srcLength % decryptedBlockSize > 0)
                numberOfEncryptedBlocks++;

            int encryptedLength = numberOfEncryptedBlocks * encryptedBlockSize;

            if (dst.Length < encryptedLength)
                throw new Exception("Le buffer est trop petit pour le contenu.");

            int i = 0;
            int copyOffset = srcOffset;
            int outIndex = 0;
            while (i < numberOfEncryptedBlocks)
            {
                var encryptedBlock = this.RSACryptoServiceProvider.Encrypt(GetByteArrayRange(src, copyOffset, Math.Min(decryptedBlockSize, srcOffset + srcLength - copyOffset)), false);
                CopyByteArray(encryptedBlock, 0, dst, outIndex, encryptedBlockSize);
                i++;
                copyOffset += decryptedBlockSize;
                outIndex += encryptedBlockSize;
            }
            return encryptedLength;
        }

        /// <summary>
        /// Décode un tableau de byte
        /// </summary>
        /// <param name="data">Tableau à décoder</param>
        /// <returns>Tableau décodé</returns>
        public byte[] Decrypt(byte[] data)
        {
            if (data.Length == 0 || RSACryptoServiceProvider == null)
                return new byte[0];
            byte[] lastBlock = new byte[decryptedBlockSize];
            int lastDecryptedLength = Decrypt(data, data.Length - encryptedBlockSize, encryptedBlockSize, lastBlock);
            byte[] decryptedData = new byte[(decryptedBlockSize * (data.Length / encryptedBlockSize - 1)) + lastDecryptedLength];
            CopyByteArray(lastBlock, 0, decryptedData, decryptedData.Length - lastDecryptedLength, lastDecryptedLength);
            this.Decrypt(data, 0, data.Length - encryptedBlockSize, decryptedData);
            return decryptedData;
        }

        /// <summary>
        /// Décode un tableau de byte
        /// </summary>
        /// <param name="src">Tableau à décoder</param>
        /// <param name="srcOffset">Position de départ dans le tableau à décoder</param>
        /// <param name="srcLength">Longueur à décoder</param>
        /// <param name="dst">Tableau décodé</param>
        /// <returns>Nombre d'octets décodés</returns>
        public int Decrypt(byte[] src, int srcOffset, int srcLength, byte[] dst)
        {
            if (src.Length == 0 || srcLength == 0 || RSACryptoServiceProvider == null)
                return 0;
            if (srcLength % encryptedBlockSize > 0)
                throw new Exception("La taille du bloc de données doit être un multiple de " + encryptedBlockSize + ".");
            int dstIndex = 0;
            int blocksCount = srcLength / encryptedBlockSize;
            byte[] inBlock = new byte[encryptedBlockSize];
            for (int i = 0; i < blocksCount; i++)
            {
                int copyOffset = srcOffset + (i * encryptedBlockSize);
                CopyByteArray(src, copyOffset, inBlock, 0, encryptedBlockSize);
                byte[] outBlock = this.RSACryptoServiceProvider.Decrypt(inBlock, false);
                CopyByteArray(outBlock, 0, dst, dstIndex, outBlock.Length);
                dstIndex += outBlock.Length;
            }
            return dstIndex;
        }

        /// <summary>
        /// Décode une chaîne de caractère
        /// </summary>
        /// <param name="data">La chaine de caractères</param>
        /// <returns>La chaîne décodée</returns>
        public string Decrypt(string data)
        {
            if (data.Equals(string.Empty))
                return string.Empty;
           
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
    }
}
