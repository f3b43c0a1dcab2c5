/*
 * Computes SHA-256 digests of a stream or of a string's UTF-8 bytes, and compares two digests byte
 * by byte. The stream overload sets Position back to zero after hashing so the caller can read the
 * stream again, which requires a seekable stream.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace TableEngine.Helpers
{
    public class Hash
    {       
        public static byte[] ComputeHash(Stream inputStream)
        {
            byte[] outputData;
            using (SHA256Managed sha256 = new SHA256Managed())
                outputData = sha256.ComputeHash(inputStream);
            inputStream.Position = 0;
            return outputData;
        }
        public static byte[] ComputeHash(string inputString)
        {
            byte[] inputData = Encoding.UTF8.GetBytes(inputString);
            return ComputeHash(inputData);
        }

        private static byte[] ComputeHash(byte[] inputData)
        {
            byte[] outputData;
            using (SHA256Managed sha256 = new SHA256Managed())
                outputData = sha256.ComputeHash(inputData);
            return outputData;
        }

        internal static bool Equal(byte[] stageHash, byte[] validHash)
        {
            // Arrays of different lengths return false before the loop, so the loop never indexes
            // past the end of either array.
            if (stageHash.Length != validHash.Length)
                return false ;

            for (int i = 0; i < validHash.Length; i++)
            {
                if (stageHash[i] != validHash[i])
                    return false;
            }
            return true;
        }
    }
}
