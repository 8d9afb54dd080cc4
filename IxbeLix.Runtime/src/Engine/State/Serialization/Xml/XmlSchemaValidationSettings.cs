/*
 * Holds whether XML reads should be validated against an XSD, together with a lazily built schema
 * set to validate with. Both settings stay mutable after construction.
 */
using System;
using Newtonsoft.Json;

using IxbeLix.Runtime.Engine.State.Serialization;
using System.Xml.Schema;

namespace IxbeLix.Runtime.Engine.State.Serialization.Xml
{
    internal sealed class XmlSchemaValidationSettings
    {
        public XmlSchemaValidationSettings(bool enableXsdValidation, Lazy<XmlSchemaSet> schemaSet)
        {
            ValidateOnReadXml = enableXsdValidation;
            ValidatingXmlSchemaSet = schemaSet;
        }

        public bool ValidateOnReadXml { get; set; }
        public Lazy<XmlSchemaSet> ValidatingXmlSchemaSet { get; set; }
    }
}
