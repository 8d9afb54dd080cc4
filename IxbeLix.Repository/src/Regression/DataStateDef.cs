/*
 * Describes a data state: its display name, root entity, state XML and notes, all kept in the
 * dynamic property bag. It may also hold an optional binary test scenario that lives in a private
 * MemoryStream. The scenario reaches XML only through the base64 TestScenarioEncoded property, and
 * it is loaded from or saved to files or streams. Before a suite is saved, each state registers
 * itself in the suite's loaded data states, matched by Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [Category("SGenCustomCategoryAttrib")]
    [XmlRoot(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public sealed class DataStateDef : IdentifiedDefBase
    {
        /// <summary>
        /// Holds the raw scenario bytes. A null value means there is no scenario, and
        /// HasTestScenario and SaveTestScenario(string) rely on that.
        /// </summary>
        private MemoryStream _testScenario;

        public DataStateDef()
        {
        }

        private string GetBaseXml() => StateXml;

        /// <summary>
        /// AddIfNotMember matches by Guid, so registering the same state twice during one save adds
        /// it only once.
        /// </summary>
        internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
        {
            testSuiteDef.LoadedDataStateDefs.AddIfNotMember(this);
        }

        #region Clone mechanism

        /// <summary>
        /// Copy constructor
        /// </summary>
        public DataStateDef(DataStateDef oldDataStateDef)
        {
            DataStateType = oldDataStateDef.DataStateType;
            StateXml = oldDataStateDef.StateXml;
            RootEntityName = oldDataStateDef.RootEntityName;
            RootEntityStateId = oldDataStateDef.RootEntityStateId;
            TestScenarioEncoded = oldDataStateDef.TestScenarioEncoded;
        }

        /// <summary>
        /// Copies the bag-backed fields only. The Guid is not copied, so the clone generates a
        /// fresh one when it is first read.
        /// </summary>
        internal DataStateDef Clone()
        {
            return new DataStateDef
            {
                DisplayName = DisplayName,
                RootEntityName = RootEntityName,
                RootEntityStateId = RootEntityStateId,
                DataStateType = DataStateType,
                Notes = Notes,
                StateXml = StateXml,
                RootTestElementId = RootTestElementId
            };
        }

        internal bool IsEquivalentTo(DataStateDef def)
        {
            return DisplayName == def.DisplayName &&
                   RootEntityName == def.RootEntityName &&
                   RootEntityStateId == def.RootEntityStateId &&
                   DataStateType == def.DataStateType &&
                   Notes == def.Notes &&
                   StateXml == def.StateXml &&
                   RootTestElementId == def.RootTestElementId;
        }

        #endregion

        public string DisplayName
        {
            get { return GetValue<string>("DisplayName"); }
            set { SetValue("DisplayName", value); }
        }

        public string RootEntityName
        {
            get { return GetValue<string>("RootEntityName"); }
            set { SetValue("RootEntityName", value); }
        }

        public int RootEntityStateId
        {
            get
            {
                // Values of zero or below, including the unset default 0, are replaced by 1 and
                // written back. So even reading this property can raise PropertyChanged. For
                // example, a stored -3 is replaced, the getter stores 1 and returns 1.
                var val = GetValue<int>("RootEntityStateId");
                if (val > 0) return val;
                SetValue("RootEntityStateId", 1);
                return 1;
            }
            set
            {
                SetValue("RootEntityStateId", value);
            }
        }

        public DataStateType DataStateType
        {
            get { return GetValue<DataStateType>("DataStateType"); }
            set { SetValue("DataStateType", value); }
        }

        public string Notes
        {
            get { return GetValue<string>("Notes"); }
            set { SetValue("Notes", value); }
        }

        public string StateXml
        {
            get { return GetValue<string>("StateXml"); }
            set { SetValue("StateXml", value); }
        }

        /// <summary>
        /// Lets XmlSerializer carry the scenario bytes as base64 text. The getter encodes the whole
        /// buffer no matter where the stream position is. The setter maps null to no scenario; text
        /// that is not base64 throws in Convert.FromBase64String.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string TestScenarioEncoded
        {
            get
            {
                if (_testScenario != null)
                {
                    return Convert.ToBase64String(_testScenario.ToArray());
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _testScenario = value == null ? null : new MemoryStream(Convert.FromBase64String(value));
            }
        }
        public string RootTestElementId
        {
            get { return GetValue<string>("RootTestElementId"); }
            set { SetValue("RootTestElementId", value); }
        }

        public void LoadTestScenario(string path)
        {
            // The file is opened read-only with FileShare.Read and closed once its bytes are
            // copied into memory.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                LoadTestScenario(stream);
            }
        }

        /// <summary>
        /// Copies from the source stream's current position to its end, and replaces any scenario
        /// held before. The copy is left positioned at its end.
        /// </summary>
        public void LoadTestScenario(Stream stream)
        {
            _testScenario = new MemoryStream();
            stream.CopyTo(_testScenario);
        }

        public void SaveTestScenario(string path)
        {
            // With no scenario, no file is created or truncated; with one, FileMode.Create
            // overwrites any existing file.
            if (_testScenario == null) return;
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SaveTestScenario(stream);
            }
        }

        public void SaveTestScenario(Stream stream)
        {
            // The stream is rewound first, because a load leaves the position at the end and a
            // copy from there would write nothing.
            _testScenario.Position = 0;
            _testScenario.CopyTo(stream);
        }

        /// <summary>
        /// Not serialized; the scenario's presence comes back through TestScenarioEncoded on load.
        /// </summary>
        [XmlIgnore]
        public bool HasTestScenario
        {
            get { return _testScenario != null; }
        }
    }
}
