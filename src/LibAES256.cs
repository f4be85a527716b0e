using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The launcher's storage format for package.bin and nameList.bin: AES-256-CBC with PKCS7 padding,
/// a random 16-byte IV first, then the cipher text of the UTF-8 text.
/// </summary>
public class LibAES256 : Singleton<LibAES256>
{
    private static readonly byte[] s_key = SHA256.HashData(Encoding.UTF8.GetBytes("FentaDor Launcher Storage"));

    public string Read(string path)
    {
        return ReadText(File.ReadAllBytes(path));
    }

    public void Write(string path, string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = s_key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);

            byte[] data = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, data);
        }
    }

    public string ReadText(byte[] data)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = s_key;
            byte[] iv = new byte[16];
            Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
            return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv));
        }
    }
}
