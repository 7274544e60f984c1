/*
 * Reads the child nodes of the first KEYMAP element from an XML stream, returning null after
 * showing any error in a message box.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace HID_Configuration_Editor
{
    class ConfigurationParser
    {
        public XmlNodeList ReadConfigurationFile(Stream inStream)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;

                xml.Load(inStream);
        
                // With no KEYMAP element, Item(0) is null, and the resulting exception is caught,
                // so the method returns null.
                return xml.GetElementsByTagName("KEYMAP").Item(0).ChildNodes;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return null;
            }
        }
        
    }
}
