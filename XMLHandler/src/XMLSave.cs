using System.Xml;
using System.IO;

namespace XMLHandler
{
    public class XMLSave
    {
        public static void SaveData(object IClass, string filename)
        {
            StreamWriter writer = null;
            try
            {
                // Uses the runtime type rather than object, so members of derived classes are
                // written too. A null IClass throws here, before any file is created.
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(IClass.GetType());
                // An existing file at filename is overwritten.
                writer = new StreamWriter(filename);
                ser.Serialize(writer, IClass);
            }
            finally
            {
                // Runs even when serialization throws, so the file handle is always released.
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }
            }
        }
    }

}
