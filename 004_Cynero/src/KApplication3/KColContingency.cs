/*
 * Property-only classes describe an email request and its response. ColEmailRoot holds a sender, a
 * list of personalizations, notify addresses and attachments. Each personalization pairs
 * recipients and custom arguments with template data made of a subject, a Header, a Body and a
 * footer. ColEmailResponse carries an int status, a message, and a list of errors, each naming a
 * field and giving help text.
 */
using System.Collections.Generic;
using Norletia;
using FenviNia;
using System.Data.Common;
using System.Data.SqlClient;
using DorriNix;

namespace KApplication3
{
	/// <summary>
	/// FileName and the template's Header and Body use explicit backing fields. Their getters and
	/// setters add no logic, so they act like the auto-properties around them.
	/// </summary>
	public class ColEmailAttachment
	{
		public string content { get; set; }
		public string mime { get; set; }
		private string _fileName;

		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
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
	/// <summary>
	/// Both values are strings, given per personalization.
	/// </summary>
	public class ColEmailCustomArgs
	{
		public string message_uuid { get; set; }
		public string environment { get; set; }
	}
	public class ColEmailDynamicTemplateData
	{
		public string subject { get; set; }
		private ColEmailHeader _header;

		public ColEmailHeader Header
		{
			get { return _header; }
			set { _header = value; }
		}
		private ColEmailBody _body;

		public ColEmailBody Body
		{
			get { return _body; }
			set { _body = value; }
		}
		public ColEmailFooter footer { get; set; }
	}
	/// <summary>
	/// This type has the same two members as ColEmailTo and ColEmailFrom but is kept as a separate
	/// type.
	/// </summary>
	public class ColEmailEmailToNotify
	{
		public string USEJSON_name { get; set; }
		public string USEJSON_email { get; set; }
	}
	/// <summary>
	/// year is a string, not a number.
	/// </summary>
	public class ColEmailFooter
	{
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
		public List<ColEmailTo> to { get; set; }
		public ColEmailDynamicTemplateData dynamic_template_data { get; set; }
	}
	public class ColEmailRoot
	{
		public List<ColEmailPersonalization> personalizations { get; set; }
		public ColEmailFrom from { get; set; }
		public List<ColEmailEmailToNotify> email_to_notify { get; set; }
		public List<ColEmailAttachment> attachments { get; set; }
	}
	public class ColEmailTo
	{
		public string USEJSON_email { get; set; }
		public string USEJSON_name { get; set; }
	}

	public class ColEmailResponse
	{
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
