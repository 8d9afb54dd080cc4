/*
 * Reads the stream's XML text through RuleApplicationDef.GetXml and passes it to LoadXmlUpgrader,
 * so stream loads follow the same validation and upgrade path.
 */
using System.IO;

namespace IxbeLix.Repository.Upgraders
{
    internal sealed class LoadStreamUpgrader : RuleApplicationUpgrader
    {
        private readonly Stream _stream;

        public LoadStreamUpgrader(Stream stream)
        {
            _stream = stream;
        }

        public override RuleApplicationDef Load()
        {
            return new LoadXmlUpgrader(RuleApplicationDef.GetXml(_stream)).Load();
        }
    }
}
