using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;

public static class RGKGameDataHelper
{
	/// <summary>
	/// Declared but not consulted; WriteToFile and ReadFromFile always encrypt and decrypt.
	/// </summary>
	public const bool doEnc = true;

    private static byte[] _salt = Encoding.ASCII.GetBytes("aslkdfnjLKJSAdlfjasnjIVB;gwejbgu");
 
	/// <summary>
	/// Concatenates lines without newlines, dropping lines that start with "//" and are longer than
	/// two characters; a line of exactly "//" is kept.
	/// </summary>
	public static string ReadFromResourcesForSetup(string FileName)
	{
        string textPersInfo = string.Empty;
        TextAsset textAsset = Resources.Load (FileName) as TextAsset;
        StringReader reader = null;
        // A missing resource leaves the reader null, so the warning below is logged.
        if (textAsset != null) reader = new StringReader (textAsset.text);
        if (reader == null)  {
            Debug.LogWarning (FileName + ".txt not found in RESOURCES folder or its not readable!");  
		} else {
        string line;
        while ((line = reader.ReadLine ()) != null) {
            if(line.Length>2) {
              if(!line.Substring(0,2).Equals("//")) {
                textPersInfo += line;
              }
            } else {
              textPersInfo += line;
            }
        }
       }
       if (reader != null) reader.Close ();  
       return textPersInfo;
   }

    public static string ReadHelpContents()
    {
        string filename = "helpfile";
        string textPersInfo = string.Empty;
        TextAsset textAsset = Resources.Load(filename) as TextAsset;
        StringReader reader = null;
        if (textAsset != null) reader = new StringReader(textAsset.text);
        if (reader == null)
        {
            Debug.LogWarning(filename + ".html not found in RESOURCES folder or its not readable!");
        }
        else
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 2)
                {
                    if (!line.Substring(0, 2).Equals("//"))
                    {
                        textPersInfo += line;
                    }
                }
                else
                {
                    textPersInfo += line;
                }
            }
        }
        if (reader != null) reader.Close();
        return textPersInfo;
    }

	/// <summary>
	/// The text is encrypted before FileMode.Create truncates the file, so a failure in Enc leaves
	/// the existing file as it was; the file is closed whatever happens while writing.
	/// </summary>
	public static void WriteToFile(string str, string filename) {
		string path = pathForDocumentsFile(filename);
		string encrypted = Enc(str, "SimBrain");
		using (FileStream f = new FileStream (path, FileMode.Create, FileAccess.Write))
		using (StreamWriter w = new StreamWriter (f)) {
			w.Write (encrypted);
		}
	}

	public static string ReadFromFile(string filename) {
		string path = pathForDocumentsFile(filename);
		if (File.Exists(path)) {

			FileStream f = new FileStream (path, FileMode.Open, FileAccess.Read);
			StreamReader r = new StreamReader (f);

		    string output = r.ReadToEnd();

			r.Close ();
			f.Close ();
			// Dec throws on an empty file, and a tampered or truncated file fails Base64 or
			// padding checks and throws rather than returning null.
			return Dec(output, "SimBrain");
		}
		else {
            Debug.Log(path+" NOT FOUND!..");
            return null;
		}
	}

	/// <summary>
	/// macOS stores files in a Documents.rgk folder two levels above the app bundle's Contents; iOS
	/// uses the parent of persistentDataPath; other platforms use the folder holding the data
	/// folder.
	/// </summary>
	static string pathForDocumentsFile(string filename)
	{
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            // dataPath ends in the bundle's "/Contents": the first cut leaves the bundle, the
            // second the folder holding it, where Documents.rgk is made if missing.
            string parent =Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/'));
            parent = parent.Substring(0, parent.LastIndexOf('/'));
            string folder = Path.Combine(parent, "Documents.rgk");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, filename);


        } else
        if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename+".rgk");
		}
		else
		{
		    string parent =Application.dataPath;
            parent = parent.Substring(0, parent.LastIndexOf('/'));
            return Path.Combine(parent, filename+".rgk");
		}

	}

    public static string Enc(string plainText, string sharedSecret)
    {
        if (string.IsNullOrEmpty(plainText))
            throw new ArgumentNullException("plainText");
        if (string.IsNullOrEmpty(sharedSecret))
            throw new ArgumentNullException("sharedSecret");

        string outStr = null;                       // Encrypted string to return
        RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.

        try
        {
            // generate the key from the shared secret and the salt
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);

            // Create a RijndaelManaged object
            // with the specified key and IV.
            aesAlg = new RijndaelManaged();
            // Key and IV come from the same derived byte stream in sequence, so they are fixed per
            // secret and salt; Dec must request them in the same order and sizes.
            aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
            // Get the initialization vector from the RijndaelManaged algorithm
            aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

            // Create an encryptor to perform the stream transform.
            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for encryption.
            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                using (var swEncrypt = new StreamWriter(csEncrypt))
                {
                    //Write all data to the stream.
                    swEncrypt.Write(plainText);
                }
                // Read the memory stream only after the CryptoStream is disposed, since disposal
                // flushes the final padded block.
                outStr = Convert.ToBase64String(msEncrypt.ToArray());
            }
        }
        finally
        {
            // Clear the RijndaelManaged object.
            if (aesAlg != null)
                aesAlg.Clear();
        }

        // Return the encrypted bytes as a Base64 string.
        return outStr;
    }

    
    /// <summary>
    /// Must use the same secret, salt and key/IV order as Enc or padding validation fails with an
    /// exception.
    /// </summary>
    public static string Dec(string cipherText, string sharedSecret)
    {
        if (string.IsNullOrEmpty(cipherText))
            throw new ArgumentNullException("cipherText");
        if (string.IsNullOrEmpty(sharedSecret))
            throw new ArgumentNullException("sharedSecret");

        // Declare the RijndaelManaged object
        // used to decrypt the data.
        RijndaelManaged aesAlg = null;

        // Declare the string used to hold
        // the decrypted text.
        string plaintext = null;

        try
        {
            // generate the key from the shared secret and the salt
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);

            // Create a RijndaelManaged object
            // with the specified key and IV.
            aesAlg = new RijndaelManaged();
            aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
            aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

            // Create a decrytor to perform the stream transform.
            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for decryption.
            byte[] bytes = Convert.FromBase64String(cipherText);
            using (var msDecrypt = new MemoryStream(bytes))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    // Read the decrypted bytes from the decrypting stream
                    // and place them in a string.
                    plaintext = srDecrypt.ReadToEnd();
                }
            }
        }
        finally
        {
            // Clear the RijndaelManaged object.
            if (aesAlg != null)
                aesAlg.Clear();
        }

        return plaintext;
    }

}
