/*
 * SOAP proxy built on SoapHttpClientProtocol. Each public operation passes its name and arguments
 * to Invoke, which builds a document/literal wrapped request from the method's SoapDocumentMethod
 * attribute and posts it to Url. Invoke returns the decoded results, and element 0 is cast to the
 * method's return type. The address is read once per application domain, on first use of the
 * class, and copied into Url by every constructor, so editing the .config file takes effect only
 * after a restart. The two data classes are the XML-serialized answers; the remaining classes are
 * asynchronous completion arguments that carry no result of their own.
 */
namespace DorriNix.Welmevex {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Proxy of the licence web service (SOAP): the four operations the installer calls. Its
    /// address is the appSettings key WelmevexUrl of the program's .config file.
    /// </summary>
    [WebServiceBinding(Name = "WelmevexSoap", Namespace = "http://tempuri.org/")]
    public class Welmevex : SoapHttpClientProtocol {

        // Read from the program's .config file itself: under Mono, once System.Web is in use (the
        // SOAP client, the JSON serializer), its configuration stands in for ConfigurationManager's.
        static readonly string ServiceUrl = ReadServiceUrl();

        /// <summary>
        /// Looks at every add element anywhere in the file, not only those under appSettings, and
        /// the first one with key WelmevexUrl wins. Without a file or such an element, the local
        /// default address below is used.
        /// </summary>
        static string ReadServiceUrl() {
            // This is the path of the running application's .config file, as set for the current
            // application domain.
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // XDocument.Load throws on a malformed file. Because this runs in a static
            // initializer, that failure surfaces as a TypeInitializationException on every later
            // use of the class.
            System.Xml.Linq.XElement setting = !System.IO.File.Exists(file) ? null : System.Linq.Enumerable.FirstOrDefault(System.Xml.Linq.XDocument.Load(file).Descendants("add"), e => (string)e.Attribute("key") == "WelmevexUrl");
            return setting == null ? "http://localhost/Welmevex.asmx" : (string)setting.Attribute("value");
        }

        public Welmevex() {
            // Every instance starts at the address read once into ServiceUrl; setting Url
            // afterwards changes only that instance.
            this.Url = ServiceUrl;
        }

        [SoapDocumentMethod("http://tempuri.org/GetUserInfoWithPassword", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public WelmevexInformation GetUserInfoWithPassword(string user, string password) {
            // Invoke's array holds the return value at index 0. The cast throws
            // InvalidCastException if the answer decodes to another type.
            return (WelmevexInformation)this.Invoke("GetUserInfoWithPassword", new object[] { user, password })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetLicenseInfoFull", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public WelmevexLicenseInformation GetLicenseInfoFull(string deviceCode, string product) {
            return (WelmevexLicenseInformation)this.Invoke("GetLicenseInfoFull", new object[] { deviceCode, product })[0];
        }

        /// <summary>
        /// With the wrapped style, the parameter names become the request's element names, so
        /// renaming a parameter here changes what the service receives. The ten values are sent in
        /// this order.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetKey", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetKey(string company, string buyer, string ruc, string phone, string email, string finalUser, string hash, DateTime date, DateTime expiration, int days) {
            // The two DateTime values go out as xs:dateTime text, and days goes out as an integer
            // element.
            return (string)this.Invoke("GetKey", new object[] { company, buyer, ruc, phone, email, finalUser, hash, date, expiration, days })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/RequireSFL", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int RequireSFL(string code) {
            // The result is unboxed straight to int, so the answer must decode to an integer
            // value.
            return (int)this.Invoke("RequireSFL", new object[] { code })[0];
        }
    }

    /// <summary>
    /// XmlSerializer fills these public fields from child elements of the same names. An absent
    /// element leaves its field null, and an unknown one is ignored.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class WelmevexInformation {
        public string lcBuyer;
        public string lcCompany;
        public string lcPhone;
        public string lcRUC;
        public string lcEMail;
        public string infoError;
    }

    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class WelmevexLicenseInformation {
        public string finalUser;
        public string license;
        public string infoError;
    }

    // Event arguments of the asynchronous operations whose handlers Reference.cs declares.
    public class ExtractSFIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Passes the error, the cancellation flag and the caller's state to
        /// AsyncCompletedEventArgs and adds no result property, so a handler can read only Error,
        /// Cancelled and UserState. It is internal, so only this assembly constructs it.
        /// </summary>
        internal ExtractSFIDCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetAnalyticsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetAnalyticsCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetAnalyticsExtraCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetAnalyticsExtraCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetExpDateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetExpDateCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetIsActiveStyleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetIsActiveStyleCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetKeyCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetLicenseInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetLicenseInfoCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetLicenseInfoExtCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetLicenseInfoExtCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetLicenseInfoFullCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Error holds the exception of a failed call and Cancelled marks a cancelled one, so a
        /// handler checks both before acting on the completion.
        /// </summary>
        internal GetLicenseInfoFullCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetUpdateCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetUserFromLicenseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetUserFromLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetUserInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetUserInfoCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class GetUserInfoWithPasswordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetUserInfoWithPasswordCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class ProcessUsersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal ProcessUsersCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class RegisterSerialCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal RegisterSerialCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }

    public class RequireSFLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Every argument type here has the same constructor shape, so a new one is added by
        /// copying this class under its own name.
        /// </summary>
        internal RequireSFLCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
}
