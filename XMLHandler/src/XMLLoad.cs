using System;
using System.IO;

namespace XMLHandler
{
    public class XMLLoad<T>
    {
        public static Type type;
        public XMLLoad()
        {
            // The static field is shared per closed T, so every instance sets the same value.
            type = typeof(T);
        }
        public T LoadData(string filename)
        {
            if (!File.Exists(filename))
            {
                // For reference types, a missing file yields null.
                return default(T);
            }
            T Class;
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(type);
            // FileShare.Read lets other readers open the file at the same time.
            FileStream reader = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                Class = (T)ser.Deserialize(reader);
            }
            catch
            {
                // Any deserialization failure is reported to the caller only as default(T).
                reader.Close();
                return default(T);
            }
            reader.Close();
            return Class;
        }
    }
}
