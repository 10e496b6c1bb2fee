/*
 * Saves any object to an XML file with XmlSerializer and loads it back as a given type. Both paths
 * first set the default culture for new threads to the invariant culture.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace XMLHandler
{
    public class XMLSave
    {
        /// <summary>
        /// Serializes by the object's runtime type into filename, overwriting it. The finally block
        /// closes the writer even when serialization throws, and the exception still propagates.
        /// </summary>
        public static void SaveData(Object IClass, string filename)
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ci;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = ci;
            StreamWriter stw = null;
            try
            {
                XmlSerializer xmls = new XmlSerializer(IClass.GetType());
                stw = new StreamWriter(filename);
                xmls.Serialize(stw, IClass);
            }
            finally
            {
                if (stw != null)
                {
                    stw.Close();
                }
                stw = null;
            }

        }
    }

    public class XMLLoad<T>
    {
        /// <summary>
        /// Static per closed generic type and set in the constructor, so every instance with the
        /// same T shares it.
        /// </summary>
        public static Type type;
        public XMLLoad()
        {
            type = typeof(T);
        }
        /// <summary>
        /// Returns default(T) when the file is missing or deserialization throws; errors while
        /// opening the file are not caught.
        /// </summary>
        public T LoadData(string filename)//загрузить данные из XML файла 
        {
            if (!File.Exists(filename))
                return default(T);
            T Obj;
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ci;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = ci;
            XmlSerializer xmls = new XmlSerializer(type);
            Stream f = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                Obj = (T)xmls.Deserialize(f);
            }
            catch
            {
                f.Close();
                return default(T);
            }
            f.Close();
            return Obj;
        }
    }
}
