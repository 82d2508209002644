using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Prop128ShowBuilder
{
    class VixenXMLParser
    {
        #region Reformat Vixen File
        /// <summary>
        /// Writes a Vixen sequence as the prop board's ASCII file: the event period in
        /// milliseconds ("0050"), the channel count ("002"), then one line per event period with
        /// every channel's level as two hex digits, first channel first ("FF00").
        /// </summary>
        public void ReformatAndSaveVixenFile(string sourceFile, string destinationFile)
        {
            XmlDocument vixenFile = new XmlDocument();
            XmlNode eventValues = null;
            try
            {
                vixenFile.Load(sourceFile);
                eventValues = vixenFile.SelectSingleNode("/Program/EventValues");
            }
            catch (XmlException)
            {
            }

            if (eventValues == null)
            {
                MessageBox.Show("Unable to open " + sourceFile + "\r" +
                    "\rThis is not a valid Vixen sequence file", "Prop 128 Show Builder Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);

                return;
            }

            int eventPeriod = int.Parse(vixenFile.SelectSingleNode("/Program/EventPeriodInMilliseconds").InnerText);
            int channels = vixenFile.SelectNodes("/Program/Channels/Channel").Count;
            // one byte per channel and period, channel by channel
            byte[] levels = Convert.FromBase64String(eventValues.InnerText);
            int periods = levels.Length / channels;

            using (StreamWriter sw = File.CreateText(destinationFile))
            {
                sw.WriteLine(eventPeriod.ToString("D4"));
                sw.WriteLine(channels.ToString("D3"));

                for (int period = 0; period < periods; period++)
                {
                    for (int channel = 0; channel < channels; channel++)
                    {
                        sw.Write(levels[channel * periods + period].ToString("X2"));
                    }
                    sw.WriteLine();
                }
            }
        }
        #endregion
    }
}
