/*
 * Loads and saves XmlSerializer objects from file paths or Unity Resources, optionally passing the
 * text through the DecryptString and EncryptString string extensions. Loading from disk decrypts
 * into memory and deserializes from a UTF-8 stream. Saving writes plain XML first and then, when
 * asked, rewrites the file with encrypted text. EncryptXML and DecryptXML convert a file in place,
 * and ReadAllText returns an empty string for a missing file.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public static class TinyXML
{
    /// <summary>
    /// With decryptXML set, the file is decrypted in memory and parsed from there; the file on disk
    /// stays encrypted.
    /// </summary>
    public static T LoadXMLAs<T>(string _path, bool decryptXML) where T : class, new()
    {
        string decrypted = null;
        // When decryption is off or the file is missing, decrypted stays null and the FileStream
        // branch below opens the path, which throws for a missing file.
        if (decryptXML && File.Exists(_path))
        {
            string contents = ReadAllText(_path);
            decrypted = contents.DecryptString();
        }

        var _instance = new T();
        var _serializer = new XmlSerializer(typeof(T));

        using (Stream fileStream = decrypted != null ? new MemoryStream(Encoding.UTF8.GetBytes(decrypted)) : new FileStream(_path, FileMode.Open))
        {
            // An empty file yields a fresh new T() rather than a deserialization error.
            if (fileStream.Length != 0)
                _instance = _serializer.Deserialize(fileStream) as T;

            return _instance;
        }
    }

    public static T LoadXMLAsFromResources<T>(string _path, bool decryptXML) where T : class, new()
    {
        var _instance = new T();
        var _serializer = new XmlSerializer(typeof(T));

        var _data = Resources.Load<TextAsset>(_path);
        // A missing resource returns null, not a new T(), unlike the file loader's empty-file
        // case.
        if (_data == null)
        {
            _instance = default(T);
            return _instance;
        }

        string str = _data.text;
        if (decryptXML)
        {
            str = str.DecryptString();
        }
        using (TextReader textReader = new StringReader(str))
        {
            _instance = _serializer.Deserialize(textReader) as T;
            return _instance;
        }
    }

    public static void SaveXMLAs<T>(T item, string _path, bool encryptXML)
    {
        var _serializer = new XmlSerializer(typeof(T));
        var encoding = Encoding.GetEncoding("UTF-8");

        // Deleting first lets CreateNew succeed, since CreateNew throws on an existing file.
        if (File.Exists(_path))
        {
            File.Delete(_path);
        }

        using (FileStream fileStream = File.Open(_path, FileMode.CreateNew))
        {
            using (StreamWriter streamWriter = new StreamWriter(fileStream, encoding))
            {
                _serializer.Serialize(streamWriter, item);
            }
        }

        // Encryption is a second pass: the plain XML just written is read back, encrypted and
        // written over the same path.
        if (encryptXML)
        {
            var data = ReadAllText(_path);
            var encrypted = data.EncryptString();
            WriteAllText(_path, encrypted);
        }
    }

    public static void EncryptXML(string _path)
    {
        var data = ReadAllText(_path);
        var encrypted = data.EncryptString();
        WriteAllText(_path, encrypted);
    }

    public static void DecryptXML(string _path)
    {
        var data = ReadAllText(_path);
        var decrypted = data.DecryptString();
        WriteAllText(_path, decrypted);
    }

    /// <summary>
    /// StreamWriter with a path overwrites any existing file and writes UTF-8.
    /// </summary>
    public static void WriteAllText(string _path, string content)
    {
        using (StreamWriter sw = new StreamWriter(_path))
        {
            sw.Write(content);
        }
    }

    public static string ReadAllText(string _path)
    {
        string content = string.Empty;
        if (File.Exists(_path))
        {
            using (StreamReader sr = new StreamReader(_path))
            {
                content = sr.ReadToEnd();
            }
        }

        return content;
    }
}
