/*
 * Contract for reversible key-based encryption of raw file bytes.
 */
namespace RalroLin.Encryption
{
    public interface IDesFileEncryption
    {
        byte[] Encrypt(string encryptionKey, byte[] fileBytes);

        byte[] Decrypt(string decryptionKey, byte[] cipherText);
    }
}
