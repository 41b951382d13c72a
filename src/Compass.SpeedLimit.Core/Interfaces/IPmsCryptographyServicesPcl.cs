/*
 * Declares hashing, encryption and decryption of a username and password to and from byte arrays.
 */
namespace Compass.SpeedLimit.Core.Interfaces
{
    public interface IPmsCryptographyServicesPcl
    {
        byte[] HashUsernamePassword(string username, string password);

        byte[] EncryptUsernamePassword(string username, string password);

        string[] DecryptUsernamePassword(byte[] cipherText);
    }
}
