/*
 * Builds a BizDays for each holidays element in a text file, keyed by its name child, and serves
 * lookups that fall back to a new empty BizDays for unknown names.
 */
using System.Collections.Generic;
using System.IO ;
using System.Xml ;
using System.Text;

namespace Lanralin.FinMath.Bond
{
	public class BizDaysDictionary : Dictionary<string, BizDays>
	{
		public void LoadFromFile(string fileName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// GetEncoding can resolve this code page only after the provider is registered.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance) ;
			StreamReader streamReader = new StreamReader(
				fileName, Encoding.GetEncoding("ISO-8859-8-I"));
			string text = streamReader.ReadToEnd();
			streamReader.Close();
			// Wrapping the text in one root makes several top-level holidays elements into a
			// well-formed document.
			text = "<root>" + text + "</root>";
			xmlDocument.LoadXml(text);
			var elementList = xmlDocument.SelectNodes("root/holidays");
			foreach (XmlNode xmlNode in elementList )
			{
				if (xmlNode is XmlElement)
				{
					var element = (XmlElement) xmlNode;
					string name = element["name"].InnerText ;
					BizDays b = new BizDays();
					b.Name = name ;
					b.LoadFromXml(element);
					// Add throws on a repeated name.
					Add(name, b);
				}
			}
		}

		public BizDays GetBizDays(string holiday)
		{
			if (! ContainsKey(holiday))
				return(new BizDays());
			return(this[holiday]);
		}

		public BizDays GetDefaultBizDays()
		{
			return(GetBizDays("ISR_BIZ"));
		}

		public BizDays GetDefaultTradeDays()
		{
			return(GetBizDays("ISR_TRADE"));
		}
	}
}
