using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Karty_porozumění
{
    /// <summary>
    /// XML round-trip helpers built on XmlSerializer.
    /// </summary>
    public static class SerializeHelper
    {
        //Deserialize
        public static T DeserializeXML<T>(string xmlData) //Deserialize
            where T : new()
        {
            //Pokud je prázdný string
            if (string.IsNullOrEmpty(xmlData))
            {
                // For reference types this returns null instead of throwing.
                return default(T);
            }
            //Čtečka, čte ze stringu hodnotu XmlData
            TextReader tr = new StringReader(xmlData);
            //Vytvoření instance objektu T
            T DSObject = new T();
            //Vložení do serializéru i s typem objektu
            XmlSerializer xmlSerial = new XmlSerializer(DSObject.GetType());
            //Kouzlo deserializace
            DSObject = (T)xmlSerial.Deserialize(tr);
            //Pokud je vše ok vrací objekt
            return (DSObject == null) ? default(T) : DSObject;
        }

        //Serialize
        public static string SeralizeObjectToXML<T>(T xmlObject)
        {
            StringBuilder sbTR = new StringBuilder();
            XmlSerializer xmlSerial = new XmlSerializer(xmlObject.GetType());
            var xws = new System.Xml.XmlWriterSettings();
            // Default settings write an XML declaration, and output to a StringBuilder declares
            // UTF-16.
            var xw = System.Xml.XmlWriter.Create(sbTR, xws);
            xmlSerial.Serialize(xw, xmlObject);
            return sbTR.ToString();
        }


        //Pouze pro úplnost - pokud bychom někde potřebovali objekt klonovat
        public static T CloneObject<T>(T objClone) where T : new()
        {
            // The copy holds only what XmlSerializer writes, that is, public read/write members.
            return SerializeHelper.DeserializeXML<T>(SeralizeObjectToXML(objClone));
        }
    }
}
