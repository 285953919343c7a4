/*
 * Holds a pair of strings in public fields that callers can write directly.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Xml.Serialization;
using System.ServiceModel;

namespace FenviNia
{
    public class TextPair
    {
        /// <summary>
        /// Both fields start as empty strings rather than null.
        /// </summary>
        public string FirstText = "";
        public string SecondText = "";

        public TextPair() : base()
        {
        }
    }
}
