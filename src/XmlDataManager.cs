/*
 * Static helpers that store and load objects as XML with XmlSerializer, either as plain files, as
 * AES-encrypted base64 text, or from TextAssets in Unity's Resources. Every read goes through
 * XmlReader with the shared reader settings, and the encrypted variants pass the serialized string
 * through the class's own Encrypt and Decrypt pair. Most loaders log an error and return
 * default(T) when the source is missing, while parse failures propagate to the caller.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public static class XmlDataManager
{
	/// <summary>
	/// Key for this class's cipher, separate from SaveManager's. Its UTF-8 byte count must be a
	/// valid AES key length, and encrypted files and assets can only be read with the same string.
	/// </summary>
	static string key = "XML_KEY_PLACEHOLDER_0123456789AB";
    /// <summary>
    /// DTD processing is prohibited and no resolver is set, so a document containing a DOCTYPE
    /// makes deserialization throw and no external entities are fetched.
    /// </summary>
    private static readonly XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

    public static void SaveData<T>(T data, string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        // FileMode.Create truncates an existing file or creates a new one; the folder must already
        // exist.
        using (var stream = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(stream, data);
        }
    }

    public static T LoadData<T>(string path)
    {
        if (File.Exists(path))
        {
            object instance;
            using (var stream = new FileStream(path, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // Unlike the encrypted loader, this reads the XML straight from the file stream.
                instance = serializer.Deserialize(XmlReader.Create(stream, readerSettings));
            }
            return (T)instance;
        }
        else
        {
            Debug.LogError(path + " does not exist");
        }
        return default(T);
    }

    /// <summary>
    /// encrypts and saves the object
    /// </summary>
    /// <typeparam name="T">type of the object to save</typeparam>
    /// <param name="data">the object to save</param>
    /// <param name="path">the path to the saved file</param>
    public static void SaveAndEncryptData<T>(T data, string path)
    {
        // The object is serialized to an in-memory string first, so only the encrypted base64 text
        // reaches the file, written without a trailing line break.
        using (StreamWriter outputFile = new StreamWriter(path))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, data);
            string s = Encrypt(stringWriter.ToString());
            outputFile.Write(s);
        }
    }

    /// <summary>
    /// loads and decrypts the object
    /// </summary>
    /// <typeparam name="T">return type of the object to load</typeparam>
    /// <param name="path">the path to the loaded file</param>
    public static T LoadAndDecryptData<T>(string path)
    {
        if (File.Exists(path))
        {
            string decryptedMessage;
            using (StreamReader reader = new StreamReader(path))
            {
                decryptedMessage = reader.ReadToEnd();
            }
            // The whole file is read before decrypting because the cipher works on the complete
            // base64 string.
            decryptedMessage = Decrypt(decryptedMessage);
            object instance;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader stringReader = new StringReader(decryptedMessage))
            {
                instance = serializer.Deserialize(XmlReader.Create(stringReader, readerSettings));
            }
            return (T)instance;
        }
        else
        {
            Debug.LogError(path + " does not exist");
        }
        return default(T);
    }
    /// <summary>
    /// loads the object from resources
    /// </summary>
    /// <typeparam name="T">return type of the object to load</typeparam>
    /// <param name="path">the path to the file loaded from resources</param>
    public static T LoadDataFromResources<T>(string path)
    {
        // Resources.Load takes a path relative to a Resources folder, without the file extension.
        // A missing asset, or one that is not a TextAsset, gives null here, and that case is
        // logged.
        TextAsset file = Resources.Load(path) as TextAsset;
        if (file != null)
        {
            object instance;
            using (StringReader stringReader = new StringReader(file.ToString()))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                instance = serializer.Deserialize(XmlReader.Create(stringReader, readerSettings));
            }
            return (T)instance;
        }
        else
        {
            Debug.LogError(path + " does not exist");
        }
        return default(T);
    }

    public static T LoadXml<T>(TextAsset file)
    {
        try
        {
            TextAsset vAsset = file;
            // Unity's implicit bool check treats a null or destroyed asset as false, which gives
            // default(T) without logging. Deserialization errors are logged with the asset name
            // and then rethrown unchanged.
            if (vAsset)
            {
                object instance;
                using (StringReader stringReader = new StringReader(vAsset.ToString()))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    instance = serializer.Deserialize(XmlReader.Create(stringReader, readerSettings));
                }
                return (T)instance;
            }
            return default(T);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"{file.name} contains unreadable data");
            Debug.Log(e.Message);
            throw;
        }
    }
    /// <summary>
    /// loads and decrypts the object from resources
    /// </summary>
    /// <typeparam name="T">return type of the object to load</typeparam>
    /// <param name="path">the path to the file loaded from resources</param>
    public static T LoadEncryptedDataFromResources<T>(string path)
    {
        // There is no null check here: the asset must exist and be a TextAsset, and its text must
        // be base64 produced by this class's Encrypt.
        TextAsset file = Resources.Load(path) as TextAsset;
        string decryptedMessage = Decrypt(file.text);
        object instance;
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringReader stringReader = new StringReader(decryptedMessage))
        {
            instance = serializer.Deserialize(XmlReader.Create(stringReader, readerSettings));
        }
        return (T)instance;
    }

    /// <summary>
    /// encrypts the string
    /// </summary>
    /// <param name="toEncrypt">the string to encrypt</param>
    private static string Encrypt(string toEncrypt)
    {
        // Same scheme as SaveManager.Encrypt: UTF-8 plaintext, AES in ECB mode with PKCS7 padding,
        // and base64 output.
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        // 256-AES key
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.ciphermode.aspx

        rDel.Padding = PaddingMode.PKCS7;
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.paddingmode.aspx
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    /// <summary>
    /// decrypts the given string
    /// </summary>
    /// <param name="toDecrypt">the string to decrypt</param>
    private static string Decrypt(string toDecrypt)
    {
        // Invalid base64 throws FormatException; text encrypted under another key generally fails
        // the padding check and throws.
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        // AES-256 key
        byte[] toEncryptArray = System.Convert.FromBase64String(toDecrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.ciphermode.aspx

        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return UTF8Encoding.UTF8.GetString(resultArray);
    }
}
