using System;
using System.IO;

namespace Gallanex
{
    public class XorCryptStream : Stream
    {
        #region Attributs privés

        /// <summary>
        /// Cryptage
        /// </summary>
        private byte[] key;
        private static readonly byte[] salt = System.Text.Encoding.ASCII.GetBytes("Salty McSalterson :')");
        private int keyLength;

        /// <summary>
        /// Stream
        /// </summary>
        private Stream stream;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="stream">Stream</param>
        /// <param name="key">Cryptage</param>
        public XorCryptStream(Stream stream, byte[] key)
        {
            this.key = Crypt(key, salt);
            keyLength = this.key.Length;
            this.stream = stream;
        }
        #endregion

        #region Méthodes privées

        /// <summary>
        /// Cryptage
        /// </summary>
        /// <param name="data">Données</param>
        /// <param name="key">Clé</param>
        /// <returns>Données cryptées</returns>
        public static byte[] Crypt (byte[] data, byte[] key)
        {
            var output = new byte[data.Length];
            for (int i = 0; i < output.Length; i++)
                output[i] = (byte)(data[i] ^ key[i % key.Length]);
            return output;
        }

        /// <summary>
        /// Cryptage
        /// </summary>
        /// <param name="data">Données</param>
        /// <param name="key">Clé</param>
        /// <returns>Données cryptées</returns>
        public static string Crypt(string data, string key)
        {
            var output = new char[data.Length];
            for (int i = 0; i < data.Length; i++)
                output[i] = (char)(data[i] ^ key[i % key.Length]);
            return new string(output);
        }
        #endregion

        #region Héritage de stream

        /// <summary>
        /// Lecture
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return stream.CanRead;
            }
        }

        /// <summary>
        /// Recherche
        /// </summary>
        public override bool CanSeek
        {
            get 
            {
                return stream.CanSeek;
            }
        }

        /// <summary>
        /// Ecriture
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return stream.CanWrite;
            }
        }

        /// <summary>
        /// Vidage
        /// </summary>
        public override void Flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// Longueur
        /// </summary>
        public override long Length
        {
            get 
            {
                return stream.Length;
            }
        }

        /// <summary>
        /// Position
        /// </summary>
        public override long Position
        {
            get
            {
                return stream.Position;
            }
            set
            {
                stream.Position = value;
            }
        }

        /// <summary>
        /// Décryptage
        /// </summary>
        /// <param name="buffer">Buffer</param>
        /// <param name="offset">Offset</param>
        /// <param name="count">Nb</param>
        /// <returns>Code retour</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var localBuffer = new byte[count];
            long cachedPosition = stream.Position;
            var result = stream.Read(localBuffer, 0, count);
            for (int i = 0; i < result; i++)
                buffer[offset + i] = (byte)(localBuffer[i] ^ key[(i + cachedPosition) % keyLength]);
            return result;
        }

        /// <summary>
        /// Ecriture
        /// </summary>
        /// <param name="buffer">Buffer</param>
        /// <param name="offset">Offset</param>
        /// <param name="count">Nb</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            var localBuffer = new byte[count];
            for (int i = 0; i < count; i++)
                localBuffer[i] = (byte)(buffer[offset + i] ^ key[(i + this.Position) % keyLength]);
            stream.Write(localBuffer, 0, count);
        }

        /// <summary>
        /// Demande de lecture à une position
        /// </summary>
        /// <param name="offset">Position</param>
        /// <param name="origin">Depuis ?</param>
        /// <returns>Code retour</returns>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        /// <summary>
        /// Définir la longueur du flux
        /// </summary>
        /// <param name="value">Longueur</param>
        public override void SetLength(long value)
        {
            stream.SetLength(value);
        }
        #endregion
    }
}
