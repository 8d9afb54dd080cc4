/*
 * Holds one embedded schema document as text, tagged by the nested SchemaType as either an XSD or
 * a WSDL. The web service loader fills these from the definition's embedded WSDL entries.
 */
using System;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Data;
using IxbeLix.Common.Xml.Schema.Xsd;

namespace IxbeLix.Repository.Infos
{
	internal class WebServiceEmbeddedSchemaInfo : IInfo, Info, IWebServiceEmbeddedSchemaInfo
	{
		protected virtual void Initialize ()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public int InfoId { get; set; }

		public WebServiceEmbeddedSchemaInfo.SchemaType Type { get; set; }

		public string Schema { get; set; }

        public enum SchemaType
        {
            XSD,
            WSDL
        }
	}
}
