/*
 * Describes a folder in the suite tree, marked as a test folder or a data folder and optionally as
 * a root. It holds a collection of member references that is created on first access. The folder
 * is set as that collection's Parent and Container. Before a save, the folder registers itself
 * with the suite's loaded folders and forwards the save to its members. Cloning and equivalence
 * cover the name, type, flags and members.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [Category("SGenCustomCategoryAttrib")]
    [XmlRoot(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public sealed class FolderDef : IdentifiedDefBase
    {
        /// <summary>
        /// TestFolder is 0, so a folder whose type was never set counts as a test folder.
        /// </summary>
        public enum FolderDefType
        {
            TestFolder,
            DataFolder
        }

        public string DisplayName
        {
            get { return GetValue<string>("DisplayName"); }
            set { SetValue("DisplayName", value); }
        }

        public FolderDefType FolderType
        {
            get { return GetValue<FolderDefType>("FolderType"); }
            set { SetValue("FolderType", value); }
        }

        public bool IsExpanded
        {
            get { return GetValue<bool>("IsExpanded"); }
            set { SetValue("IsExpanded", value); }
        }

        public bool IsDeleted
        {
            get { return GetValue<bool>("IsDeleted"); }
            set { SetValue("IsDeleted", value); }
        }

        public bool IsRootFolder
        {
            get { return GetValue<bool>("IsRootFolder"); }
            set { SetValue("IsRootFolder", value); }
        }

        /// <summary>
        /// True only for a root folder whose type is DataFolder; it is not stored.
        /// </summary>
        public bool IsRootDataFolder
        {
            get { return IsRootFolder && IsDataFolder; }
        }

        public bool IsRootTestFolder
        {
            get { return IsRootFolder && IsTestFolder; }
        }

        public bool IsDataFolder
        {
            get { return FolderType == FolderDefType.DataFolder; }
        }

        public bool IsTestFolder
        {
            get { return FolderType == FolderDefType.TestFolder; }
        }

        public FolderDef()
        {
        }

        public ReferenceToDefCollection Members
        {
            get
            {
                // A missing collection is created and stored through the setter. So the first read
                // raises PropertyChanged("Members") and never returns null.
                var retValue = GetValue<ReferenceToDefCollection>("Members");
                if (retValue == null)
                {
                    retValue = new ReferenceToDefCollection();
                    Members = retValue;
                }
                return retValue;
            }
            set
            {
                // Parent and Container are assigned before SetValue, which later assigns Parent
                // again after raising the event.
                if (value != null)
                {
                    value.Parent = this;
                    value.Container = this;
                }
                SetValue("Members", value);
            }
        }

        internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
        {
            // The folder is registered by Guid before its members, so each folder appears once in
            // LoadedFolderDefs.
            testSuiteDef.LoadedFolderDefs.AddIfNotMember(this);
            Members.OnBeforeSave(testSuiteDef);
        }

        internal FolderDef Clone()
        {
            // Members = null matches the unset value and changes nothing. The loop below then
            // reads clone.Members, which creates the collection. IsExpanded and the Guid are not
            // copied.
            FolderDef clone = new FolderDef
                {
                    DisplayName = DisplayName,
                    FolderType = FolderType,
                    IsDeleted = IsDeleted,
                    IsRootFolder = IsRootFolder,
                    Members = null
                };
            foreach (var memberDef in Members)
            {
                clone.Members.Add(memberDef.Clone());
            }
            return clone;
        }

        internal bool IsEquivalentTo(FolderDef def)
        {
            // Reading Members on either side creates the collection if missing. Members are
            // compared by position before the scalar fields; IsExpanded is not compared.
            if (Members.Count == def.Members.Count)
            {
                ReferenceToDef[] members = Members.ToArray();

                int length = Members.Count;
                ReferenceToDef[] otherMembers = def.Members.ToArray();

                for (int i = 0; i < length; i++)
                {
                    if (!members[i].IsEquivalentTo(otherMembers[i]))
                    {
                        return false;
                    }
                }
                return (DisplayName == def.DisplayName && FolderType == def.FolderType && IsDeleted == def.IsDeleted && IsRootFolder == def.IsRootFolder);
            }
            return false;
        }
    }
}
