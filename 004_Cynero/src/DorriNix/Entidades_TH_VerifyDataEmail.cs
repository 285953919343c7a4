/*
 * Plain property bags for an outgoing email request and its reply. ColEmailRoot holds a sender,
 * personalizations, notify recipients and attachments. Each ColEmailPersonalization pairs custom
 * arguments and a list of ColEmailTo recipients with template data, which nests a header, a body
 * and a footer. ColEmailResponse returns a status, a message and a list of ColEmailError entries.
 */
using System.Collections.Generic;

namespace DorriNix
{
	public class ColEmailAttachment
	{
		/// <summary>
		/// content and mime are strings; any encoding of the attachment data is up to the caller.
		/// </summary>
		public string content { get; set; }

		public string mime { get; set; }

		private string filename;

        public string Filename
        {
            get
            {
                return this.filename;
            }
            set
            {
                this.filename = value;
            }
        }
	}

	public class ColEmailBody
	{
		public string customer_name { get; set; }

		public string document_type { get; set; }

		public string document_number { get; set; }

		public string alternative_text { get; set; }

		public string uuid { get; set; }
	}

	public class ColEmailCustomArgs
	{
		public string message_uuid { get; set; }

		public string environment { get; set; }
	}

	public class ColEmailDynamicTemplateData
	{
		public string subject { get; set; }

		/// <summary>
		/// Header and Body use explicit backing fields that add no behavior beyond an
		/// auto-property.
		/// </summary>
		private ColEmailHeader header;

        public ColEmailHeader Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.header = value;
            }
        }

		private ColEmailBody body;

        public ColEmailBody Body
        {
            get
            {
                return this.body;
            }
            set
            {
                this.body = value;
            }
        }

		public ColEmailFooter footer { get; set; }
	}

	/// <summary>
	/// ColEmailEmailToNotify, ColEmailFrom and ColEmailTo have the same two properties but are
	/// distinct types, so values must be copied between them, not cast.
	/// </summary>
	public class ColEmailEmailToNotify
	{
		public string USEJSON_name { get; set; }

		public string USEJSON_email { get; set; }
	}

	public class ColEmailFooter
	{
		/// <summary>
		/// year is a string, so no numeric check applies to it.
		/// </summary>
		public string year { get; set; }

		public string brand_name { get; set; }

		public string USEJSON_address { get; set; }

		public string telephone { get; set; }
	}

	public class ColEmailFrom
	{
		public string USEJSON_email { get; set; }

		public string USEJSON_name { get; set; }
	}

	public class ColEmailHeader
	{
		public string brand_name { get; set; }
	}

	public class ColEmailPersonalization
	{
		public ColEmailCustomArgs custom_args { get; set; }

		public List <ColEmailTo> to { get; set; }

		public ColEmailDynamicTemplateData dynamic_template_data { get; set; }
	}

	public class ColEmailRoot
	{
		public List <ColEmailPersonalization> personalizations { get; set; }

		public ColEmailFrom from { get; set; }

		public List <ColEmailEmailToNotify> email_to_notify { get; set; }

		public List <ColEmailAttachment> attachments { get; set; }
	}

	public class ColEmailTo
	{
		public string USEJSON_email { get; set; }

		public string USEJSON_name { get; set; }
	}

	public class ColEmailResponse
	{
		/// <summary>
		/// USEJSON_status is an int that reads 0 if never set, and errors stays null unless it is
		/// assigned.
		/// </summary>
		public int USEJSON_status { get; set; }

		public string USEJSON_message { get; set; }

		public List<ColEmailError> errors { get; set; }
	}

	public class ColEmailError
	{
		public string USEJSON_message { get; set; }
		public string field { get; set; }

		public string help { get; set; }
    }
}
